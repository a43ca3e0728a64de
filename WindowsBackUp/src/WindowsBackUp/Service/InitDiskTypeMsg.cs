namespace WindowsBackUp.Service
{
    /// <summary>
    /// 初始化磁盘类型消息
    /// </summary>
    public class InitDiskTypeMsg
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
        /// Same shape as DiskCleanMsg: a disk id plus an Is_mbr flag that defaults to false.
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
