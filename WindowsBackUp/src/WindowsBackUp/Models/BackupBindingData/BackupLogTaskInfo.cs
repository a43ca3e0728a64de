/*
 * A plain record of a task for log listings: name, numeric id, last run time and a type code. It
 * has no change notification and no JSON mapping.
 */
using System;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class BackupLogTaskInfo
    {

        private string _taskName;

        public string TaskName
        {
            get { return this._taskName; }
            set { this._taskName = value; }
        }
        private int _taskId;

        public int TaskId
        {
            get { return this._taskId; }
            set { this._taskId = value; }
        }
        /// <summary>
        /// Holds DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime _lastRunTime;

        public DateTime LastRunTime
        {
            get { return this._lastRunTime; }
            set { this._lastRunTime = value; }
        }

        /// <summary>
        /// A raw int rather than an enum, so the meaning of each code lies with the code that sets
        /// and reads it.
        /// </summary>
        private int _type;
        /// <summary>
        /// 任务类型
        /// </summary>
        public int Type
        {
            get { return this._type; }
            set { this._type = value; }
        }
    }
}
