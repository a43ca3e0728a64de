/*
 * Reports file backup progress from the engine as a current size and a total size, both stored as
 * received.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  FileBackUpPipeProgressReceiveInfo
    {
        #region 成员变量

        private long currentBackupSize;
        /// <summary>
        /// The wire name for this value starts with a capital T, unlike the lowercase name the disk
        /// progress message uses, so renaming it changes the key that is written and read.
        /// </summary>
        private long totalBackupSize;
        #endregion
        #region 属性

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
        [DataMember(Name = "Total_backup_size")]
        public long Total_backup_size
        {
            get => totalBackupSize;
            set => totalBackupSize = value;
        }

        #endregion
    }
}
