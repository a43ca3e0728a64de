/*
 * Holds a request to convert a partition's file system: the target FileSystemType, a device id
 * string and a partition offset. The offset is a double, so whole byte offsets are exact only up
 * to 2^53.
 */
namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models.Enums;

    public class ConvertFileSystemMsg
    {
        private FileSystemType targetType;
        private string deviceId;
        private double partitionOffset;

        public FileSystemType Target_type
        {
            get => 
                this.targetType;
            set => 
                this.targetType = value;
        }

        public string device_id
        {
            get => 
                this.deviceId;
            set => 
                this.deviceId = value;
        }

        public double partition_offset
        {
            get => 
                this.partitionOffset;
            set => 
                this.partitionOffset = value;
        }
    }
}
