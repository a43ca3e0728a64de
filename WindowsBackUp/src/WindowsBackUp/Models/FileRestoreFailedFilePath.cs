/*
 * Reports the outcome of a file restore: the total and failed counts, plus the paths that failed.
 */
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
        /// Starts as an empty list, so reading it gives null only if null is assigned.
        /// </summary>
        [DataMember(Name = "failed_file_paths")]
        public List<string> Failed_file_paths { get; set; } = new List<string>();
    }
}
