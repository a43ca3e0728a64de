/*
 * Reports verification progress as a current and a total size, both long so values beyond the
 * range of int fit; a fraction is current divided by total, for example 512 of 2048 is a quarter,
 * once the total is known to be nonzero.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileBackUpVerifyPipeMsgReceiveInfo

    public class FileBackUpVerifyPipeMsgReceiveInfo
    {
        private long _currentFileVerifySize;
        private long _totalFileVerifySize;

        [DataMember(Name = "current_verify_size")]
        public long Current_verify_size { get => _currentFileVerifySize; set => _currentFileVerifySize = value; }

        [DataMember(Name = "total_verify_size")]
        public long Total_verify_size { get => _totalFileVerifySize; set => _totalFileVerifySize = value; }
    }

    #endregion FileBackUpVerifyPipeMsgReceiveInfo
}
