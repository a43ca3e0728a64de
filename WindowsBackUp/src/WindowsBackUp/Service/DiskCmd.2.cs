namespace WindowsBackUp.Service
{
    /// <summary>
    /// 获取磁盘信息的请求类型
    /// 类型相关的请求信息在对应封包中
    /// 类型为DISK_CMD_ENUM时随意，其他静消情况下请忽略该参数
    /// </summary>
    public enum DiskCmd : sbyte
    {
        /// <summary>
        /// sbyte-backed; Enum is 0 and GetPartitionNumber implicitly 4.
        /// </summary>
        Enum = 0x0,
        DiskExist,
        PartitionExist,
        GetPartitionInfo,
        GetPartitionNumber
    }
}
