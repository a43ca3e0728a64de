/*
 * One entry of a disk's partition_info array, mapped from snake_case JSON keys. It holds the
 * partition's position, mount point, name, sizes and offset, all stored exactly as read.
 */
using Newtonsoft.Json;
using TS.MvvmLight;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class BackupContentPartitionInfo : BindBase
    {
        /// <summary>
        /// Taken directly from JSON. Nothing here checks that it is unique or ordered among the
        /// other partitions of the same disk.
        /// </summary>
        private int index;
        [JsonProperty("index")]
        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }
        private string mount_Point;
        [JsonProperty("mount_point")]
        public string Mount_Point
        {
            get { return this.mount_Point; }
            set { this.mount_Point = value; }
        }
        private string name;
        [JsonProperty("name")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private double total_Size;
        [JsonProperty("total_size")]
        public double Total_Size
        {
            get { return this.total_Size; }
            set { this.total_Size = value; }
        }
        /// <summary>
        /// Held as a whole number (long), while the sizes are doubles.
        /// </summary>
        private long part_Offset;
        [JsonProperty("part_offset")]
        public long Part_Offset
        {
            get { return this.part_Offset; }
            set { this.part_Offset = value; }
        }
        /// <summary>
        /// Nothing checks that Used_Size stays at or below Total_Size; both values are kept as
        /// read.
        /// </summary>
        private double used_Size;
        [JsonProperty("used_size")]
        public double Used_Size
        {
            get { return this.used_Size; }
            set { this.used_Size = value; }
        }
    }
}
