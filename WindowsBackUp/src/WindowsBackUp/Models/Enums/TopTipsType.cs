namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 备份还原模型异常提示类型枚举
    /// </summary>
    public enum TopTipsType : byte
    {
        /// <summary>
        /// 无任何提示
        /// </summary>
        None = 0x0,
        /// <summary>
        /// 开始任务
        /// </summary>
        Start = 1,
        /// <summary>
        /// 开始刷新磁盘信息
        /// </summary>
        RefreshDisk = 2,
        /// <summary>
        ///开始根据备份任务刷新磁盘信息
        /// </summary>
        BackupOpraLoad = 3
    }
}
