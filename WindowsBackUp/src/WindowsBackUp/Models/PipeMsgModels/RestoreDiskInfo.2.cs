using System.Collections.Generic;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class RestoreDiskInfo
    {
        [DataMember(Name = "disk_md5")]
        public string Disk_md5 { get; set; }

        [DataMember(Name = "target_disk_path")]
        public string Target_disk_path { get; set; }

        [DataMember(Name = "target_sector_size")]
        public long Target_sector_size { get; set; }

        [DataMember(Name = "init_disk_type")]
        public InitDiskTableState Init_disk_type { get; set; }

        [DataMember(Name = "is_repair_boot")]
        public bool Is_repair_boot { get; set; }

        /// <summary>
        /// Starts empty, so no target offsets are sent unless added.
        /// </summary>
        [DataMember(Name = "target_del_part_offsets")]
        public List<long> Target_del_part_offsets { get; set; } = new List<long>();

        /// <summary>
        /// Starts empty, like the list above.
        /// </summary>
        [DataMember(Name = "part_infos")]
        public List<RestorePartitionInfo> Part_infos { get; set; } = new List<RestorePartitionInfo>();
    }
}
