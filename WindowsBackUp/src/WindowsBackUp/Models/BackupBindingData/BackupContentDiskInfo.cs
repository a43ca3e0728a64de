/*
 * Describes one disk read from JSON: its identifier, name, partition table type, total size and
 * the partitions on it. The JsonProperty attributes map each property to a snake_case key, and
 * Newtonsoft.Json fills the setters during deserialisation.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TS.MvvmLight;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class BackupContentDiskInfo : BindBase
    {
        private string device_ID;
        [JsonProperty("device_id")]
        public string Device_ID
        {
            get { return this.device_ID; }
            set { this.device_ID = value; }
        }
        private string name;
        [JsonProperty("name")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Read from the dpt_type value into the PartitionTableType enum. By default
        /// Newtonsoft.Json accepts either the enum member name or its numeric value.
        /// </summary>
        private PartitionTableType dpt_Type;
        [JsonProperty("dpt_type")]
        public PartitionTableType Dpt_Type
        {
            get { return this.dpt_Type; }
            set { this.dpt_Type = value; }
        }
        private double total_Size;
        [JsonProperty("total_size")]
        public double Total_Size
        {
            get { return this.total_Size; }
            set { this.total_Size = value; }
        }
        /// <summary>
        /// Starts as an empty list, so a disk whose JSON lacks partition_info yields zero
        /// partitions rather than null. Under default settings Newtonsoft.Json adds items to this
        /// existing list.
        /// </summary>
        private List<BackupContentPartitionInfo> partition_Info = new List<BackupContentPartitionInfo>();
        [JsonProperty("partition_info")]
        public List<BackupContentPartitionInfo> Partition_Info
        {
            get { return this.partition_Info; }
            set { this.partition_Info = value; }
        }
    }
}
