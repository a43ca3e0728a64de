/*
 * Disk media kinds; UNKNOWN is -1, so the zero default reads as HDD.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum DiskMediaType : int
    {
        UNKNOWN = -1,
        HDD = 0,
        SSD = 1,
        SCM = 2,
        FLASH = 3,
        FILE = 4,
    }
}
