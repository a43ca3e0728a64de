namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// Request to convert one partition to Target_type. The partition is picked by device_id and
    /// partition_offset, and neither has a useful default.
    /// </summary>
    public class ConvertFileSystemMsg
    {
        private FileSystemType type;
        private string deviceId;
        private double partitionOffset;
        public FileSystemType Target_type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        public string device_id
        {
            get
            {
                return this.deviceId;
            }
            set
            {
                this.deviceId = value;
            }
        }
        /// <summary>
        /// The offset is a double, not a long as in the other messages. Above 2^53 bytes it no
        /// longer holds every whole value exactly.
        /// </summary>
        public double partition_offset
        {
            get
            {
                return this.partitionOffset;
            }
            set
            {
                this.partitionOffset = value;
            }
        }
    }
}
