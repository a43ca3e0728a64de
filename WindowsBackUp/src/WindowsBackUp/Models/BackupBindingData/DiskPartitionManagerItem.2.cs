using System.Collections.ObjectModel;
using TS.MvvmLight;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// Each setter compares before assigning, so RaisePropertyChanged fires only on a real change,
    /// and bound views are not refreshed when the same value is written again.
    /// </summary>
    public class DiskPartitionManagerItem : BindBase
    {
        #region 自定义

        /// <summary>
        /// Nullable, so a tri-state check box can hold a third state (null) besides checked and
        /// unchecked. It starts unchecked.
        /// </summary>
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Starts enabled. This and IsExpanded both default to true until a caller changes them.
        /// </summary>
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        private bool _isExpanded = true;

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }

            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        #endregion 自定义

        #region 其他

        private int _diskIndex;

        /// <summary>
        ///磁盘索引
        /// </summary>
        public int DiskIndex
        {
            get
            {
                return _diskIndex;
            }
            set
            {
                if (_diskIndex != value)
                {
                    _diskIndex = value;
                    RaisePropertyChanged(nameof(DiskIndex));
                }
            }
        }

        /// <summary>
        /// Defaults to GPT, so a disk whose table type is never assigned reads as GPT.
        /// </summary>
        private PartitionTableType _dptType = PartitionTableType.GPT;

        /// <summary>
        /// 分区表类型
        /// </summary>
        public PartitionTableType DptType
        {
            get
            {
                return _dptType;
            }

            set
            {
                if (_dptType != value)
                {
                    _dptType = value;
                    RaisePropertyChanged(nameof(DptType));
                }
            }
        }

        private long _diskSize;

        /// <summary>
        /// 磁盘大小
        /// </summary>
        public long DiskSize
        {
            get
            {
                return _diskSize;
            }

            set
            {
                if (_diskSize != value)
                {
                    _diskSize = value;
                    RaisePropertyChanged(nameof(DiskSize));
                }
            }
        }

        private string _diskName;

        /// <summary>
        /// 磁盘名称
        /// </summary>
        public string DiskName
        {
            get
            {
                return _diskName;
            }

            set
            {
                if (_diskName != value)
                {
                    _diskName = value;
                    RaisePropertyChanged(nameof(DiskName));
                }
            }
        }

        private string _diskMD5;

        /// <summary>
        /// 磁盘MD5编码
        /// </summary>
        public string DiskMD5
        {
            get
            {
                return _diskMD5;
            }

            set
            {
                if (_diskMD5 != value)
                {
                    _diskMD5 = value;
                    RaisePropertyChanged(nameof(DiskMD5));
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection and is never null unless a caller assigns null. The setter
        /// compares references. Adding or removing partitions in place raises only the collection's
        /// own change events. Assigning a different collection raises PropertyChanged for the whole
        /// property.
        /// </summary>
        ObservableCollection<PartitionItem> partitionManagerItems = new ObservableCollection<PartitionItem>();

        /// <summary>
        /// 分区管理项
        /// </summary>
        public ObservableCollection<PartitionItem> PartitionManagerItems
        {
            get
            {
                return partitionManagerItems;
            }

            set
            {
                if (partitionManagerItems != value)
                {
                    partitionManagerItems = value;
                    RaisePropertyChanged(nameof(PartitionManagerItems));
                }
            }
        }

        #endregion 其他
    }
}
