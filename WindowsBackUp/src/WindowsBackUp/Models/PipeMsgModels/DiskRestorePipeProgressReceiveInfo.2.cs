using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Restore progress. restore_size / restore_total_size gives the share done, for example 3 of
    /// 12 is 25%. A zero total must be checked before dividing.
    /// </summary>
    public class DiskRestorePipeProgressReceiveInfo
    {
        [DataMember(Name = "restore_size")]
        public long Restore_size
        {
            get { return restore_size; }
            set { restore_size = value; }
        }
        [DataMember(Name = "restore_total_size")]
        public long Restore_total_size
        {
            get { return restore_total_size; }
            set { restore_total_size = value; }
        }
        [DataMember(Name = "source_letter")]
        public string Source_letter
        {
            get { return source_letter; }
            set { source_letter = value; }
        }
        [DataMember(Name = "source_volume_name")]
        public string Source_volume_name
        {
            get { return source_volume_name; }
            set { source_volume_name = value; }
        }
        #region 属性字段       
        private long restore_size;
        private long restore_total_size;
        /// <summary>
        /// These start empty rather than null, so a new instance can be displayed without a null
        /// check.
        /// </summary>
        private string source_letter = string.Empty;
        private string source_volume_name = string.Empty;
        #endregion
    }
}
