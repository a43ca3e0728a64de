namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 任务执行计划实体
    /// </summary>
    public class TaskExecutePlanInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// 计划类型
        /// </summary>
        public int PlanType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 创建定时时会产生不同的上电次数
        /// </summary>
        public int CreatedWindowsStartCount { get; set; }

        /// <summary>
        /// 定时计划时间
        /// </summary>
        public long TimedPlanTime { get; set; }

        /// <summary>
        /// 定时类型
        /// </summary>
        public int TimedTimeType { get; set; }

        /// <summary>
        /// 行为计划禁用次数(访达文件变更,其他行为计划)
        /// </summary>
        public int BehavePlanCount { get; set; }

        /// <summary>
        /// 记录是否开启自动清理保留最大数量
        /// </summary>
        public bool IsOpenAutoClean { get; set; }

        /// <summary>
        /// 自动清理的最大保留数量
        /// </summary>
        public int CleanRetainMaxCount { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
