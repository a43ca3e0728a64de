/*
 * Holds one disk volume as the backup service reports it, together with the state the selection
 * list shows for it. Properties tagged with DataMember carry the service's fields. Each enum sits
 * behind a plain int property that casts both ways. Properties tagged with IgnoreDataMember hold
 * the used size and the check, enable, existence, health and main-partition flags. The mount
 * point, the three sizes, the used size and these flags raise a change notice through the base
 * class's RaisePropertyChanged only when the new value differs, so bound views refresh only on
 * real changes. Copy builds a duplicate by assigning each member through its setter.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class Volume : SelectedBindBase
    {
        /// <summary>
        /// Leaves every member at its default: strings null, numbers zero, enums at their zero
        /// value and flags false. IsEnabled and IsMainPartition are the exceptions and start true
        /// through their field initializers.
        /// </summary>
        public Volume()
        { 
        
        }

        private string uuid;
        [DataMember(Name = "uuid")]
        public string Uuid { get { return uuid; } set { uuid = value; } }

        private string device_id;
        [DataMember(Name = "device_id")]
        public string Device_id { get { return device_id; } set { device_id = value; } }

        private bool is_used_disk_id;
        [DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id { get { return is_used_disk_id; } set { is_used_disk_id = value; } }

        private bool can_read;
        [DataMember(Name = "can_read")]
        public bool Can_read { get { return can_read; } set { can_read = value; } }

        /// <summary>
        /// Integer view of Filesystem_type. The getter casts the enum to int, and the setter casts
        /// back with no range check. Setting 3 stores (FileSystemType)3 even if no member has that
        /// value, and reading it gives 3 again. Filesystem_type itself has no DataMember, so only
        /// this int form is tagged.
        /// </summary>
        [DataMember(Name = "filesystem_type")]
        public int EnumSystemType
        {
            get { return (int)Filesystem_type; }
            set { this.Filesystem_type = (FileSystemType)value; }
        }
        private FileSystemType filesystem_type;
        public FileSystemType Filesystem_type
        {
            get { return filesystem_type; }
            set { filesystem_type = value; }
        }

        private string name;
        [DataMember(Name = "name")]
        public string Name { get { return name; } set { name = value; } }

        private int index;
        [DataMember(Name = "index")]
        public int Index { get { return index; } set { index = value; } }

        private UInt64 disk_offset;
        [DataMember(Name = "disk_offset")]
        public UInt64 Disk_offset { get { return disk_offset; } set { disk_offset = value; } }

        private string _mount_point;
        [DataMember(Name = "mount_point")]
        public string Mount_point
        {
            get { return _mount_point; }
            set
            {
                // The inequality test means assigning the same mount point twice raises no notice,
                // while a change from null to a value or back does raise one.
                if (_mount_point != value)
                {
                    _mount_point = value;
                    RaisePropertyChanged("Mount_point");
                }
            }
        }

        private UInt64 _total_size;
        [DataMember(Name = "total_size")]
        public UInt64 Total_size
        {
            get { return _total_size; }
            set
            {
                // Free_size is not checked against Total_size here, and nothing in this class
                // derives Used_size from the two sizes.
                if (_total_size != value)
                {
                    _total_size = value;
                    RaisePropertyChanged("Total_size");
                }
            }
        }

        private UInt64 _free_size;
        [DataMember(Name = "free_size")]
        public UInt64 Free_size
        {
            get { return _free_size; }
            set
            {
                if (_free_size != value)
                {
                    _free_size = value;
                    RaisePropertyChanged("Free_size");
                }
            }
        }

        private UInt64 _block_size;
        [DataMember(Name = "block_size")]
        public UInt64 Block_size
        {
            get { return _block_size; }
            set
            {
                if (_block_size != value)
                {
                    _block_size = value;
                    RaisePropertyChanged("Block_size");
                }
            }
        }

        /// <summary>
        /// Same two-way int cast as EnumSystemType, here feeding Bitlocker_status. Out-of-range
        /// integers are kept as they are.
        /// </summary>
        [DataMember(Name = "bitlocker_status")]
        public int EnumBitLockerStatus
        {
            get { return (int)Bitlocker_status; }
            set { this.Bitlocker_status = (BitLockerStatus)value; }
        }
        private BitLockerStatus bitlocker_status;
        public BitLockerStatus Bitlocker_status
        {
            get { return bitlocker_status; }
            set { bitlocker_status = value; }
        }

        private bool is_system_partition;
        [DataMember(Name = "is_system_partition")]
        public bool Is_system_partition { get { return is_system_partition; } set { is_system_partition = value; } }

        private bool is_lost_partition;
        [DataMember(Name = "is_lost_partition")]
        public bool Is_lost_partition { get { return is_lost_partition; } set { is_lost_partition = value; } }

        private bool is_set_vmemory;
        [DataMember(Name = "is_set_vmemory")]
        public bool Is_set_vmemory { get { return is_set_vmemory; } set { is_set_vmemory = value; } }

        private int disk_index;
        [DataMember(Name = "disk_index")]
        public int Disk_index { get { return disk_index; } set { disk_index = value; } }

        private bool is_external;
        [DataMember(Name = "is_external")]
        public bool Is_external { get { return is_external; } set { is_external = value; } }

        /// <summary>
        /// Same int-to-enum pattern, backing Disk_type.
        /// </summary>
        [DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            get { return (int)Disk_type; }
            set { this.Disk_type = (DiskMediaType)value; }
        }
        private DiskMediaType disk_type;
        public DiskMediaType Disk_type
        {
            get { return disk_type; }
            set { disk_type = value; }
        }

        /// <summary>
        /// Same int-to-enum pattern, backing Device_type.
        /// </summary>
        [DataMember(Name = "device_type")]
        public int EnumDiskDeviceType
        {
            get { return (int)Device_type; }
            set { this.Device_type = (DeviceType)value; }
        }
        private DeviceType device_type;
        public DeviceType Device_type
        {
            get { return device_type; }
            set { device_type = value; }
        }

        /// <summary>
        /// Same int-to-enum pattern, backing Partition_type.
        /// </summary>
        [DataMember(Name = "partition_type")]
        public int EnumVoumeType
        {
            get { return (int)Partition_type; }
            set { this.Partition_type = (PartitionType)value; }
        }
        private PartitionType partition_type;
        public PartitionType Partition_type
        {
            get { return partition_type; }
            set { partition_type = value; }
        }

        /// <summary>
        /// Kept out of the serialized data and never filled from the service fields in this class,
        /// so it stays 0 until someone assigns it. Being a double, it can hold fractional values,
        /// unlike the UInt64 sizes.
        /// </summary>
        [IgnoreDataMember]
        public double Used_size
        {
            get { return _used_size; }
            set
            {
                if (_used_size != value)
                {
                    _used_size = value;
                    RaisePropertyChanged("Used_size");
                }
            }
        }
        private double _used_size;

        /// <summary>
        /// 用于界面的CheckBox选中状态
        /// </summary>
        [IgnoreDataMember]
        public bool IsChecked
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
        private bool _isChecked;

        /// <summary>
        /// 用户界面的CheckBox是否可用
        /// </summary>
        [IgnoreDataMember]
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
        /// <summary>
        /// Starts true, so a new volume's checkbox is usable until something sets it false.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// 是否在系统能找到，气候使用判断盘符是不是丢失了
        /// </summary>
        [IgnoreDataMember]
        public bool IsExist
        {
            get { return _isExist; }
            set
            {
                if (_isExist != value)
                {
                    _isExist = value;
                    RaisePropertyChanged("IsExist");
                }
            }
        }
        /// <summary>
        /// Starts false, so a new volume counts as not found until it is set.
        /// </summary>
        private bool _isExist;

        /// <summary>
        /// 是否健康
        /// </summary>
        [IgnoreDataMember]
        public bool IsHealthy
        {
            get { return _isHealthy; }
            set
            {
                if (_isHealthy != value)
                {
                    _isHealthy = value;
                    RaisePropertyChanged("IsHealthy");
                }
            }
        }
        private bool _isHealthy;

        /// <summary>
        /// 系统盘判断
        /// </summary>
        [IgnoreDataMember]
        public bool IsMainPartition
        {
            get { return _isMainPartition; }
            set
            {
                if (_isMainPartition != value)
                {
                    _isMainPartition = value;
                    RaisePropertyChanged("IsMainPartition");
                }
            }
        }
        /// <summary>
        /// Starts true, so a fresh volume is treated as the main partition until it is set false.
        /// </summary>
        private bool _isMainPartition = true;

        /// <summary>
        /// Returns a new Volume whose members are assigned one by one from this one. Apart from
        /// IsSelected, which comes from the base class, every copied member is a string, number,
        /// bool or enum, so later changes to the copy do not reach the source. Because the setters
        /// run on the fresh object, each notifying member whose value differs from its default
        /// raises its change notice on the copy, not on the source.
        /// </summary>
        public Volume Copy()
        {
            var tempVolume = new Volume();

            tempVolume.Uuid = Uuid;
            // Enums are copied through their typed properties, so the int views on the copy return
            // the same integers as on the source.
            tempVolume.Bitlocker_status = Bitlocker_status;
            tempVolume.Block_size = Block_size;
            tempVolume.Mount_point = Mount_point;
            tempVolume.Can_read = Can_read;
            tempVolume.Device_id = Device_id;
            tempVolume.Device_type = Device_type;
            tempVolume.Disk_index = Disk_index;
            tempVolume.Disk_offset = Disk_offset;
            tempVolume.Disk_type = Disk_type;
            tempVolume.Filesystem_type = Filesystem_type;
            tempVolume.Free_size = Free_size;
            tempVolume.Index = Index;
            tempVolume.IsChecked = IsChecked;
            tempVolume.IsEnabled = IsEnabled;
            tempVolume.IsExist = IsExist;
            tempVolume.IsHealthy = IsHealthy;
            tempVolume.IsMainPartition = IsMainPartition;
            tempVolume.IsSelected = IsSelected;
            tempVolume.Is_external = Is_external;
            tempVolume.Is_lost_partition = Is_lost_partition;
            tempVolume.Is_set_vmemory = Is_set_vmemory;
            tempVolume.Is_system_partition = Is_system_partition;
            tempVolume.Is_used_disk_id = Is_used_disk_id;
            tempVolume.Name = Name;
            tempVolume.Partition_type = Partition_type;
            tempVolume.Total_size = Total_size;
            tempVolume.Used_size = Used_size;

            return tempVolume;
        }
    }
}
