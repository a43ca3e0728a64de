/*
 * Describes a disk: its partition table type, size and name, a string kept under the disk_md5 key,
 * and its partitions as a list of PreviewPartitionInfo entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region PreviewDiskInfo

    public class PreviewDiskInfo
    {
        private Enums.PartitionTableType _partitionTableType;
        private long _diskSize;
        private string _diskName;
        /// <summary>
        /// Held as a plain string; nothing here checks its length or format.
        /// </summary>
        private string _diskMD5;
        /// <summary>
        /// Starts empty, so a disk with no partitions yields an empty Parts list rather than null,
        /// unless the setter assigns null.
        /// </summary>
        private List<PreviewPartitionInfo> _partitionList = new List<PreviewPartitionInfo>();

        [DataMember(Name = "dpt_type")]
        public Enums.PartitionTableType Dpt_type { get => _partitionTableType; set => _partitionTableType = value; }

        [DataMember(Name = "disk_size")]
        public long Disk_size { get => _diskSize; set => _diskSize = value; }

        [DataMember(Name = "disk_name")]
        public string Disk_name { get => _diskName; set => _diskName = value; }

        [DataMember(Name = "disk_md5")]
        public string Disk_md5 { get => _diskMD5; set => _diskMD5 = value; }

        [DataMember(Name = "parts")]
        public List<PreviewPartitionInfo> Parts { get => _partitionList; set => _partitionList = value; }
    }

    #endregion PreviewDiskInfo
}
