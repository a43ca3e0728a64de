using Newtonsoft.Json;
using System;
using TS.MvvmLight;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// One partition of a disk read from JSON. The offset is a long while the sizes are doubles, so
    /// the offset keeps exact integer values.
    /// </summary>
    public class BackupContentPartitionInfo : BindBase
    {
        [JsonProperty("index")]
        public int Index { get; set; }
        [JsonProperty("mount_point")]
        public string Mount_Point { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("total_size")]
        public double Total_Size { get; set; }
        [JsonProperty("part_offset")]
        public long Part_Offset { get; set; }

        [JsonProperty("used_size")]
        public double Used_Size { get; set; }
    }
}
