using Newtonsoft.Json;
using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Failure report for a disk backup. backup_guid matches the guid sent with the job, which
    /// shows which job failed.
    /// </summary>
    public class DiskBackUpPipeFailReceiveInfo
    {
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return backup_guid; }
            set { backup_guid = value; }
        }
        [DataMember(Name = "failed_part_letter")]
        public string Failed_part_letter
        {
            get { return failed_part_letter; }
            set { failed_part_letter = value; }
        }
        /// <summary>
        /// A long, so offsets beyond the int range fit.
        /// </summary>
        [DataMember(Name = "failed_part_offset")]
        public long Failed_part_offset
        {
            get { return failed_part_offset; }
            set { failed_part_offset = value; }
        }
        #region 属性字段

        private string backup_guid;
        private string failed_part_letter;
        private long failed_part_offset;

        #endregion
    }
}
