/*
 * Reports the failed files of a restore task. It has the same count and path fields as
 * FileRestoreOperationResultReceiveInfo but declares its own Task_id instead of inheriting one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileRestorePipeFailReceiveInfo

    public class FileRestorePipeFailReceiveInfo
    {
        private string _taskId;
        private long _totalFilesCount;
        /// <summary>
        /// Kept apart from the list below, so a message could say 3 failed while listing two paths,
        /// and this class would accept it; the list starts empty.
        /// </summary>
        private long _failedFilesCount;
        private List<string> _failedFilePaths = new List<string>();

        [DataMember(Name = "task_id")]
        public string Task_id { get => _taskId; set => _taskId = value; }

        [DataMember(Name = "total_files_count")]
        public long Total_files_count { get => _totalFilesCount; set => _totalFilesCount = value; }

        [DataMember(Name = "failed_files_count")]
        public long Failed_files_count { get => _failedFilesCount; set => _failedFilesCount = value; }

        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths { get => _failedFilePaths; set => _failedFilePaths = value; }
    }

    #endregion FileRestorePipeFailReceiveInfo
}
