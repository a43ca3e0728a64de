namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// None (0) means unset; Unallocated (4) is free space, not a partition.
    /// </summary>
    public enum PartitionType
    {
        None = 0,
        Normal = 1,     //正常
        ESP = 2,        //EFI分区
        MSR = 3,        //微软保留
        Unallocated = 4,//未知分区 空闲
        OEM = 5,        // OEM
        WRE = 6,        // 恢复分区WINRE
        Other = 7,      // 其他
    }
}
