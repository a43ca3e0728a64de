namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models;

    /// <summary>
    /// Target_disk_info is a full DiskInfo rather than an id. Both members are null until assigned.
    /// </summary>
    public class DiskCloneMsg
    {
        private string source_disk_id;
        private DiskInfo target_disk_info;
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
        public DiskInfo Target_disk_info
        {
            get
            {
                return this.target_disk_info;
            }
            set
            {
                this.target_disk_info = value;
            }
        }
    }
}
