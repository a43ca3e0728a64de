namespace WindowsBackUp.Service
{
    using System.Collections.ObjectModel;
    using WindowsBackUp.Models;

    /// <summary>
    /// Reply with disks and volumes. Either collection may be null if never assigned, so check
    /// before enumerating.
    /// </summary>
    public class DiskInfoCollection
    {
        private ObservableCollection<DiskInfo> disks;

        /// <summary>
        /// 磁盘
        /// </summary>
        public ObservableCollection<DiskInfo> Disks
        {
            get
            {
                return this.disks;
            }
            set
            {
                this.disks = value;
            }
        }
        private ObservableCollection<Volume> volume;

        /// <summary>
        /// ObservableCollection raises change events, so bound views follow added or removed items.
        /// </summary>
        public ObservableCollection<Volume> Volumes
        {
            get
            {
                return this.volume;
            }
            set
            {
                this.volume = value;
            }
        }
    }
}
