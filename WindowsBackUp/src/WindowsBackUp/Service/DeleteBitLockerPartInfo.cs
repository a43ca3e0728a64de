namespace WindowsBackUp.Service
{
    /// <summary>
    /// 删除bitlocker分区
    /// </summary>
    public class DeleteBitLockerPartInfo
    {
        private string disk_id;
        private string volume_id;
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
        /// Both ids are null until assigned, so the request needs Disk_id and Volume_id filled in.
        /// </summary>
        public string Volume_id
        {
            get
            {
                return this.volume_id;
            }
            set
            {
                this.volume_id = value;
            }
        }
    }
}
