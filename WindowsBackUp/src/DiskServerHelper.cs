using WindowsBackUp.Models.Enums;

/// <summary>
/// Which partitions a disk backup counts.
/// </summary>
public static class DiskServerHelper
{
    /// <summary>
    /// A partition counts when its disk has a partition table (MBR or GPT), it holds a file
    /// system the backup reads (not an unknown, hidden or system-reserved one) and it has a size.
    /// </summary>
    public static bool IsSupportedSystem(PartitionTableType tableType, FileSystemType fileSystem, long size, double freeSize)
    {
        return tableType != PartitionTableType.RAW
            && fileSystem > FileSystemType.UNKNOWN
            && size > 0
            && freeSize >= 0;
    }
}
