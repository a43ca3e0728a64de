/*
 * Puts the disk and partition descriptions from before a change next to the descriptions after it,
 * as old and new pairs in one message. All four properties pass straight through to their fields.
 * Nothing here checks that the old and new values describe related objects or that any of them is
 * set.
 */
namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models;

    public class CommonMsg
    {
        private DiskInfo disk_info_old;
        private PartitionInfo volume_info_old;
        private DiskInfo disk_info_new;
        private PartitionInfo volume_info_new;

        public DiskInfo Disk_info_old
        {
            get => 
                this.disk_info_old;
            set => 
                this.disk_info_old = value;
        }

        public PartitionInfo Volume_info_old
        {
            get => 
                this.volume_info_old;
            set => 
                this.volume_info_old = value;
        }

        public DiskInfo Disk_info_new
        {
            get => 
                this.disk_info_new;
            set => 
                this.disk_info_new = value;
        }

        public PartitionInfo Volume_info_new
        {
            get => 
                this.volume_info_new;
            set => 
                this.volume_info_new = value;
        }
    }
}
