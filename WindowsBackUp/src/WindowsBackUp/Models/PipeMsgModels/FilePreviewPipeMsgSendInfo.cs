/*
 * Asks for the contents of one directory inside a backup file, naming the backup file, the
 * directory to query and whether to descend into subdirectories.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FilePreviewPipeMsgSendInfo

    public class FilePreviewPipeMsgSendInfo
    {
        private string _backupFilePath;
        private string _queryDir;
        /// <summary>
        /// Defaults to true, so a request that never sets Recursive asks for a recursive listing;
        /// set it to false to ask for the query directory alone.
        /// </summary>
        private bool _recursive = true;

        /// <summary>
        /// 备份文件位置
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get => _backupFilePath; set => _backupFilePath = value; }

        /// <summary>
        /// 查询路径
        /// </summary>
        [DataMember(Name = "query_dir")]
        public string Query_dir { get => _queryDir; set => _queryDir = value; }

        /// <summary>
        /// 是否递归查询
        /// </summary>
        [DataMember(Name = "recursive")]
        public bool Recursive { get => _recursive; set => _recursive = value; }
    }

    #endregion FilePreviewPipeMsgSendInfo
}
