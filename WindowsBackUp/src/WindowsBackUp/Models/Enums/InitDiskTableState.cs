/*
 * Partition-table state of a disk. The default is RAW (0), not NONE (-1).
 */
namespace WindowsBackUp.Models.Enums
{
    public enum InitDiskTableState
    {
        NONE = -1,
        RAW = 0,
        GPT = 1,
        MBR = 2
    }
}
