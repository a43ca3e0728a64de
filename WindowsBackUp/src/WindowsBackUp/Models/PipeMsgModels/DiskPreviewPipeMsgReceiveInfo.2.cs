using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 接受管道预览信息
    /// </summary>
    public class DiskPreviewPipeMsgReceiveInfo
    {
        [DataMember(Name = "disks")]
        public List<PreviewDiskInfo> Disks
        {
            get { return disks; }
            set { disks = value; }
        }
        /// <summary>
        /// A new instance starts with an empty list rather than null.
        /// </summary>
        private List<PreviewDiskInfo> disks = new List<PreviewDiskInfo>();
    }
}
