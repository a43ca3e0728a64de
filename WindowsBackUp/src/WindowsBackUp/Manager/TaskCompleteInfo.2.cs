using System.Collections.Generic;
using System.Threading.Tasks;
using TS.Common;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// Holds what is known about one finished backup task: the task itself, its documents and logs,
    /// the details for its type, and its execution plan.
    /// </summary>
    public class TaskCompleteInfo: SelectedBindBase
    {
        private BackupTask _task;
        private List<SuccessDocument> _successDocuments;
        private List<BackupTaskLogInfo> _taskLogs;
        private BackupSystemTaskInfo _systemTaskInfo;
        private BackupFileTaskInfo _fileTaskInfo;
        private BackupDiskOrPartInfo _diskTaskInfo;
        private TaskExecutePlanInfo _taskPlanInfo;



        public BackupTask Task
        {
            get
            {
                return _task;
            }
            set
            {
                _task = value;
            }
        }

        public List<SuccessDocument> SuccessDocuments
        {
            get { return _successDocuments; }
            set { _successDocuments = value; }
        }

        public List<BackupTaskLogInfo> TaskLogs
        {
            get { return _taskLogs; }
            set { _taskLogs = value; }
        }

        public BackupSystemTaskInfo SystemTaskInfo
        {
            get { return _systemTaskInfo; }
            set { _systemTaskInfo = value; }
        }

        public BackupFileTaskInfo FileTaskInfo
        {
            get { return _fileTaskInfo; }
            set { _fileTaskInfo = value; }
        }

        public BackupDiskOrPartInfo DiskTaskInfo
        {
            get { return _diskTaskInfo; }
            set { _diskTaskInfo = value; }
        }
        /// <summary>
        /// Only this setter raises a change notification. A view bound to the other properties will
        /// not see a later replacement.
        /// </summary>
        public TaskExecutePlanInfo TaskPlanInfo
        {
            get
            {
                return _taskPlanInfo;
            }
            set
            {
                _taskPlanInfo = value;
                RaisePropertyChanged("TaskPlanInfo");
            }
        }
    }
}
