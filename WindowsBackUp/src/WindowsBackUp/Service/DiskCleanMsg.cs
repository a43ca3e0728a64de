namespace WindowsBackUp.Service
{
    public class DiskCleanMsg
    {
        private string disk_id;
        private bool is_mbr;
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
        /// Is_mbr defaults to false, so a caller wanting MBR must set it.
        /// </summary>
        public bool Is_mbr
        {
            get
            {
                return this.is_mbr;
            }
            set
            {
                this.is_mbr = value;
            }
        }
    }
}
