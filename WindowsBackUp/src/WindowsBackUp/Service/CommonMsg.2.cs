using WindowsBackUp.Models;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// Pairs old and new disk and partition info. Each one stays null until set.
    /// </summary>
    public class CommonMsg
    {
        public DiskInfo Disk_info_old { get; set; }

        public PartitionInfo Volume_info_old { get; set; }

        public DiskInfo Disk_info_new { get; set; }

        public PartitionInfo Volume_info_new { get; set; }
    }
}
