using System;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.MVVMLight;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// Keys in DataMember are snake_case names that stay fixed when a property is renamed.
    /// IgnoreDataMember members carry view state only.
    /// </summary>
    public class Volume : SelectedBindBase
    {
        /// <summary>
        /// UUID标识。（唯一约束）
        /// </summary>
        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// 设备号，用于镜像操作对单个磁盘的标识
        /// </summary>
        [DataMember(Name = "device_id")]
        public string Device_id { get; set; }

        /// <summary>
        /// 是否为当前磁盘最后一个Volume
        /// </summary>
        [DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id { get; set; }

        /// <summary>
        /// 是否可读
        /// </summary>
        [DataMember(Name = "can_read")]
        public bool Can_read { get; set; }

        /// <summary>
        /// 文件系统类型。
        /// </summary>
        [DataMember(Name = "filesystem_type")]
        public int EnumSystemType
        {
            // The int form and Filesystem_type share one backing value. An int-to-enum cast never
            // validates, so an out-of-range number is kept as an undefined FileSystemType.
            get { return (int)Filesystem_type; }
            set { Filesystem_type = (Enums.FileSystemType)value; }
        }

        /// <summary>
        /// Code should read and write this enum. EnumSystemType exists only to expose it as an int
        /// under "filesystem_type".
        /// </summary>
        public Enums.FileSystemType Filesystem_type { get; set; }

        /// <summary>
        /// 磁盘卷名
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Diskpart Volume Index索引号
        /// </summary>
        [DataMember(Name = "index")]
        public int Index { get; set; }


        /// <summary>
        /// 磁盘偏移量 - 由于需要还原至目标磁盘。
        /// </summary>
        [DataMember(Name = "disk_offset")]
        public ulong Disk_offset { get; set; }

        /// <summary>
        /// 磁盘盘符
        /// </summary>
        private string _mount_point;
        /// <summary>
        /// The backing field sits above the DataMember attribute, so the attribute applies to the
        /// Mount_point property, not to the field.
        /// </summary>
        [DataMember(Name = "mount_point")]
        public string Mount_point
        {
            get { return _mount_point; }
            set
            {
                // Raising only on a real change keeps bindings from refreshing, or looping back,
                // when the same value is set again.
                if (_mount_point != value)
                {
                    _mount_point = value;
                    RaisePropertyChanged("Mount_point");
                }
            }
        }

        /// <summary>
        /// 磁盘总大小
        /// </summary>
        private ulong _total_size;
        [DataMember(Name = "total_size")]
        public ulong Total_size
        {
            get { return _total_size; }
            set
            {
                if (_total_size != value)
                {
                    _total_size = value;
                    RaisePropertyChanged("Total_size");
                }
            }
        }

        /// <summary>
        /// 磁盘空余大小
        /// </summary>
        private ulong _free_size;
        [DataMember(Name = "free_size")]
        public ulong Free_size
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

        /// <summary>
        /// 磁盘使用大小
        /// </summary>
        private double _used_size;
        /// <summary>
        /// Used_size is a double and is not serialized. Nothing here derives it from Total_size and
        /// Free_size, so whoever fills the volume must set it.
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

        /// <summary>
        /// 磁盘卷扇区大小
        /// </summary>
        private ulong _block_size;
        [DataMember(Name = "block_size")]
        public ulong Block_size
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
        /// Bitlocker状态
        /// </summary>
        [DataMember(Name = "bitlocker_status")]
        public int EnumBitLockerStatus
        {
            // Same int-and-enum pairing as EnumSystemType. Any int is accepted without a range
            // check.
            get { return (int)Bitlocker_status; }
            set { Bitlocker_status = (Enums.BitLockerStatus)value; }
        }
        public Enums.BitLockerStatus Bitlocker_status { get; set; }


        /// <summary>
        /// 是否是系统分区
        /// </summary>
        [DataMember(Name = "is_system_partition")]
        public bool Is_system_partition { get; set; }

        /// <summary>
        /// 丢失分区标识
        /// </summary>    
        [DataMember(Name = "is_lost_partition")]
        public bool Is_lost_partition { get; set; }

        /// <summary>
        /// 是否已设置虚拟内存
        /// </summary>
        [DataMember(Name = "is_set_vmemory")]
        public bool Is_set_vmemory { get; set; }

        /// <summary>
        /// 磁盘号
        /// </summary>
        [DataMember(Name = "disk_index")]
        public int Disk_index { get; set; }

        /// <summary>
        /// 是否外置磁盘
        /// </summary>
        [DataMember(Name = "is_external")]
        public bool Is_external { get; set; }

        /// <summary>
        /// 介质类型。SSD或HDD
        /// </summary>
        [DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            // Int mirror of Disk_type under "disk_type". Unknown numbers pass through unchanged.
            get { return (int)Disk_type; }
            set { Disk_type = (Enums.DiskMediaType)value; }
        }

        public Enums.DiskMediaType Disk_type { get; set; }

        /// <summary>
        /// 设备类型，硬盘、优盘或是光盘
        /// </summary>
        [DataMember(Name = "device_type")]
        public int EnumDiskDeviceType
        {
            // Int mirror of Device_type under "device_type". The cast accepts any value.
            get { return (int)Device_type; }
            set { Device_type = (DeviceType)value; }
        }

        public DeviceType Device_type { get; set; }


        /// <summary>
        /// 磁盘分区类型。RAW或非RAW
        /// </summary>
        [DataMember(Name = "partition_type")]
        public int EnumVoumeType
        {
            // Int mirror of Partition_type under "partition_type". The cast accepts any value.
            get { return (int)Partition_type; }
            set { Partition_type = (Enums.PartitionType)value; }
        }

        public Enums.PartitionType Partition_type { get; set; }


        private bool _isChecked;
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

        /// <summary>
        /// 是否可用
        /// </summary>
        private bool _isEnabled = true;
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
        /// 是否存在
        /// </summary>
        private bool _isExist;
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
        /// 是否正常
        /// </summary>
        private bool _isHealthy;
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

        /// <summary>
        /// 是主分区
        /// </summary>
        private bool _isMainPartition = true;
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
        /// 复制对象值
        /// </summary>
        /// <returns></returns>
        public Volume Copy()
        {
            // This is a shallow copy that includes view state such as IsChecked, IsSelected and
            // Used_size. Strings are shared, which is harmless because they are immutable. The int
            // mirror properties follow through their enums. A newly added property must also be
            // added here, or copies silently get its default.
            Volume volume = new Volume()
            {
                Uuid = Uuid,
                Bitlocker_status = Bitlocker_status,
                Block_size = Block_size,
                Mount_point = Mount_point,
                Can_read = Can_read,
                Device_id = Device_id,
                Device_type = Device_type,
                Disk_index = Disk_index,
                Disk_offset = Disk_offset,
                Disk_type = Disk_type,
                Filesystem_type = Filesystem_type,
                Free_size = Free_size,
                Index = Index,
                IsChecked = IsChecked,
                IsEnabled = IsEnabled,
                IsExist = IsExist,
                IsHealthy = IsHealthy,
                IsMainPartition = IsMainPartition,
                IsSelected = IsSelected,
                Is_external = Is_external,
                Is_lost_partition = Is_lost_partition,
                Is_set_vmemory = Is_set_vmemory,
                Is_system_partition = Is_system_partition,
                Is_used_disk_id = Is_used_disk_id,
                Name = Name,
                Partition_type = Partition_type,
                Total_size = Total_size,
                Used_size = Used_size
            };

            return volume;
        }
    }
}
