/*
 * Carries the engine's report that a disk backup failed: the backup it belongs to, plus a
 * partition letter and an offset for the part that failed. Each property only stores and returns
 * its field with no checks, so null strings and any offset pass through unchanged.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  DiskBackUpPipeFailReceiveInfo
    {
        #region 成员变量

        private string backupGuid;
        private string failedPartLetter;
        private long failedPartOffset;
        #endregion

        #region 属性

        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get => backupGuid;
            set => backupGuid = value;
        }

        [DataMember(Name = "failed_part_letter")]
        public string Failed_part_letter
        {
            get => failedPartLetter;
            set => failedPartLetter = value;
        }

        [DataMember(Name = "failed_part_offset")]
        public long Failed_part_offset
        {
            get => failedPartOffset;
            set => failedPartOffset = value;
        }

        #endregion
    }
}
