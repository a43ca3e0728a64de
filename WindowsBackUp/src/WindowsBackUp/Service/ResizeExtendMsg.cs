/*
 * Collects the inputs of a partition-resize run: the IDs of partitions to revise after
 * defragmentation, and the disk layout before and after. Properties are bare field accessors with
 * no defaults, so Revise_part_ids stays null until a list is assigned.
 */
using System.Collections.Generic;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    //汇总调整磁盘分区大小进度推送消息
    /// <summary>
    /// 汇总调整磁盘分区大小进度推送消息
    /// </summary>
    public class ResizeExtendMsg
    {
        //碎片整理后待调整的磁盘分区ID列表
        List<string> revise_part_ids;
        //原磁盘分区信息结构体
        DiskInfo disk_info_old;
        //调整后生成的磁盘分区结构体
        DiskInfo disk_info_new;

        /// <summary>
        /// The list is handed out as it is, so adding to or clearing the returned list changes the
        /// message itself.
        /// </summary>
        public List<string> Revise_part_ids
        {
            get
            {
                return revise_part_ids;
            }

            set
            {
                revise_part_ids = value;
            }
        }

        public DiskInfo Disk_info_old
        {
            get
            {
                return disk_info_old;
            }

            set
            {
                disk_info_old = value;
            }
        }

        public DiskInfo Disk_info_new
        {
            get
            {
                return disk_info_new;
            }

            set
            {
                disk_info_new = value;
            }
        }
    }
}
