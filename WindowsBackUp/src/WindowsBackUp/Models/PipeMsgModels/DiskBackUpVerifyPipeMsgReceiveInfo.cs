/*
 * Carries the engine's verification progress as a checked size and a total size to check, both
 * stored as sent with no range checks.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  DiskBackUpVerifyPipeMsgReceiveInfo
    {

        #region 成员变量
        private long chkSize;
        private long chkTotalSize;
        #endregion
        #region 属性

        [DataMember(Name = "chk_size")]
        public long Chk_size
        {
            get => chkSize;
            set => chkSize = value;
        }

        [DataMember(Name = "chk_total_size")]
        public long Chk_total_size
        {
            get => chkTotalSize;
            set => chkTotalSize = value;
        }

        #endregion
    }

}
