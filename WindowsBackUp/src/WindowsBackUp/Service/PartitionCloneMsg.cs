namespace WindowsBackUp.Service
{
    /// <summary>
    /// One partition copy request. Source and target each carry a disk id, a partition id and a
    /// start offset, and all ids are null until set.
    /// </summary>
    public class PartitionCloneMsg
    {
        private string source_disk_id;
        private string source_partition_id;
        private long source_start_offset;
        private string target_disk_id;
        private string target_partition_id;
        private long target_start_offset;
        private double target_part_length;
        private bool is_exsiting;
        private bool is_mainpartition;
        public string Source_disk_id
        {
            get
            {
                return this.source_disk_id;
            }
            set
            {
                this.source_disk_id = value;
            }
        }
        public string Source_partition_id
        {
            get
            {
                return this.source_partition_id;
            }
            set
            {
                this.source_partition_id = value;
            }
        }
        public long Source_start_offset
        {
            get
            {
                return this.source_start_offset;
            }
            set
            {
                this.source_start_offset = value;
            }
        }
        public string Target_disk_id
        {
            get
            {
                return this.target_disk_id;
            }
            set
            {
                this.target_disk_id = value;
            }
        }
        public string Target_partition_id
        {
            get
            {
                return this.target_partition_id;
            }
            set
            {
                this.target_partition_id = value;
            }
        }
        public long Target_start_offset
        {
            get
            {
                return this.target_start_offset;
            }
            set
            {
                this.target_start_offset = value;
            }
        }
        /// <summary>
        /// Target_part_length is a double while both start offsets are longs. Lengths past 2^53
        /// bytes are not held exactly.
        /// </summary>
        public double Target_part_length
        {
            get
            {
                return this.target_part_length;
            }
            set
            {
                this.target_part_length = value;
            }
        }
        /// <summary>
        /// Is_exsiting and Is_mainpartition are false unless set, so a sender must set them
        /// explicitly to mean true.
        /// </summary>
        public bool Is_exsiting
        {
            get
            {
                return this.is_exsiting;
            }
            set
            {
                this.is_exsiting = value;
            }
        }
        public bool Is_mainpartition
        {
            get
            {
                return this.is_mainpartition;
            }
            set
            {
                this.is_mainpartition = value;
            }
        }
    }
}
