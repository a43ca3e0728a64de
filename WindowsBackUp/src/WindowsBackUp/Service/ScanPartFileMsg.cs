/*
 * Reports the result of comparing file systems for one partition: the source and target file
 * system types, the target partition's ID, its total size in bytes and its drive letter. Every
 * property just stores what it is given. The two types are held separately, so a reader of the
 * message can see when they differ.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    //汇总文件系统比对的结果推送消息
    /// <summary>
    /// 汇总文件系统比对的结果推送消息
    /// </summary>
    public class ScanPartFileMsg
    {
        //源文件系统分区类型(NTFS或者exFAT)
        FileSystemType source_type;
        //目标分区文件系统类型(NTFS或者exFAT)
        FileSystemType target_type;
        //目标分区ID
        string partition_id;
        //目标分区总大小(以字节计算)
        double target_total_size;
        //分区盘符
        string Letter;
        public FileSystemType Source_type
        {
            get
            {
                return source_type;
            }

            set
            {
                source_type = value;
            }
        }

        public FileSystemType Target_type
        {
            get
            {
                return target_type;
            }

            set
            {
                target_type = value;
            }
        }

        public string Partition_id
        {
            get
            {
                return partition_id;
            }

            set
            {
                partition_id = value;
            }
        }

        /// <summary>
        /// The size is in bytes as a double, so 500 GiB arrives as 500 * 1073741824 =
        /// 536870912000.0.
        /// </summary>
        public double Target_total_size
        {
            get
            {
                return target_total_size;
            }

            set
            {
                target_total_size = value;
            }
        }

        /// <summary>
        /// The field is named Letter and the property letter, the reverse of the other members'
        /// casing; both refer to the same drive-letter string.
        /// </summary>
        public string letter
        {
            get
            {
                return Letter;
            }

            set
            {
                Letter = value;
            }
        }
    }
}
