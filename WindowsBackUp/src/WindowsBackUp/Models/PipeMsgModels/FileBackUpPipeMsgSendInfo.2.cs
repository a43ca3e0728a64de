using Microsoft.Win32;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Settings for one file backup job, carrying the job and session guids, the target file, the
    /// sources and the compression level.
    /// </summary>
    public class FileBackUpPipeMsgSendInfo
    {
        /// <summary>
        /// 备份任务全局Id
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return backup_guid; }
            set { backup_guid = value; }
        }
        /// <summary>
        /// 备份会话全局Id
        /// </summary>
        [DataMember(Name = "session_guid")]
        public string Session_guid
        {
            get { return session_guid; }
            set { session_guid = value; }
        }
        /// <summary>
        /// 备份文件路径
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get { return backup_file_path; }
            set { backup_file_path = value; }
        }
        /// <summary>
        /// 备份源路径集合
        /// </summary>
        [DataMember(Name = "source_paths")]
        public List<string> Source_paths
        {
            get { return source_paths; }
            set { source_paths = value; }
        }
        /// <summary>
        /// The engine expects compression_level here, but compress_level in the disk backup
        /// message, so the two names are not interchangeable.
        /// </summary>
        [DataMember(Name = "compression_level")]
        public int Compression_level
        {
            get { return compression_level; }
            set { compression_level = value; }
        }
        private string backup_guid;
        private string session_guid;
        private string backup_file_path;
        /// <summary>
        /// A new instance starts with an empty list, so source paths can be added directly.
        /// </summary>
        private List<string> source_paths = new List<string>();
        private int compression_level;
    }
}
