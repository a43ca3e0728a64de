namespace WindowsBackUp.Models.BackupDataBase
{
    using System.Collections.Generic;
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// 备份任务日志实体
    /// </summary>
    public class BackupTaskLogInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// 任务日志记录文档Id
        /// </summary>
        public long DocumentId { get; set; }

        /// <summary>
        /// 备份/还原操作时间
        /// </summary>
        public long OperateTime { get; set; }

        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string BackupFilePath { get; set; }

        /// <summary>
        /// 备份文件大小
        /// </summary>
        public long BackupFileSize { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public BackupLogType ExcuteStatus { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public ErrorCode FailedCause { get; set; }

        /// <summary>
        /// 还原类型
        /// </summary>
        public int RestoreType { get; set; }

        /// <summary>
        /// 还原文件存放路径
        /// </summary>
        public string RestorePath { get; set; }

        /// <summary>
        /// 备份、还原任务完成度
        /// </summary>
        public string BackupOrRestoreCompleteness { get; set; }

        /// <summary>
        /// 备份数据描述
        /// </summary>
        public string DataDescription { get; set; }

        /// <summary>
        /// 记录任务执行失败的文件路径
        /// </summary>
        public Dictionary<int, string> FailedFilePath_Collection { get; set; } = new Dictionary<int, string>();
    }
}
