using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 继续(暂停)磁盘备份传输消息载体
    /// </summary>
    public class DiskBackUpPauseOrContinueSendInfo
    {
        /// <summary>
        /// 备份GUID
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid { get; set; }
    }
}
