/*
 * Reports resize results per partition as a list of RevisePartInfo, together with the old and new
 * disk layouts. Fields start null. Nothing ties the list to the two DiskInfo values, so whoever
 * fills the message keeps them consistent.
 */
using System.Collections.Generic;
using WindowsBackUp.Models;

namespace WindowsBackUp.Service
{
    //汇总调整磁盘各个分区大小的操作结果推送消息
    /// <summary>
    /// 汇总调整磁盘各个分区大小的操作结果推送消息
    /// </summary>
    public class ResizeMsg
    {
        //调整目标磁盘的所有分区信息
        List<RevisePartInfo> Resize_parts;
        //原磁盘分区所有信息
        DiskInfo disk_info_old;
        //调整后生成的磁盘分区结构体
        DiskInfo disk_info_new;

        /// <summary>
        /// The public name is lower case while the private field is capitalized; both name the same
        /// List object, so edits to the returned list show up in the message.
        /// </summary>
        public List<RevisePartInfo> resize_parts
        {
            get
            {
                return Resize_parts;
            }

            set
            {
                Resize_parts = value;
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
