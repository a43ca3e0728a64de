/*
 * Reports disk backup progress from the engine for the backup named by its identifier, as a
 * current size and a total size. The read-only Backup_size returns Current_backup_size and is left
 * out of the wire form, so it cannot disagree with the current size or be sent twice: a current
 * size of 4096 reads back as 4096 from both.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class DiskBackUpProgressReceiveInfo
    {
        #region 成员变量

        private string backupGuid;
        /// <summary>
        /// Both sizes are stored as received, and nothing checks that the current size stays at or
        /// below the total.
        /// </summary>
        private long currentBackupSize;
        private long totalBackupSize;
        #endregion

        #region 属性

        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get => backupGuid;
            set => backupGuid = value;
        }

        /// <summary>
        /// 当前备份大小
        /// </summary>
        [DataMember(Name = "current_backup_size")]
        public long Current_backup_size
        {
            get => currentBackupSize;
            set => currentBackupSize = value;
        }

        /// <summary>
        /// 总的备份大小
        /// </summary>
        [DataMember(Name = "total_backup_size")]
        public long Total_backup_size
        {
            get => totalBackupSize;
            set => totalBackupSize = value;
        }

        /// <summary>
        /// 当前备份大小
        /// </summary>
        [IgnoreDataMember]
        public long Backup_size => this.Current_backup_size;

        #endregion

    }
}
