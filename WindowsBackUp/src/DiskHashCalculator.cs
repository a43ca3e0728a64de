using System.Security.Cryptography;
using System.Text;
using WindowsBackUp.Models.Enums;

/// <summary>
/// Identity hash of a disk: MD5 (lower-case hex) of its sector size, total size, partition
/// table type, name, vendor, serial number, product name and uuid joined with '|'. A restore
/// compares it with the hash stored in a backup to tell whether the backup came from this disk.
/// </summary>
public static class DiskHashCalculator
{
    public static string ComputeDiskMd5(ulong sectorSize, ulong totalSize, PartitionTableType tableType, string name, string vendorName, string serialNumber, string productName, string uuid)
    {
        string text = string.Join("|", sectorSize, totalSize, (int)tableType, name ?? string.Empty, vendorName ?? string.Empty,
            serialNumber ?? string.Empty, productName ?? string.Empty, uuid ?? string.Empty);
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }

    public static string ComputeDiskMd5(long sectorSize, long totalSize, PartitionTableType tableType, string name, string vendorName, string serialNumber, string productName, string uuid)
    {
        return ComputeDiskMd5((ulong)sectorSize, (ulong)totalSize, tableType, name, vendorName, serialNumber, productName, uuid);
    }
}
