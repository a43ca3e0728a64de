using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models
{
    public class FileRestoreFailedFilePath
    {
        [DataMember(Name = "total_files_count")]
        public long Total_files_count { get; set; }

        [DataMember(Name = "failed_files_count")]
        public long Failed_files_count { get; set; }

        /// <summary>
        /// Starts empty so a newly constructed report can be appended to without a null check.
        /// </summary>
        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths { get; set; } = new List<string>();
    }
}
