namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models;

    /// <summary>
    /// 磁盘分区信息
    /// </summary>
    public class PartitionInfoMethod
    {
        /// <summary>
        /// Cmd defaults to 0 and Volume_info to null until the caller fills them.
        /// </summary>
        private sbyte cmd;
        private PartitionInfo volume_info;
        public sbyte Cmd
        {
            get
            {
                return this.cmd;
            }
            set
            {
                this.cmd = value;
            }
        }
        public PartitionInfo Volume_info
        {
            get
            {
                return this.volume_info;
            }
            set
            {
                this.volume_info = value;
            }
        }
    }
}
