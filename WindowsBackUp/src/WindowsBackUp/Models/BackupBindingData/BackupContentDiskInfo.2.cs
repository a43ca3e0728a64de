using Newtonsoft.Json;
using System.Collections.Generic;
using TS.MvvmLight;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// A disk read from JSON. The attribute names must match the incoming snake_case keys exactly.
    /// </summary>
    public class BackupContentDiskInfo : BindBase
    {
        [JsonProperty("device_id")]
        public string Device_ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("dpt_type")]
        public PartitionTableType Dpt_Type { get; set; }
        [JsonProperty("total_size")]
        public double Total_Size { get; set; }
        /// <summary>
        /// Starts as an empty list, so a disk whose JSON lacks "partition_info" can still be
        /// enumerated.
        /// </summary>
        [JsonProperty("partition_info")]
        public List<BackupContentPartitionInfo> Partition_Info { get; set; } = new List<BackupContentPartitionInfo>();
    }
}
