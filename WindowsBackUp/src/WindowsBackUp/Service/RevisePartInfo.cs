/*
 * Describes how one partition is to be resized or moved: its volume ID and file system, its source
 * and target start offsets and sizes in bytes, its letter and label after the change, and two
 * flags. ResizeMsg holds a list of these, one per partition. Offsets are long while sizes are
 * double, so the end of a range mixes the two types in double arithmetic.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    //描述调整磁盘分区大小的具体参数的结构体
    /// <summary>
    /// 描述调整磁盘分区大小的具体参数的类
    /// </summary>
    public class RevisePartInfo
    {
        //磁盘分区索引
        string volume_id;
        //磁盘分区文件系统类型
        FileSystemType filesys_type;
        //当前的分区起始扇区的的偏移量(单位：字节)
        long source_start_offset;
        //当前分区的大小(以字节为单位)
        double source_part_size;
        //调整后的分区起始扇区的的偏移量(以字节为单位)
        long target_start_offset;
        //调整后的分区大小(以字节为单位)
        double target_part_size;
        //调整后的盘符名
        string target_part_letter;
        //调整后的分区卷标
        string target_part_label;
        //NTFS磁盘是否分配显存
        bool is_set_vmemory;

        //是否当前进度
        bool isCurrProgress;


        public string Volume_id
        {
            get
            {
                return volume_id;
            }

            set
            {
                volume_id = value;
            }
        }

        public FileSystemType Filesys_type
        {
            get
            {
                return filesys_type;
            }

            set
            {
                filesys_type = value;
            }
        }

        /// <summary>
        /// This is a byte offset, not a sector number: a partition starting at sector 2048 with
        /// 512-byte sectors has an offset of 2048 * 512 = 1048576.
        /// </summary>
        public long Source_start_offset
        {
            get
            {
                return source_start_offset;
            }

            set
            {
                source_start_offset = value;
            }
        }

        /// <summary>
        /// Stored as a double although it counts bytes; a double holds whole numbers exactly up to
        /// 2^53, about 9 petabytes, but needs a cast when compared with the long offsets.
        /// </summary>
        public double Source_part_size
        {
            get
            {
                return source_part_size;
            }

            set
            {
                source_part_size = value;
            }
        }

        /// <summary>
        /// Together with Target_part_size this gives the new byte range; for example, offset
        /// 1048576 and size 1073741824 end at byte 1074790400.
        /// </summary>
        public long Target_start_offset
        {
            get
            {
                return target_start_offset;
            }

            set
            {
                target_start_offset = value;
            }
        }

        public double Target_part_size
        {
            get
            {
                return target_part_size;
            }

            set
            {
                target_part_size = value;
            }
        }

        public string Target_part_letter
        {
            get
            {
                return target_part_letter;
            }

            set
            {
                target_part_letter = value;
            }
        }

        public string Target_part_label
        {
            get
            {
                return target_part_label;
            }

            set
            {
                target_part_label = value;
            }
        }

        /// <summary>
        /// Defaults to false. The field comment limits it to NTFS, but nothing here checks
        /// Filesys_type, so it can be set for any file system.
        /// </summary>
        public bool Is_Set_Vmemory
        {
            get
            {
                return is_set_vmemory;
            }

            set
            {
                is_set_vmemory = value;
            }
        }

        /// <summary>
        /// A plain flag that defaults to false; this class never sets it itself, so whichever code
        /// tracks progress must set and clear it.
        /// </summary>
        public bool IsCurrProgress
        {
            get
            {
                return isCurrProgress;
            }

            set
            {
                isCurrProgress = value;
            }
        }
    }
}
