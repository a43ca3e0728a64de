/*
 * Gathers what setting up a boot disk needs: the target disk index, the letters of the operated
 * partition and the boot partition, the boot partition and EFI partition IDs, the source system
 * drive letter, and flags for a Windows 7 source and an MBR disk. Callers set every value. Only
 * the two flags have explicit defaults, both false.
 */
namespace WindowsBackUp.Service
{
    //设置启动盘所需参数
    /// <summary>
    /// 设置启动盘所需参数
    /// </summary>
    public class SetStartDiskMsg
    {
        //硬盘操作分区
        string target_part_letter;
        //引导分区盘符
        string target_bootpart_letter;
        //引导分区id（GPT用bootmgr，MBR用ntldr）
        string target_bootpart_id;
        //EFI分区
        string target_esp_id;
        //硬盘位置索引
        int target_disk_index;
        //系统盘符
        string source_part_letter;
        //源系统是否为win7
        bool is_win7 = false;
        //操作盘的类型是否为MBR
        bool is_mbr = false;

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

        public string Target_bootpart_letter
        {
            get
            {
                return target_bootpart_letter;
            }

            set
            {
                target_bootpart_letter = value;
            }
        }

        public string Target_bootpart_id
        {
            get
            {
                return target_bootpart_id;
            }

            set
            {
                target_bootpart_id = value;
            }
        }

        /// <summary>
        /// Stored apart from Is_mbr, and setting one never changes the other.
        /// </summary>
        public string Target_esp_id
        {
            get
            {
                return target_esp_id;
            }

            set
            {
                target_esp_id = value;
            }
        }

        /// <summary>
        /// An int position index, unlike the string disk IDs in the other messages. It defaults to
        /// 0, so an unset value looks the same as index 0.
        /// </summary>
        public int Target_disk_index
        {
            get
            {
                return target_disk_index;
            }

            set
            {
                target_disk_index = value;
            }
        }

        public string Source_part_letter
        {
            get
            {
                return source_part_letter;
            }

            set
            {
                source_part_letter = value;
            }
        }

        /// <summary>
        /// Starts false like Is_mbr, so a message built without setting them describes a source
        /// that is not Windows 7 on a disk not marked MBR.
        /// </summary>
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

        public bool Is_mbr
        {
            get
            {
                return is_mbr;
            }

            set
            {
                is_mbr = value;
            }
        }
    }
}
