using System;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// Task summary for the log list. Type is kept as a raw int. This class has no binding base, so
    /// nothing here raises change notifications. An unset LastRunTime is DateTime.MinValue.
    /// </summary>
    public class BackupLogTaskInfo
    {
        private string _taskName;
        private int _taskId;
        private DateTime _lastRunTime;
        private int _type;

        public string TaskName
        {
            get
            {
                return _taskName;
            }
            set
            {
                _taskName = value;
            }
        }

        public int TaskId
        {
            get
            {
                return _taskId;
            }
            set
            {
                _taskId = value;
            }
        }

        public DateTime LastRunTime
        {
            get
            {
                return _lastRunTime;
            }
            set
            {
                _lastRunTime = value;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
    }
}
