/*
 * Holds what is known about one finished backup task: the task record, its copied documents, its
 * logs, a detail object for each task kind and its execution plan. A second, separate class holds
 * task counts. Both classes only store values that other code assigns; neither computes anything.
 */
using System.Collections.Generic;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 任务完成信息
    /// </summary>
    public class TaskCompleteInfo : SelectedBindBase
    {
        private BackupTask _task;
        /// <summary>
        /// 对应的任务信息
        /// </summary>
        public BackupTask Task
        {
            get { return this._task; }
            set { this._task = value; }
        }

        /// <summary>
        /// Stays null until it is assigned, because no initialiser creates the list; the same holds
        /// for TaskLogs.
        /// </summary>
        private List<SuccessDocument> _successDocuments;

        public List<SuccessDocument> SuccessDocuments
        {
            get { return this._successDocuments; }
            set { this._successDocuments = value; }
        }

        private List<BackupTaskLogInfo> _taskLogs;
        /// <summary>
        /// 对应的任务日志
        /// </summary>
        public List<BackupTaskLogInfo> TaskLogs
        {
            get { return this._taskLogs; }
            set { this._taskLogs = value; }
        }

        /// <summary>
        /// There are three detail slots, one each for system, file and disk tasks. Nothing here
        /// checks which ones are set, so readers should test each one for null.
        /// </summary>
        private BackupSystemTaskInfo _systemTaskInfo;
        public BackupSystemTaskInfo SystemTaskInfo
        {
            get { return this._systemTaskInfo; }
            set { this._systemTaskInfo = value; }
        }

        private BackupFileTaskInfo _fileTaskInfo;
        public BackupFileTaskInfo FileTaskInfo
        {
            get { return this._fileTaskInfo; }
            set { this._fileTaskInfo = value; }
        }

        private BackupDiskOrPartInfo _diskTaskInfo;
        public BackupDiskOrPartInfo DiskTaskInfo
        {
            get { return this._diskTaskInfo; }
            set { this._diskTaskInfo = value; }
        }

        private TaskExecutePlanInfo _taskPlanInfo;
        /// <summary>
        /// 备份任务计划执行信息
        /// </summary>
        public TaskExecutePlanInfo TaskPlanInfo
        {
            get { return this._taskPlanInfo; }
            // This is the only setter in the class that raises a change notification, so a bound
            // view refreshes when a new plan is assigned. Replacing any other property here does
            // not update bindings by itself.
            set { _taskPlanInfo = value; RaisePropertyChanged("TaskPlanInfo"); }
        }

        private string _lastBackupTaskName;
        /// <summary>
        /// 任务名称（BackupDataAccessHelper.BuildTaskNameForCompleteInfo）
        /// </summary>
        public string LastBackupTaskName
        {
            get { return this._lastBackupTaskName; }
            set { this._lastBackupTaskName = value; }
        }

    }
    /// <summary>
    /// 任务统计
    /// </summary>
    public class TaskStatistics
    {

        /// <summary>
        /// These are plain counters with no change notification. Nothing keeps TotalTasks equal to
        /// the sum of the others: with 3 system, 2 file and 1 disk task, TotalTasks still holds
        /// whatever was assigned, not 6.
        /// </summary>
        private int _totalTasks;
        /// <summary>
        /// 总任务数
        /// </summary>
        public int TotalTasks
        {
            get { return this._totalTasks; }
            set { this._totalTasks = value; }
        }
        private int _systemTasks;
        /// <summary>
        /// 系统总任务数
        /// </summary>
        public int SystemTasks
        {
            get { return this._systemTasks; }
            set { this._systemTasks = value; }
        }

        private int _fileTasks;

        public int FileTasks
        {
            get { return this._fileTasks; }
            set { this._fileTasks = value; }
        }

        private int _diskTasks;
        /// <summary>
        /// 磁盘任务数
        /// </summary>
        public int DiskTasks
        {
            get { return this._diskTasks; }
            set { this._diskTasks = value; }
        }

        private int _enabledTasks;
        /// <summary>
        /// 启用任务数
        /// </summary>
        public int EnabledTasks
        {
            get { return this._enabledTasks; }
            set { this._enabledTasks = value; }
        }

        private int _disabledTasks;
        /// <summary>
        /// 禁用任务数
        /// </summary>
        public int DisabledTasks
        {
            get { return this._disabledTasks; }
            set { this._disabledTasks = value; }
        }

    }




}
