/*
 * Carries the request that starts a file backup: two identifiers, the backup file locations, the
 * source paths, a compression level and a multithreading switch. It holds plain state with no
 * behaviour. Each field is read and written only through its matching property, whose DataMember
 * name spells the key in snake_case.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileBackUpPipeWireSendInfo

    public class FileBackUpPipeWireSendInfo
    {
        private string _backupGuid;
        private string _sessionGuid;
        /// <summary>
        /// Both lists start empty rather than null, so callers can add paths without creating them
        /// first, though a setter can still replace either with null.
        /// </summary>
        private List<string> _backupPaths = new List<string>();
        /// <summary>
        /// Each entry of the outer list is itself a list of paths.
        /// </summary>
        private List<List<string>> _sourcePaths = new List<List<string>>();
        private int _compressionLevel;
        private bool _useMultiThread;

        [DataMember(Name = "backup_guid")]
        public string Backup_guid { get => _backupGuid; set => _backupGuid = value; }

        [DataMember(Name = "session_guid")]
        public string Session_guid { get => _sessionGuid; set => _sessionGuid = value; }

        [DataMember(Name = "backup_file_paths")]
        public List<string> Backup_file_paths { get => _backupPaths; set => _backupPaths = value; }

        [DataMember(Name = "source_paths")]
        public List<List<string>> Source_paths { get => _sourcePaths; set => _sourcePaths = value; }

        [DataMember(Name = "compression_level")]
        public int Compression_level { get => _compressionLevel; set => _compressionLevel = value; }

        [DataMember(Name = "use_multi_thread")]
        public bool Use_multi_thread { get => _useMultiThread; set => _useMultiThread = value; }
    }

    #endregion FileBackUpPipeWireSendInfo
}
