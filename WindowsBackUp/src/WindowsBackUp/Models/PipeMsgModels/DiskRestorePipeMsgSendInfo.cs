/*
 * Sends a disk restore request made of a backup file path and a list of disk entries, all stored
 * as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 通过PIPE发送的磁盘恢复信息。
    /// </summary>
    public class DiskRestorePipeMsgSendInfo
    {

        #region 成员变量

        private string backupFilePath;
        /// <summary>
        /// Starts as an empty list, so callers can add entries at once; assigning null through the
        /// setter replaces it.
        /// </summary>
        private List<RestoreDiskInfo> diskInfos = new List<RestoreDiskInfo>();
        #endregion

        #region 属性

        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            set => backupFilePath = value;
            get => backupFilePath;
        }
        [DataMember(Name = "disk_infos")]
        public List<RestoreDiskInfo> Disk_infos
        {
            get => diskInfos;
            set => diskInfos = value;
        }

        #endregion
    }
}
