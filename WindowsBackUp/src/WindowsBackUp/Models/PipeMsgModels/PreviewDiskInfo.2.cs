using System.Collections.Generic;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class PreviewDiskInfo
    {
        [DataMember(Name = "dpt_type")]
        public PartitionTableType Dpt_type { get; set; }

        [DataMember(Name = "disk_size")]
        public long Disk_size { get; set; }

        [DataMember(Name = "disk_name")]
        public string Disk_name { get; set; }

        /// <summary>
        /// The same disk_md5 key also appears in RestoreDiskInfo.
        /// </summary>
        [DataMember(Name = "disk_md5")]
        public string Disk_md5 { get; set; }

        /// <summary>
        /// Starts empty rather than null when built in code.
        /// </summary>
        [DataMember(Name = "parts")]
        public List<PreviewPartitionInfo> Parts { get; set; } = new List<PreviewPartitionInfo>();
    }
}
