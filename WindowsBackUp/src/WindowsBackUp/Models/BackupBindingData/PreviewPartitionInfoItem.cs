/*
 * Describes one partition shown in a restore or backup preview. It holds the partition's id, drive
 * letter, offset, used, total and free sizes, name, Windows version, file system, partition type,
 * original partition type, boot type, BitLocker flag and whether it is selected. Only
 * IsSelectedChecked raises a change notification. Every other property is a plain field, so it
 * should be filled in before the item is shown, because later changes to those fields are not
 * pushed to the view.
 */
namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// 预览分区信息项模型类
    /// 用于在预览界面展示分区信息
    /// </summary>
    public class PreviewPartitionInfoItem : TS.MvvmLight.BindBase
    {
        /// <summary>
        /// 分区 ID
        /// </summary>
        private int _Part_ID;

        /// <summary>
        /// 驱动器号
        /// </summary>
        private string _Drive_letter;

        /// <summary>
        /// 分区偏移量
        /// </summary>
        private double _Part_offset;

        /// <summary>
        /// 已使用空间大小
        /// </summary>
        private double _Used_size;

        /// <summary>
        /// 分区大小
        /// </summary>
        private double _Part_size;

        /// <summary>
        /// 可用空间大小
        /// </summary>
        private double _Free_size;

        /// <summary>
        /// 分区名称
        /// </summary>
        private string _Part_name;

        /// <summary>
        /// Windows 版本
        /// </summary>
        private string _Windows_version;

        /// <summary>
        /// 文件系统类型
        /// </summary>
        private WindowsBackUp.Models.Enums.FileSystemType _Filesys_type;

        /// <summary>
        /// 分区类型
        /// </summary>
        private WindowsBackUp.Models.Enums.PartitionType _Partition_type;

        /// <summary>
        /// 原始分区类型
        /// </summary>
        private WindowsBackUp.Models.Enums.OriginPartitionType _Origin_partition_type;

        /// <summary>
        /// 启动类型
        /// </summary>
        private int _Boot_type;

        /// <summary>
        /// BitLocker 状态
        /// </summary>
        private bool _Bitlocker_status;

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isSelectedChecked = true;

        /// <summary>
        /// Strings start null, numbers start at zero, the bool fields other than the selection flag
        /// start false, and the enum fields start at their zero value.
        /// </summary>
        public PreviewPartitionInfoItem() { }

        /// <summary>
        /// 分区 ID
        /// </summary>
        public int Part_ID
        {
            get
            {
                return this._Part_ID;
            }
            set
            {
                this._Part_ID = value;
            }
        }

        /// <summary>
        /// 驱动器号
        /// </summary>
        public string Drive_letter
        {
            get
            {
                return this._Drive_letter;
            }
            // The drive letter is stored as given, without trimming or a format check. It may be
            // null or empty for a partition that has none.
            set
            {
                this._Drive_letter = value;
            }
        }

        /// <summary>
        /// 分区偏移量
        /// </summary>
        public double Part_offset
        {
            get
            {
                return this._Part_offset;
            }
            set
            {
                this._Part_offset = value;
            }
        }

        /// <summary>
        /// 已使用空间大小
        /// </summary>
        public double Used_size
        {
            get
            {
                return this._Used_size;
            }
            set
            {
                this._Used_size = value;
            }
        }

        /// <summary>
        /// 分区大小
        /// </summary>
        public double Part_size
        {
            get
            {
                return this._Part_size;
            }
            set
            {
                this._Part_size = value;
            }
        }

        /// <summary>
        /// 可用空间大小
        /// </summary>
        public double Free_size
        {
            get
            {
                return this._Free_size;
            }
            set
            {
                this._Free_size = value;
            }
        }

        /// <summary>
        /// 分区名称
        /// </summary>
        public string Part_name
        {
            get
            {
                return this._Part_name;
            }
            set
            {
                this._Part_name = value;
            }
        }

        /// <summary>
        /// Windows 版本
        /// </summary>
        public string Windows_version
        {
            get
            {
                return this._Windows_version;
            }
            set
            {
                this._Windows_version = value;
            }
        }

        /// <summary>
        /// 文件系统类型
        /// </summary>
        public WindowsBackUp.Models.Enums.FileSystemType Filesys_type
        {
            get
            {
                return this._Filesys_type;
            }
            set
            {
                this._Filesys_type = value;
            }
        }

        /// <summary>
        /// 分区类型
        /// </summary>
        public WindowsBackUp.Models.Enums.PartitionType Partition_type
        {
            get
            {
                return this._Partition_type;
            }
            set
            {
                this._Partition_type = value;
            }
        }

        /// <summary>
        /// 原始分区类型
        /// </summary>
        public WindowsBackUp.Models.Enums.OriginPartitionType Origin_partition_type
        {
            get
            {
                return this._Origin_partition_type;
            }
            set
            {
                this._Origin_partition_type = value;
            }
        }

        /// <summary>
        /// 启动类型
        /// </summary>
        public int Boot_type
        {
            get
            {
                return this._Boot_type;
            }
            // Boot_type is a raw int stored as given; this class defines no named values for it.
            set
            {
                this._Boot_type = value;
            }
        }

        /// <summary>
        /// BitLocker 状态
        /// </summary>
        public bool Bitlocker_status
        {
            get
            {
                return this._Bitlocker_status;
            }
            // The BitLocker flag is stored only as it was assigned; this class does not inspect
            // the partition.
            set
            {
                this._Bitlocker_status = value;
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelectedChecked
        {
            get
            {
                return _isSelectedChecked;
            }
            set
            {
                // The equality check means setting the same value again raises nothing, so a check
                // box that binds here is notified only on a real toggle.
                if (_isSelectedChecked != value)
                {
                    _isSelectedChecked = value;
                    RaisePropertyChanged("IsSelectedChecked");
                }
            }
        }
    }
}
