/*
 * Reports the final outcome of a restore. It inherits Task_id from FileRestoreTaskIdReceiveInfo
 * and adds a state string, an error message, total and failed file counts, and the paths that
 * failed. Being sealed, it ends that two-class hierarchy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileRestoreOperationResultReceiveInfo

    public sealed class FileRestoreOperationResultReceiveInfo : FileRestoreTaskIdReceiveInfo
    {
        /// <summary>
        /// Held as a string; the summary names success and failed as its values, but nothing here
        /// enforces them.
        /// </summary>
        private string _state;
        private string _error;
        private long _totalFilesCount;
        /// <summary>
        /// The count and the path list are separate fields, so nothing here keeps
        /// Failed_files_count equal to the number of entries in Failed_file_paths.
        /// </summary>
        private long _failedFilesCount;
        /// <summary>
        /// Starts empty, so a fully successful result can carry an empty list instead of null.
        /// </summary>
        private List<string> _failedPaths = new List<string>();

        /// <summary>
        /// 状态(success, failed)
        /// </summary>
        [DataMember(Name = "state")]
        public string State { get => _state; set => _state = value; }

        /// <summary>
        /// 失败消息
        /// </summary>
        [DataMember(Name = "error")]
        public string Error { get => _error; set => _error = value; }

        /// <summary>
        /// 总数量
        /// </summary>
        [DataMember(Name = "total_files_count")]
        public long Total_files_count { get => _totalFilesCount; set => _totalFilesCount = value; }

        /// <summary>
        /// 失败数量
        /// </summary>
        [DataMember(Name = "failed_files_count")]
        public long Failed_files_count { get => _failedFilesCount; set => _failedFilesCount = value; }

        /// <summary>
        /// 失败文件路径列表
        /// </summary>
        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths { get => _failedPaths; set => _failedPaths = value; }
    }

    #endregion FileRestoreOperationResultReceiveInfo
}
