namespace WindowsBackUp.Service
{
    using System.Collections.Generic;
    using WindowsBackUp.Models;

    public class CompressSizeMsg
    {
        /// <summary>
        /// The volume id list is null, not empty, until assigned, so readers must check before
        /// iterating.
        /// </summary>
        private List<string> volume_id;
        private DiskInfo disk_info;
        public List<string> Volume_id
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
        public DiskInfo Disk_info
        {
            get
            {
                return this.disk_info;
            }
            set
            {
                this.disk_info = value;
            }
        }
    }
}
