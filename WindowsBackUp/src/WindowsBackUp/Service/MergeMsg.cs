namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models;

    /// <summary>
    /// Adds two partition descriptions to CommonMsg. Both are null until assigned.
    /// </summary>
    public class MergeMsg : CommonMsg
    {
        private PartitionInfo merget_volume_info_old;
        private PartitionInfo lastPartInfo;
        public PartitionInfo Merget_volume_info_old
        {
            get
            {
                return this.merget_volume_info_old;
            }
            set
            {
                this.merget_volume_info_old = value;
            }
        }
        public PartitionInfo last_part_info
        {
            get
            {
                return this.lastPartInfo;
            }
            set
            {
                this.lastPartInfo = value;
            }
        }
    }
}
