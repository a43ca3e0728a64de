namespace WindowsBackUp.Service
{
    /// <summary>
    /// 分配[disk]部分的数据块
    /// </summary>
    public class DataParseMsg
    {
        private string disk_id;
        private long start_offset;
        /// <summary>
        /// Length is a double while Start_offset is a long. A length beyond 2^53 bytes (about
        /// 9.0e15) loses exactness.
        /// </summary>
        private double length;
        private bool isPart;
        public string Disk_id
        {
            get
            {
                return this.disk_id;
            }
            set
            {
                this.disk_id = value;
            }
        }
        /// <summary>
        /// Start_offset stays 0 and is_part stays false when the sender never sets them.
        /// </summary>
        public long Start_offset
        {
            get
            {
                return this.start_offset;
            }
            set
            {
                this.start_offset = value;
            }
        }
        public double Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }
        public bool is_part
        {
            get
            {
                return this.isPart;
            }
            set
            {
                this.isPart = value;
            }
        }
    }
}
