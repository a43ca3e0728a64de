using System.Collections.Generic;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 备份日志信息
    /// </summary>
    public class BackupTaskLogInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 数据Id
        /// </summary>
        public long DocumentId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public long OperateTime { get; set; }
        /// <summary>
        /// 操作类型（BackupTaskLogTable）
        /// </summary>
        public BackupLogOperateType OperateType { get; set; }
        /// <summary>
        /// 创建时间（BackupTaskLogTable）
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 备份的文件路径 Generate_Path
        /// </summary>
        public string BackupFilePath { get; set; }
        /// <summary>
        /// 备份的文件大小 Generate_FileSize
        /// </summary>
        public long BackupFileSize { get; set; }
        /// <summary>
        /// 执行的状态  Generate_EXCState
        /// </summary>
        public BackupLogType ExcuteStatus { get; set; }
        /// <summary>
        /// 失败的原因 Generate_FailedCause
        /// </summary>
        public ErrorCode FailedCause { get; set; }
        /// <summary>
        /// 还原类型(日志删除或磁盘清理)  0 备份任务 1 还原任务 2 日志删除 3 磁盘清理
        /// </summary>
        public int RestoreType { get; set; }
        /// <summary>
        /// 还原地址
        /// </summary>
        public string RestorePath { get; set; }
        /// <summary>
        /// 成功或失败的提示
        /// </summary>
        public string BackupOrRestoreCompleteness { get; set; }
        /// <summary>
        /// 数据描述
        /// </summary>
        public string DataDescription { get; set; }
        /// <summary>
        /// 备份失败的文件Path集合 列名 FailedFilePath_Collection
        /// </summary>
        public Dictionary<int, string> FailedFilePath_Collection { get; set; } = new Dictionary<int, string>();
    }
}
