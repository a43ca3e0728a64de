using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Each entry maps one source partition, by offset and letter, onto a target offset and letter.
    /// </summary>
    public class RestorePartitionInfo
    {
        [DataMember(Name = "source_volume_name")]
        public string Source_volume_name { get; set; }

        [DataMember(Name = "source_letter")]
        public string Source_letter { get; set; }

        [DataMember(Name = "target_letter")]
        public string Target_letter { get; set; }

        [DataMember(Name = "source_part_offset")]
        public long Source_part_offset { get; set; }

        [DataMember(Name = "target_part_offset")]
        public long Target_part_offset { get; set; }

        [DataMember(Name = "target_part_type")]
        public TargetPartType Target_part_type { get; set; }
    }
}
