using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class PreviewPartitionInfo
    {
        [DataMember(Name = "drive_letter")]
        public string Drive_letter { get; set; }

        [DataMember(Name = "part_offset")]
        public long Part_offset { get; set; }

        /// <summary>
        /// Free space is Part_size minus Used_size, e.g. 100 - 40 = 60.
        /// </summary>
        [DataMember(Name = "used_size")]
        public long Used_size { get; set; }

        [DataMember(Name = "part_size")]
        public long Part_size { get; set; }

        [DataMember(Name = "part_name")]
        public string Part_name { get; set; }

        [DataMember(Name = "windows_version")]
        public string Windows_version { get; set; }

        [DataMember(Name = "filesys_type")]
        public FileSystemType Filesys_type { get; set; }

        [DataMember(Name = "partition_type")]
        public PartitionType Partition_type { get; set; }

        [DataMember(Name = "origin_partition_type")]
        public OriginPartitionType Origin_partition_type { get; set; }

        /// <summary>
        /// A plain int, unlike the enum-typed fields around it.
        /// </summary>
        [DataMember(Name = "boot_type")]
        public int Boot_type { get; set; }

        [DataMember(Name = "bitlocker_status")]
        public bool Bitlocker_status { get; set; }
    }
}
