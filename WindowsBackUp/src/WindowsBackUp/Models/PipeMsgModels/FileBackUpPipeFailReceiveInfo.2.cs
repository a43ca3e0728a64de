using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Result of a file backup with failures. The counts and the list of paths are separate fields.
    /// </summary>
    public class FileBackUpPipeFailReceiveInfo
    {
        [DataMember(Name = "total_files_count")]
        public long Total_files_count
        {
            get { return total_files_count; }
            set { total_files_count = value; }
        }
        [DataMember(Name = "failed_files_count")]
        public long Failed_files_count
        {
            get { return failed_files_count; }
            set { failed_files_count = value; }
        }
        /// <summary>
        /// 失败文件路径集合
        /// </summary>
        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths
        {
            get { return failed_file_paths; }
            set { failed_file_paths = value; }
        }
        /// <summary>
        /// A new instance starts with an empty list, so a report with no paths reads as empty
        /// rather than null.
        /// </summary>
        private List<string> failed_file_paths = new List<string>();
        private long total_files_count;
        private long failed_files_count;

    }
}
