/*
 * Carries a DiskInfo and a list of volume id strings. Volume_id returns the stored list itself
 * rather than a copy, so every caller shares and can change it.
 */
namespace WindowsBackUp.Service
{
    using System.Collections.Generic;
    using WindowsBackUp.Models;

    public class CompressSizeMsg
    {
        private List<string> list;
        private DiskInfo disk_info;

        public List<string> Volume_id
        {
            get => 
                this.list;
            set => 
                this.list = value;
        }

        public DiskInfo Disk_info
        {
            get => 
                this.disk_info;
            set => 
                this.disk_info = value;
        }
    }
}
