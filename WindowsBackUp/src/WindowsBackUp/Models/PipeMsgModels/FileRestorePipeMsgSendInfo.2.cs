using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class FileRestorePipeMsgSendInfo
    {
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get; set; }

        /// <summary>
        /// Starts empty, so callers can add paths directly.
        /// </summary>
        [DataMember(Name = "source_paths")]
        public List<string> Source_paths { get; set; } = new List<string>();

        [DataMember(Name = "restore_dir")]
        public string Restore_dir { get; set; }
    }

    /// <summary>
    /// Check Total is above zero before dividing; 512 of 2048 gives 25%.
    /// </summary>
    public class FileRestorePipeProgressReceiveInfo
    {
        [DataMember(Name = "current_restore_size")]
        public long Current_restore_size { get; set; }

        [DataMember(Name = "total_restore_size")]
        public long Total_restore_size { get; set; }
    }
}
