/*
 * Reports disk restore progress from the engine as a restored size against a total size, along
 * with the name and letter of the source volume.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{

    public class  DiskRestorePipeProgressReceiveInfo
    {
        #region 成员变量

        private long restoreSize;
        private long restoreTotalSize;
        /// <summary>
        /// Both strings start empty rather than null, so reading them before any value arrives
        /// gives empty text unless null is assigned.
        /// </summary>
        private string sourceVolumeName = string.Empty;
        private string sourceLetter = string.Empty;
        #endregion
        #region 属性

        [DataMember(Name = "restore_size")]
        public long Restore_size
        {
            set => restoreSize = value;
            get => restoreSize;
        }
        [DataMember(Name = "restore_total_size")]
        public long Restore_total_size
        {
            get => restoreTotalSize;
            set => restoreTotalSize = value;
        }
        [DataMember(Name = "source_volume_name")]
        public string Source_volume_name
        {
            get => sourceVolumeName;
            set => sourceVolumeName = value;
        }
        [DataMember(Name = "source_letter")]
        public string Source_letter
        {
            get => sourceLetter;
            set => sourceLetter = value;
        }

        #endregion
    }
}
