using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Verification progress. chk_size / chk_total_size gives the share checked, for example 512 of
    /// 2048 is 25%. Guard against a zero total before dividing.
    /// </summary>
    public class DiskBackUpVerifyPipeMsgReceiveInfo
    {
        [DataMember(Name = "chk_size")]
        public long Chk_size
        {
            get { return chk_size; }
            set { chk_size = value; }
        }
        [DataMember(Name = "chk_total_size")]
        public long Chk_total_size
        {
            get { return chk_total_size; }
            set { chk_total_size = value; }
        }
        #region 属性字段    
        private long chk_size;
        private long chk_total_size;
        #endregion
    }
}
