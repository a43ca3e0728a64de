/*
 * Holds the list of disks that the engine returns for a disk preview.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class DiskPreviewPipeMsgReceiveInfo
    {
        #region 成员变量

        /// <summary>
        /// Starts empty, so a new instance reports no disks rather than null until something
        /// assigns null.
        /// </summary>
        private List<PreviewDiskInfo> disks = new List<PreviewDiskInfo>();

        #endregion

        #region 属性

        [DataMember(Name = "disks")]
        public List<PreviewDiskInfo> Disks
        {
            get => disks;
            set => disks = value;
        }

        #endregion
    }
}
