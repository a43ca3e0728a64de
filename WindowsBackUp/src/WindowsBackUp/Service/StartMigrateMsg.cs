/*
 * Holds the entry parameters for starting a system migration: source and target disk IDs, the
 * compressed size of the system partition, Windows 7 and 64-bit flags, and the source disk's
 * partition table type. Values are stored as given. The disk IDs start null, the size at 0 and
 * both flags at false.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    //启动迁移数入口参数
    public class StartMigrateMsg
    {
        //源磁盘ID
        string source_disk_id;
        //目标磁盘ID
        string target_disk_id;
        //系统盘压缩后的尺寸
        double source_compress_size;
        //源系统是否为win7
        bool is_win7 = false;
        //源系统是否为64位
        bool is_os64 = false;
        //源磁盘MBR类型
        PartitionTableType source_disk_type;

        public string Source_disk_id
        {
            get
            {
                return source_disk_id;
            }

            set
            {
                source_disk_id = value;
            }
        }

        /// <summary>
        /// Stored independently of Source_disk_id; nothing here prevents the two IDs from being
        /// equal.
        /// </summary>
        public string Target_disk_id
        {
            get
            {
                return target_disk_id;
            }

            set
            {
                target_disk_id = value;
            }
        }

        /// <summary>
        /// This class fixes no unit, while the other sizes in these messages are bytes; nothing
        /// here compares it with the target disk's capacity.
        /// </summary>
        public double Source_compress_size
        {
            get
            {
                return source_compress_size;
            }

            set
            {
                source_compress_size = value;
            }
        }

        public bool Is_win7
        {
            get
            {
                return is_win7;
            }

            set
            {
                is_win7 = value;
            }
        }

        public bool Is_os64
        {
            get
            {
                return is_os64;
            }

            set
            {
                is_os64 = value;
            }
        }

        /// <summary>
        /// If it is never set, it holds default(PartitionTableType), the enum's zero value, so
        /// callers should set it explicitly.
        /// </summary>
        public PartitionTableType Source_disk_type
        {
            get
            {
                return source_disk_type;
            }

            set
            {
                source_disk_type = value;
            }
        }
    }
}
