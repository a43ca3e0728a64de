/*
 * Holds the data for restoring a system disk in place: the disk's id, its sector size, and the
 * PartitionInfo entries to restore. The list starts empty, so entries can be added at once.
 */
using System.Collections.Generic;

namespace WindowsBackUp.Models
{
    public class SystemDiskRestoreToSituData
    {
        private string _diskid;
        private long _sector_size;
        private List<PartitionInfo> _restore_partition_data = new List<PartitionInfo>();

        public string Disk_Id { get => _diskid; set => _diskid = value; }
        public long Sector_Size { get => _sector_size; set => _sector_size = value; }
        /// <summary>
        /// The getter returns the live list, and the setter can replace it, including with null.
        /// </summary>
        public List<PartitionInfo> Restore_Partition_Data { get => _restore_partition_data; set => _restore_partition_data = value; }
    }
}
