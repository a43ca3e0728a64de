using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// File verification progress. current_verify_size / total_verify_size gives the share checked,
    /// so a zero total needs guarding.
    /// </summary>
    public class FileBackUpVerifyPipeMsgReceiveInfo
    {
        [DataMember(Name = "current_verify_size")]
        public long Current_verify_size
        {
            get { return current_verify_size; }
            set { current_verify_size = value; }
        }
        [DataMember(Name = "total_verify_size")]
        public long Total_verify_size
        {
            get { return total_verify_size; }
            set { total_verify_size = value; }
        }
        #region 属性字段
        private long current_verify_size;
        private long total_verify_size;
        #endregion
    }
}
