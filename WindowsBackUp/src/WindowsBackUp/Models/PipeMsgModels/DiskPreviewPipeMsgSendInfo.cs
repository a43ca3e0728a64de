/*
 * Asks the engine for a disk preview by naming a backup file path, which is passed on unchecked
 * and may be null.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class DiskPreviewPipeMsgSendInfo
    {
        #region 成员变量

        private string backupFilePath;
        #endregion

        #region 属性

        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get => backupFilePath;
            set => backupFilePath = value;
        }

        #endregion
    }
}
