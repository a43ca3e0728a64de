namespace WindowsBackUp.Models.BackupDataBase
{
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// 备份任务实体对象
    /// </summary>
    public class BackupTask
    {
        /// <summary>
        /// ID
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 任务类型(硬盘备份/文档备份)
        /// </summary>
        public BackupType TaskType { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        public int TaskStatus { get; set; }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string FileSavePath { get; set; }

        /// <summary>
        /// 上次成功执行任务时间
        /// </summary>
        public long LastSuccessTime { get; set; }

        /// <summary>
        /// 任务创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备份选择的磁盘分区
        /// </summary>
        public string BackupDiskPartData { get; set; }

        /// <summary>
        /// 0未删除，1已删除
        /// </summary>
        public int IsDeleted { get; set; }
    }
}
