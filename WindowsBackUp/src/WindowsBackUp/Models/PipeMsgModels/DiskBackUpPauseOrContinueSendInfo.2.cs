using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 磁盘备份重启或暂停继续发送协议
    /// </summary>
    public class DiskBackUpPauseOrContinueSendInfo
    {
        //备份guid
        private string _backup_guid;

        /// <summary>
        /// The guid names the backup to act on. Whether to pause or continue is not carried in this
        /// payload.
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return _backup_guid; }
            set { _backup_guid = value; }
        }
    }
}
