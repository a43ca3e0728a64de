/*
 * Same numbers as InitDiskTableState but without NONE, so casting -1 here gives no name.
 */
namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Partition table types
    /// 对应我们的枚举 NONE = -1,RAW = 0,GPT = 1,MBR = 2
    /// </summary>
    public enum PartitionTableType
    {
        RAW = 0,
        GPT = 1,
        MBR = 2
    }
}
