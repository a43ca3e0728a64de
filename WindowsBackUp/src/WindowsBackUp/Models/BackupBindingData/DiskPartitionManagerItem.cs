/*
 * Holds one selectable disk for a bindable list or tree. It carries the disk's index, size, name,
 * a string named DiskMD5, its partition table type, and a collection of PartitionItem entries for
 * the disk's partitions. Each setter raises a change notification only when the value actually
 * differs, so assigning the same value again is silent. A new item starts unchecked, enabled,
 * expanded and set to GPT, with an empty partition collection that is never null.
 */
using System.Collections.ObjectModel;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class DiskPartitionManagerItem : TS.MvvmLight.BindBase
    {
        private int _diskIndex;
        private long _diskSize;
        private string _diskName;
        private string _diskMD5;
        /// <summary>
        /// IsChecked is a nullable bool, so it can hold a third, indeterminate state besides true
        /// and false. This is the form a WPF three-state CheckBox binds to.
        /// </summary>
        private bool? _isChecked = false;
        private bool _isEnabled = true;
        /// <summary>
        /// Items start expanded, so their partition entries are visible at once unless a caller
        /// collapses them.
        /// </summary>
        private bool _isExpanded = true;
        /// <summary>
        /// Every disk is GPT until a caller sets DptType, so callers that read the real table type
        /// must assign it explicitly.
        /// </summary>
        private Models.Enums.PartitionTableType _dptType = Models.Enums.PartitionTableType.GPT;
        private ObservableCollection<PartitionItem> partitionManagerItems = new ObservableCollection<PartitionItem>();

        public DiskPartitionManagerItem()
        {

        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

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
                    RaisePropertyChanged("DiskIndex");
                }
            }
        }

        public Models.Enums.PartitionTableType DptType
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
                    RaisePropertyChanged("DptType");
                }
            }
        }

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
                    RaisePropertyChanged("DiskSize");
                }
            }
        }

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
                    RaisePropertyChanged("DiskName");
                }
            }
        }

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
                    RaisePropertyChanged("DiskMD5");
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises PartitionManagerItems. Adding to or removing from
        /// the current collection is reported by ObservableCollection itself. A collection replaced
        /// while a view is still attached to the old one leaves that view showing the old one until
        /// the notification is handled.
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
                    // The setter accepts null, so code that iterates this property after an
                    // assignment cannot rely on the empty collection created at construction.
                    partitionManagerItems = value;
                    RaisePropertyChanged("PartitionManagerItems");
                }
            }
        }
    }
}
