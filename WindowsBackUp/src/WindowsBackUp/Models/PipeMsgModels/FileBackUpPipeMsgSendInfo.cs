/*
 * Builds a file backup request for the engine with backup and session identifiers, output file
 * paths, grouped source paths, a separate list of selected sources, a compression level and a
 * threading flag. Every list starts empty and every property stores what it is given, so the
 * sender fills the lists before serializing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  FileBackUpPipeMsgSendInfo
    {
        #region 成员变量

        private string backupGuid;
        private string sessionGuid;
        private List<string> backupFilePaths = new List<string>();
        /// <summary>
        /// A list of lists, so each outer entry holds its own group of paths. Nothing checks that
        /// its length matches Backup_file_paths.
        /// </summary>
        private List<List<string>> sourcePaths = new List<List<string>>();
        /// <summary>
        /// There is no range check, so any int is stored and sent as it is.
        /// </summary>
        private int compressionLevel;
        /// <summary>
        /// Defaults to false until the sender sets it.
        /// </summary>
        private bool useMultiThread;
        private List<string> selectedSourcePaths = new List<string>();
        #endregion
        #region 属性

        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get => backupGuid;
            set => backupGuid = value;
        }

        [DataMember(Name = "session_guid")]
        public string Session_guid
        {
            get => sessionGuid;
            set => sessionGuid = value;
        }

        [DataMember(Name = "backup_file_paths")]
        public List<string> Backup_file_paths
        {
            get => backupFilePaths;
            set => backupFilePaths = value;
        }

        [DataMember(Name = "source_paths")]
        public List<List<string>> Source_paths
        {
            get => sourcePaths;
            set => sourcePaths = value;
        }

        [DataMember(Name = "compression_level")]
        public int Compression_level
        {
            get => compressionLevel;
            set => compressionLevel = value;
        }

        [DataMember(Name = "use_multi_thread")]
        public bool Use_multi_thread
        {
            get => useMultiThread;
            set => useMultiThread = value;
        }
        [DataMember(Name = "selected_source_paths")]
        public List<string> Selected_source_paths
        {
            get => selectedSourcePaths;
            set => selectedSourcePaths = value;
        }

        #endregion
    }
}
