/*
 * Pairs one partition in the backup with its placement after restore. The source side is given by
 * volume name, letter and offset, and the target side by letter, offset and partition type. It is
 * collected in RestoreDiskInfo.Part_infos.
 */
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class RestorePartitionInfo
    {
        private string _Source_volume_name;
        /// <summary>
        /// 系统备份分区符
        /// </summary>
        private string _Source_letter;
        /// <summary>
        /// 还原后的分区符
        /// </summary>
        private string _Target_letter;
        /// <summary>
        /// 分区偏移量
        /// </summary>
        private long _Source_part_offset;
        /// <summary>
        /// 目标分区偏移量
        /// </summary>
        private long _Target_part_offset;
        /// <summary>
        /// 目标分区类型
        /// </summary>
        private TargetPartType _Target_part_type;

        [DataMember(Name = "source_volume_name")]
        public string Source_volume_name { get => _Source_volume_name; set => _Source_volume_name = value; }
        [DataMember(Name = "source_letter")]
        public string Source_letter { get => _Source_letter; set => _Source_letter = value; }
        [DataMember(Name = "target_letter")]
        public string Target_letter { get => _Target_letter; set => _Target_letter = value; }
        /// <summary>
        /// The source and target offsets are separate fields, so a partition may land at a
        /// different position on the target disk. Both are 64-bit.
        /// </summary>
        [DataMember(Name = "source_part_offset")]
        public long Source_part_offset { get => _Source_part_offset; set => _Source_part_offset = value; }
        [DataMember(Name = "target_part_offset")]
        public long Target_part_offset { get => _Target_part_offset; set => _Target_part_offset = value; }
        [DataMember(Name = "target_part_type")]
        public TargetPartType Target_part_type { get => _Target_part_type; set => _Target_part_type = value; }
    }
}
