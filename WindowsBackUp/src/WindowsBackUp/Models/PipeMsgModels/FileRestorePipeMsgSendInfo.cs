/*
 * Asks for a restore, tying a task id to the backup file to read, the paths inside it to bring
 * back and the directory to restore into.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileRestorePipeMsgSendInfo

    public class FileRestorePipeMsgSendInfo
    {
        /// <summary>
        /// Carries the key task_id, the same key that the restore progress, failure and result
        /// messages carry.
        /// </summary>
        private string _taskId;
        private string _backupFilePath;
        /// <summary>
        /// Starts empty so paths can be added at once; the setter can still replace it.
        /// </summary>
        private List<string> _sourcePaths = new List<string>();
        private string _restoreDir;

        [DataMember(Name = "task_id")]
        public string Task_id { get => _taskId; set => _taskId = value; }

        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get => _backupFilePath; set => _backupFilePath = value; }

        [DataMember(Name = "source_paths")]
        public List<string> Source_paths { get => _sourcePaths; set => _sourcePaths = value; }

        [DataMember(Name = "restore_dir")]
        public string Restore_dir { get => _restoreDir; set => _restoreDir = value; }
    }

    #endregion FileRestorePipeMsgSendInfo
}
