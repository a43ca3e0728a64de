using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// File backup progress. current_backup_size / Total_backup_size gives the share done, for
    /// example 1 of 4 is 25%.
    /// </summary>
    public class FileBackUpPipeProgressReceiveInfo
    {
        [DataMember(Name = "current_backup_size")]
        public long Current_backup_size
        {
            get { return current_backup_size; }
            set { current_backup_size = value; }
        }
        [DataMember(Name = "Total_backup_size")]
        public long Total_backup_size
        {
            get { return total_backup_size; }
            set { total_backup_size = value; }
        }
        #region 属性字段

        private long current_backup_size;
        private long total_backup_size;
        #endregion
    }
}
