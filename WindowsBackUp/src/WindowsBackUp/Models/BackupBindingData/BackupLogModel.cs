/*
 * Extends a task log entry with the backup task it belongs to, the backed-up document it concerns
 * and a backup file name. This lets one object carry a log row together with its owning task and
 * file.
 */
using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class BackupLogModel : BackupTaskLogInfo
    {

        /// <summary>
        /// Stored as given. Nothing here keeps it consistent with the inherited log data.
        /// </summary>
        private BackupTask _taskInfo;
        /// <summary>
        /// 所属备份任务信息
        /// </summary>
        public BackupTask TaskInfo
        {
            get { return this._taskInfo; }
            set { this._taskInfo = value; }
        }

        private SuccessDocument _documentInfo;
        /// <summary>
        /// 所属备份任务备份的文件信息
        /// </summary>
        public SuccessDocument DocumentInfo
        {
            get { return this._documentInfo; }
            set { this._documentInfo = value; }
        }

        /// <summary>
        /// A separate string that is not derived from DocumentInfo, so the two can disagree if they
        /// are set independently.
        /// </summary>
        private string _backupFileName;
        /// <summary>
        /// 备份文件名称
        /// </summary>
        public string BackupFileName
        {
            get { return this._backupFileName; }
            set { this._backupFileName = value; }
        }

    }
}
