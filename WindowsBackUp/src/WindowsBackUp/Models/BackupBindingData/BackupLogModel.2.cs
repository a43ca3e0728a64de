using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// A log entry extended with the task, the document and the backup file name it refers to. None
    /// of these setters raise a change notification, so fill them in before binding.
    /// </summary>
    public class BackupLogModel : BackupTaskLogInfo
    {
        private BackupTask _taskInfo;
        private SuccessDocument _documentInfo;
        private string _backupFileName;

        public BackupTask TaskInfo
        {
            get
            {
                return _taskInfo;
            }
            set
            {
                _taskInfo = value;
            }
        }

        public SuccessDocument DocumentInfo
        {
            get
            {
                return _documentInfo;
            }
            set
            {
                _documentInfo = value;
            }
        }

        public string BackupFileName
        {
            get
            {
                return _backupFileName;
            }
            set
            {
                _backupFileName = value;
            }
        }
    }
}
