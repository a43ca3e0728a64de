using System.Collections.Generic;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// 系统盘还原至目标盘的用于计算数据
    /// </summary>
    public class SystemDiskRestoreToSituData
    {
        public string Disk_Id { get; set; }

        public long Sector_Size { get; set; }

        /// <summary>
        /// Starts as an empty list, so partitions can be added without a null check.
        /// </summary>
        public List<PartitionInfo> Restore_Partition_Data { get; set; } = new List<PartitionInfo>();
    }
}
