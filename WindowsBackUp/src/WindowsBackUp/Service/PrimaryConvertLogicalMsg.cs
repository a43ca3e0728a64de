/*
 * Holds the parameters of one primary-to-logical partition conversion: a disk ID string and three
 * PartitionInfo values, one for the disk's last partition and two for the target partition. Each
 * property only stores and returns the value it is given. None of them is checked, so callers must
 * fill all four before the message is used.
 */
using WindowsBackUp.Models;

namespace WindowsBackUp.Service
{
    //汇总主分区转逻辑分区进度推送消息
    public class PrimaryConvertLogicalMsg
    {
        //操作磁盘索引
        string disk_id;
        //磁盘最后一个分区
        PartitionInfo last_part_info;
        //目标分区
        PartitionInfo target_part_info;
        //目标分区
        PartitionInfo target_part_info_new;

        public string Disk_id
        {
            get
            {
                return disk_id;
            }

            set
            {
                disk_id = value;
            }
        }

        public PartitionInfo Last_part_info
        {
            get
            {
                return last_part_info;
            }

            set
            {
                last_part_info = value;
            }
        }

        public PartitionInfo Target_part_info
        {
            get
            {
                return target_part_info;
            }

            set
            {
                target_part_info = value;
            }
        }

        /// <summary>
        /// A second target-partition slot kept apart from Target_part_info; both are read and
        /// written independently, so setting one never changes the other.
        /// </summary>
        public PartitionInfo Target_part_info_new
        {
            get
            {
                return target_part_info_new;
            }

            set
            {
                target_part_info_new = value;
            }
        }
    }
}
