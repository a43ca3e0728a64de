using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Restore request: the image file to read and the disk entries to restore.
    /// </summary>
    public class DiskRestorePipeMsgSendInfo
    {
        /// <summary>
        /// 镜像文件路径
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get { return backup_file_path; }
            set { backup_file_path = value; }
        }
        [DataMember(Name = "disk_infos")]
        public List<RestoreDiskInfo> Disk_infos
        {
            get { return disk_infos; }
            set { disk_infos = value; }
        }
        #region 属性
        private string backup_file_path;
        /// <summary>
        /// A new instance starts with an empty list, so entries can be added without creating one
        /// first.
        /// </summary>
        private List<RestoreDiskInfo> disk_infos = new List<RestoreDiskInfo>();
        #endregion
    }
}
