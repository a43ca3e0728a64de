using TS.MvvmLight;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// 备份待预览的分区信息项
    /// </summary>
    public class PreviewPartitionInfoItem : BindBase
    {
        #region 自定义

        /// <summary>
        /// Starts selected. Only this property raises change notification. The partition fields
        /// below are plain and do not refresh a bound view when reassigned.
        /// </summary>
        private bool _isSelectedChecked = true;
        
        /// <summary>
        /// 是否已选择项
        /// </summary>
        public bool IsSelectedChecked
        {
            get
            {
                return _isSelectedChecked;
            }

            set
            {
                if (_isSelectedChecked != value)
                {
                    _isSelectedChecked = value;
                    RaisePropertyChanged(nameof(IsSelectedChecked));
                }
            }
        }

        #endregion 自定义

        #region 标准部分
        
        private int part_ID;

        /// <summary>
        /// 分区ID
        /// </summary>
        public int Part_ID
        {
            get
            {
                return part_ID;
            }

            set
            {
                part_ID = value;
            }
        }

        /// <summary>
        /// Null until assigned, and its format is not checked.
        /// </summary>
        private string drive_letter;

        /// <summary>
        /// 盘符号
        /// </summary>
        public string Drive_letter
        {
            get
            {
                return drive_letter;
            }

            set
            {
                drive_letter = value;
            }
        }

        /// <summary>
        /// Held as a double, which is exact for whole numbers only up to 2^53 (about 9 PB). Offsets
        /// and sizes beyond that are rounded.
        /// </summary>
        private double part_offset;

        /// <summary>
        /// 分区或分卷偏移量 单位B
        /// </summary>
        public double Part_offset
        {
            get
            {
                return part_offset;
            }

            set
            {
                part_offset = value;
            }
        }

        /// <summary>
        /// Nothing here keeps Used_size plus Free_size equal to Part_size. Each of the three is set
        /// on its own.
        /// </summary>
        private double used_size;

        /// <summary>
        /// 分区或分卷已使用容量
        /// </summary>
        public double Used_size
        {
            get
            {
                return used_size;
            }

            set
            {
                used_size = value;
            }
        }

        private double part_size;

        /// <summary>
        /// 分区或分卷总大小
        /// </summary>
        public double Part_size
        {
            get
            {
                return part_size;
            }

            set
            {
                part_size = value;
            }
        }

        private double free_size;

        /// <summary>
        /// 分区或分卷剩余可用空间
        /// </summary>
        public double Free_size
        {
            get
            {
                return free_size;
            }

            set
            {
                free_size = value;
            }
        }

        private string part_name;

        /// <summary>
        /// 分区或分卷名称
        /// </summary>
        public string Part_name
        {
            get
            {
                return part_name;
            }

            set
            {
                part_name = value;
            }
        }

        /// <summary>
        /// Stored per partition item as free text.
        /// </summary>
        private string windows_version;

        /// <summary>
        /// 计算机Windows版本
        /// </summary>
        public string Windows_version
        {
            get
            {
                return windows_version;
            }

            set
            {
                windows_version = value;
            }
        }

        private FileSystemType filesys_type;

        /// <summary>
        /// 分区或分卷文件系统类型
        /// </summary>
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

        private PartitionType partition_type;

        /// <summary>
        /// 分区类型
        /// </summary>
        public PartitionType Partition_type
        {
            get
            {
                return partition_type;
            }

            set
            {
                partition_type = value;
            }
        }

        /// <summary>
        /// This is a separate field from Partition_type, and nothing here keeps the two in step.
        /// </summary>
        private OriginPartitionType origin_partition_type;

        /// <summary>
        /// 原始分区类型
        /// </summary>
        public OriginPartitionType Origin_partition_type
        {
            get
            {
                return origin_partition_type;
            }

            set
            {
                origin_partition_type = value;
            }
        }

        /// <summary>
        /// A plain int, so values other than 0, 1 and 2 are accepted without any check.
        /// </summary>
        private int boot_type;

        /// <summary>
        /// 引导类型 0：普通引导 1：主引导  2：辅助引导
        /// </summary>
        public int Boot_type
        {
            get
            {
                return boot_type;
            }

            set
            {
                boot_type = value;
            }
        }

        private bool bitlocker_status;

        /// <summary>
        /// 分区或分卷加密状态  true：加密  false：未加密
        /// </summary>
        public bool Bitlocker_status
        {
            get
            {
                return bitlocker_status;
            }

            set
            {
                bitlocker_status = value;
            }
        }

        #endregion 标准部分
    }
}
