namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 系统备份数据库对象
    /// </summary>
    public class BackupSystemTaskInfo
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
        /// 要本地备份文件夹路径
        /// </summary>
        public string TargetDirPath { get; set; } = string.Empty;
        /// <summary>
        /// 操作系统的版本
        /// </summary>
        public string WindowsVersion { get; set; } = string.Empty;
        /// <summary>
        /// 是否只备份系统 0:否 1:是
        /// </summary>
        public int IsOnlyCheckSystem { get; set; }
        /// <summary>
        /// 备份消息存储的数据
        /// </summary>
        public string BackupMsgSendInfo { get; set; } = string.Empty;
    }
}
