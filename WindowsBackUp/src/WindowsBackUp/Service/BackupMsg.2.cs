using WindowsBackUp.Models;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// Is_first has meaning only when Is_backup is true.
    /// </summary>
    public class BackupMsg
    {
        /// <summary>
        /// 是备份还是还原
        /// </summary>
        public bool Is_backup { get; set; }

        /// <summary>
        /// 如果是备份，是否首次备份
        /// </summary>
        public bool Is_first { get; set; }
    }
}
