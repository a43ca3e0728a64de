namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 磁盘或分区备份数据
    /// </summary>
    public class BackupDiskOrPartInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 外键 任务Id
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 选择的总大小 单位MB 保留小数点后2位
        /// </summary>
        public double TotalItemSize { get; set; }
        /// <summary>
        /// 选择的子类项个数
        /// </summary>
        public int TotalSelectCount { get; set; }
        /// <summary>
        /// //要存放备份文件的目标文件夹路径
        /// </summary>
        public string TargetDirPath { get; set; } = string.Empty;

        /// <summary>
        /// 备份消息存储的数据
        /// </summary>
        public string BackupMsgSendInfo { get; set; } = string.Empty;
    }


}
