using WindowsBackUp.Models;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// A partition is identified by Disk_id plus Start_offset. Filesystem_type is a plain int here,
    /// not an enum.
    /// </summary>
    public class ChekcFileSystemMsg
    {
        /// <summary>
        /// 磁盘GUID - 那个分区的播报
        /// </summary>
        public string Disk_id { get; set; }

        /// <summary>
        /// 分区偏移量
        /// </summary>
        public ulong Start_offset { get; set; }

        /// <summary>
        /// 分区大小
        /// </summary>
        public ulong Part_size { get; set; }

        /// <summary>
        /// 文件系统类型
        /// </summary>
        public int Filesystem_type { get; set; }
    }
}
