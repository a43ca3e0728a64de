using System;
using WindowsBackUp.Views;

namespace WindowsBackUp.ViewModels
{
    /// <summary>
    /// ExcuteType starts as Ready because Ready is 0. ElapsedTime and RemainingTime default to
    /// TimeSpan.Zero.
    /// </summary>
    public class TaskExecutionState
    {
        public BackupTaskState ExcuteType
        {
            get;
            set;
        }

        public int Progress
        {
            get;
            set;
        }

        public long BackupedSize
        {
            get;
            set;
        }

        public TimeSpan ElapsedTime
        {
            get;
            set;
        }

        public TimeSpan RemainingTime
        {
            get;
            set;
        }

        public string BackupGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so it stays null until a caller assigns a start time, unlike the non-null
        /// TimeSpans.
        /// </summary>
        public DateTime? StartTime
        {
            get;
            set;
        }
    }
}
