/*
 * Plain data holder for one execution-plan record, keyed by Id and linked to a task through
 * TaskId; it holds no logic or validation.
 */
namespace WindowsBackUp.Models.BackupDataBase
{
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

        /// <summary>
        /// No range is enforced here, so zero or negative counts are stored unchanged.
        /// </summary>
        public int CleanRetainMaxCount { get; set; }

        public bool IsDeleted { get; set; }
    }
}
