/*
 * Describes one restore onto a target disk: the disk's path and sector size, the partition table
 * to initialize, whether to repair boot, the offsets of target partitions to delete, and one
 * RestorePartitionInfo per partition to restore. Both lists start empty, so callers can add to
 * them without first creating them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class RestoreDiskInfo
    {
        /// <summary>
        /// Only stored as a string. No hash is computed or checked in this class.
        /// </summary>
        private string _Disk_md5;
        /// <summary>
        /// 目标磁盘路径
        /// </summary>
        private string _Target_disk_path;
        /// <summary>
        /// 待恢复的磁盘扇区大小
        /// </summary>
        private long _Target_sector_size;
        /// <summary>
        /// 要初始化的磁盘表类型
        /// </summary>
        private InitDiskTableState _Init_disk_type;
        /// <summary>
        /// 是否进行引导修复
        /// </summary>
        private bool _Is_repair_boot;
        /// <summary>
        /// 记录目标磁盘删除分区的偏移量
        /// </summary>
        private List<long> _Target_del_part_offsets = new List<long>();
        /// <summary>
        /// Each entry maps one source partition to its place on the target disk.
        /// </summary>
        private List<RestorePartitionInfo> _Part_infos = new List<RestorePartitionInfo>();

        [DataMember(Name = "disk_md5")]
        public string Disk_md5 { get => _Disk_md5; set => _Disk_md5 = value; }
        [DataMember(Name = "target_disk_path")]
        public string Target_disk_path { get => _Target_disk_path; set => _Target_disk_path = value; }
        [DataMember(Name = "target_sector_size")]
        public long Target_sector_size { get => _Target_sector_size; set => _Target_sector_size = value; }
        [DataMember(Name = "init_disk_type")]
        public InitDiskTableState Init_disk_type { get => _Init_disk_type; set => _Init_disk_type = value; }
        [DataMember(Name = "is_repair_boot")]
        public bool Is_repair_boot { get => _Is_repair_boot; set => _Is_repair_boot = value; }
        /// <summary>
        /// The getter returns the list itself, not a copy, so a caller's changes show up in this
        /// object. The setter also accepts null, which replaces the empty list.
        /// </summary>
        [DataMember(Name = "target_del_part_offsets")]
        public List<long> Target_del_part_offsets { get => _Target_del_part_offsets; set => _Target_del_part_offsets = value; }
        [DataMember(Name = "part_infos")]
        public List<RestorePartitionInfo> Part_infos { get => _Part_infos; set => _Part_infos = value; }
    }
}
