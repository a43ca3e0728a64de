using System.Runtime.Serialization;
using System.Windows.Media.Effects;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Disk backup progress, matched to its job by backup_guid. No total comes with it, so any
    /// percentage needs a size known from elsewhere.
    /// </summary>
    public class DiskBackUpProgressReceiveInfo
    { 
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return backup_guid; }
            set { backup_guid = value; }
        }
        [DataMember(Name = "backup_size")]
        public long Backup_size
        {
            get { return backup_size; }
            set { backup_size = value; }
        }
        #region 属性字段
        private string backup_guid;
        private long backup_size;
        #endregion
    }
}
