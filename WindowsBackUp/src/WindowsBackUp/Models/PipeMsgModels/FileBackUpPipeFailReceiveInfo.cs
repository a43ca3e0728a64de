/*
 * Reports the outcome of a file backup failure: the total file count, the failed file count and
 * the paths of the failed files.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  FileBackUpPipeFailReceiveInfo

    {
        #region 成员变量

        private long totalFilesCount;
        /// <summary>
        /// The failed count and the path list are independent, since nothing keeps
        /// Failed_files_count equal to Failed_file_paths.Count. The list starts empty rather than
        /// null.
        /// </summary>
        private long failedFilesCount;
        private List<string> failedFilePaths = new List<string>();
        #endregion
        #region 属性

        [DataMember(Name = "total_files_count")]
        public long Total_files_count
        {
            get => totalFilesCount;
            set => totalFilesCount = value;
        }

        [DataMember(Name = "failed_files_count")]
        public long Failed_files_count
        {
            get => failedFilesCount;
            set => failedFilesCount = value;
        }
        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths
        {
            get => failedFilePaths;
            set => failedFilePaths = value;
        }

        #endregion
    }
}
