namespace ObvoTia.Models
{
    /// <summary>
    /// A saved schedule. PlanType 1 counts time from CreateTime, and 2 counts Windows boots from
    /// CreatedWindowsStartCount. The service ignores other values.
    /// </summary>
    public class TaskExecutePlanInfo
    { 
        public long Id { get; set; }
        public long TaskId { get; set; }
        public int PlanType { get; set; }
        public long CreateTime { get; set; }
        public int CreatedWindowsStartCount { get; set; }
        public long TimedPlanTime { get; set; }
        public int TimedTimeType { get; set; }
        public int BehavePlanCount { get; set; }
        public bool IsOpenAutoClean { get; set; }
        public int CleanRetainMaxCount { get; set; }
        // 该字段Windows服务未使用，仅充当数据库的更新实体使用
        public bool IsDeleted { get; set; }


        /// <summary>
        /// A field-by-field copy: a new property must be added here too, or copies lose it.
        /// </summary>
        public TaskExecutePlanInfo DeepCopy()
        {
            return new TaskExecutePlanInfo
            {
                Id = Id,
                TaskId = TaskId,
                PlanType = PlanType,
                CreateTime = CreateTime,
                CreatedWindowsStartCount = CreatedWindowsStartCount,
                TimedPlanTime = TimedPlanTime,
                TimedTimeType = TimedTimeType,
                BehavePlanCount = BehavePlanCount,
                IsOpenAutoClean = IsOpenAutoClean,
                CleanRetainMaxCount = CleanRetainMaxCount,
                IsDeleted = IsDeleted
            };
        }

    }
}
