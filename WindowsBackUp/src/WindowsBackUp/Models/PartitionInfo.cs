/*
 * Describes one disk partition: its placement, size, file system, flags and mount point, together
 * with view state for selection lists. Properties tagged DataMember carry the serialized field
 * names, with enum values exchanged as ints through the Enum* wrapper properties, while
 * IgnoreDataMember properties hold local state only. Many setters raise change notification
 * through the inherited RaisePropertyChanged only when the value differs, so bindings refresh on
 * real changes. DeepCopy duplicates a partition keeping its identity, DeepCopyAsUnallocated turns
 * the same disk span into a free-space entry, and IsExistCurrentProcess checks whether the running
 * program lives on this partition's drive letter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class PartitionInfo : SelectedBindBase
    {
        /// <summary>
        /// Replaced by a fresh Guid in the constructor, so a constructed instance does not hold
        /// Guid.Empty unless Id is later set to it.
        /// </summary>
        private Guid _id = Guid.Empty;
        private string _uuid;
        private string _name;
        private long _disk_offset;
        private long _actual_size;
        private PartitionType _partition_type;
        private int _index;
        private string _device_id;
        private bool _is_used_disk_id;
        private bool _can_read;
        private FileSystemType _system_type;
        private string _mount_point;
        private double _total_size;
        private double _free_size;
        private long _block_size;
        private BitLockerStatus _bitlocker_status;
        private bool _is_system_partition;
        private bool _is_set_vmemory;
        private bool _boot_indicator;
        private OriginPartitionType _origin_partition_type;
        private double _used_size;
        private DiskInfo _owerDisk;
        /// <summary>
        /// Nullable and null until assigned; DeepCopyAsUnallocated resets it to null.
        /// </summary>
        private double? _compress_size;
        private bool _isOverLimit;
        private bool _isFullFormat;
        private bool _isEnabled;
        private bool _isCanExtend;
        private bool _isChecked;
        /// <summary>
        /// True by default so a new partition is shown; DeepCopy carries the current value across.
        /// </summary>
        private bool _isShow = true;
        private int _nativePartitionIndex;
        private bool _isOriginalRestore;
        private string _windowsVersion;

        /// <summary>
        /// Every instance gets its own Id; copies built with object initializers overwrite it
        /// afterwards, because initializers run after the constructor.
        /// </summary>
        public PartitionInfo()
        {
            this.Id = Guid.NewGuid();
        }

        [DataMember(Name = "uuid")]
        public string Uuid
        {
            get =>
                this._uuid;
            set =>
                this._uuid = value;
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get =>
                this._name;
            set
            {
                // Notifies only on a real change, so assigning an equal string raises no
                // PropertyChanged event; string inequality here compares contents ordinally.
                if (this._name != value)
                {
                    this._name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember(Name = "disk_offset")]
        public long Disk_offset
        {
            get =>
                this._disk_offset;
            set =>
                this._disk_offset = value;
        }

        [DataMember(Name = "actual_size")]
        public long Actual_size
        {
            get =>
                this._actual_size;
            set =>
                this._actual_size = value;
        }

        /// <summary>
        /// Int view of Partition_type under the serialized name partition_type; the setter casts
        /// without a range check, so an undefined number is stored as-is, e.g. 99 becomes
        /// (PartitionType)99.
        /// </summary>
        [DataMember(Name = "partition_type")]
        public int EnumPartitionType
        {
            get =>
                (int) this.Partition_type;
            set =>
                this.Partition_type = (PartitionType) value;
        }

        /// <summary>
        /// Not serialized itself; it is read and written through EnumPartitionType, and its setter
        /// raises no change notification.
        /// </summary>
        public PartitionType Partition_type
        {
            get =>
                this._partition_type;
            set =>
                this._partition_type = value;
        }

        [DataMember(Name = "index")]
        public int Index
        {
            get =>
                this._index;
            set =>
                this._index = value;
        }

        [DataMember(Name = "device_id")]
        public string Device_id
        {
            get =>
                this._device_id;
            set =>
                this._device_id = value;
        }

        [DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id
        {
            get =>
                this._is_used_disk_id;
            set =>
                this._is_used_disk_id = value;
        }

        [DataMember(Name = "can_read")]
        public bool Can_read
        {
            get =>
                this._can_read;
            set =>
                this._can_read = value;
        }

        /// <summary>
        /// Same int wrapper as EnumPartitionType, but it writes through System_type's setter, so a
        /// deserialized change also raises PropertyChanged for System_type.
        /// </summary>
        [DataMember(Name = "system_type")]
        public int EnumSystemType
        {
            get =>
                (int) this.System_type;
            set =>
                this.System_type = (FileSystemType) value;
        }

        public FileSystemType System_type
        {
            get =>
                this._system_type;
            set
            {
                if (this._system_type != value)
                {
                    this._system_type = value;
                    this.RaisePropertyChanged("System_type");
                }
            }
        }

        /// <summary>
        /// Serialized under mount_point; IsExistCurrentProcess reads only its first character as a
        /// drive letter.
        /// </summary>
        [DataMember(Name = "mount_point")]
        public string Mount_point
        {
            get =>
                this._mount_point;
            set
            {
                if (this._mount_point != value)
                {
                    this._mount_point = value;
                    this.RaisePropertyChanged("Mount_point");
                }
            }
        }

        /// <summary>
        /// A double, unlike the long Actual_size; SetTotalSize writes the same field without
        /// notification.
        /// </summary>
        [DataMember(Name = "total_size")]
        public double Total_size
        {
            get =>
                this._total_size;
            set
            {
                // Exact double comparison: any tiny difference counts as a change and notifies.
                if (this._total_size != value)
                {
                    this._total_size = value;
                    this.RaisePropertyChanged("Total_size");
                }
            }
        }

        [DataMember(Name = "free_size")]
        public double Free_size
        {
            get =>
                this._free_size;
            set
            {
                if (this._free_size != value)
                {
                    this._free_size = value;
                    this.RaisePropertyChanged("Free_size");
                }
            }
        }

        [DataMember(Name = "block_size")]
        public long Block_size
        {
            get =>
                this._block_size;
            // DeepCopyAsUnallocated sets this to 0 through this setter.
            set
            {
                if (this._block_size != value)
                {
                    this._block_size = value;
                    this.RaisePropertyChanged("Block_size");
                }
            }
        }

        /// <summary>
        /// Int wrapper for Bitlocker_status, with the same unchecked cast as the other Enum*
        /// properties.
        /// </summary>
        [DataMember(Name = "bitlocker_status")]
        public int EnumBitlockerStatus
        {
            get =>
                (int) this.Bitlocker_status;
            set =>
                this.Bitlocker_status = (BitLockerStatus) value;
        }

        public BitLockerStatus Bitlocker_status
        {
            get =>
                this._bitlocker_status;
            set =>
                this._bitlocker_status = value;
        }

        [DataMember(Name = "is_system_partition")]
        public bool Is_system_partition
        {
            get =>
                this._is_system_partition;
            set =>
                this._is_system_partition = value;
        }

        [DataMember(Name = "is_set_vmemory")]
        public bool Is_set_Vmemory
        {
            get =>
                this._is_set_vmemory;
            set =>
                this._is_set_vmemory = value;
        }

        [DataMember(Name = "boot_indicator")]
        public bool Boot_indicator
        {
            get =>
                this._boot_indicator;
            set =>
                this._boot_indicator = value;
        }

        /// <summary>
        /// Int wrapper for Origin_partition_type under origin_partition_type; any int is accepted
        /// by the cast.
        /// </summary>
        [DataMember(Name = "origin_partition_type")]
        public int EnumOriginType
        {
            get =>
                (int) this.Origin_partition_type;
            set =>
                this.Origin_partition_type = (OriginPartitionType) value;
        }

        public OriginPartitionType Origin_partition_type
        {
            get =>
                this._origin_partition_type;
            set =>
                this._origin_partition_type = value;
        }

        /// <summary>
        /// Excluded from serialization and filled in through the setter; DeepCopyAsUnallocated sets
        /// it to 0.
        /// </summary>
        [IgnoreDataMember]
        public double Used_size
        {
            get =>
                this._used_size;
            set
            {
                if (this._used_size != value)
                {
                    this._used_size = value;
                    this.RaisePropertyChanged("Used_size");
                }
            }
        }

        /// <summary>
        /// Local identity, not serialized; DeepCopy keeps it so the copy matches the source by Id,
        /// while DeepCopyAsUnallocated issues a new one.
        /// </summary>
        [IgnoreDataMember]
        public Guid Id
        {
            get =>
                this._id;
            set =>
                this._id = value;
        }

        /// <summary>
        /// Reference to the owning disk; both copy methods share the same DiskInfo object with the
        /// source instead of duplicating it.
        /// </summary>
        [IgnoreDataMember]
        public DiskInfo OwerDisk
        {
            get =>
                this._owerDisk;
            set =>
                this._owerDisk = value;
        }

        [IgnoreDataMember]
        public double? Compress_size
        {
            get =>
                this._compress_size;
            set =>
                this._compress_size = value;
        }

        [IgnoreDataMember]
        public bool IsOverLimit
        {
            get =>
                this._isOverLimit;
            set
            {
                if (this._isOverLimit != value)
                {
                    this._isOverLimit = value;
                    this.RaisePropertyChanged("IsOverLimit");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsFullFormat
        {
            get =>
                this._isFullFormat;
            set
            {
                if (this._isFullFormat != value)
                {
                    this._isFullFormat = value;
                    this.RaisePropertyChanged("IsFullFormat");
                }
            }
        }

        /// <summary>
        /// View state with notification, not serialized and not carried over by either copy method,
        /// so copies start with false here and in IsCanExtend, IsChecked and IsFullFormat.
        /// </summary>
        [IgnoreDataMember]
        public bool IsEnabled
        {
            get =>
                this._isEnabled;
            set
            {
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsCanExtend
        {
            get =>
                this._isCanExtend;
            set
            {
                if (this._isCanExtend != value)
                {
                    this._isCanExtend = value;
                    this.RaisePropertyChanged("IsCanExtend");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsChecked
        {
            get =>
                this._isChecked;
            set
            {
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsShow
        {
            get =>
                this._isShow;
            set
            {
                if (this._isShow != value)
                {
                    this._isShow = value;
                    this.RaisePropertyChanged("IsShow");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsOriginalRestore
        {
            get =>
                this._isOriginalRestore;
            set
            {
                if (this._isOriginalRestore != value)
                {
                    this._isOriginalRestore = value;
                    RaisePropertyChanged("IsOriginalRestore");
                }
            }
        }

        /// <summary>
        /// Not serialized and not set by DeepCopy, so a copy starts with null.
        /// </summary>
        [IgnoreDataMember]
        public string WindowsVersion
        {
            get =>
                this._windowsVersion;
            set
            {
                if (this._windowsVersion != value)
                {
                    this._windowsVersion = value;
                    this.RaisePropertyChanged("WindowsVersion");
                }
            }
        }

        /// <summary>
        ///     深拷贝
        /// </summary>
        /// <returns> deep copy object </returns>
        public PartitionInfo DeepCopy()
        {
            // The constructor's new Guid is replaced by this.Id, and notifying setters fire on the
            // new object as values are assigned. Reference members such as OwerDisk are shared
            // with the source. IsFullFormat, IsEnabled, IsCanExtend, IsChecked, IsOriginalRestore
            // and WindowsVersion are not assigned, so they keep their defaults of false or null,
            // while IsShow is copied.
            var info = new PartitionInfo
            {
                Uuid = this.Uuid,
                Id = this.Id,
                OwerDisk = this.OwerDisk,
                Block_size = this.Block_size,
                System_type = this.System_type,
                Is_system_partition = this.Is_system_partition,
                Mount_point = this.Mount_point,
                Boot_indicator = this.Boot_indicator,
                Free_size = this.Free_size,
                Total_size = this.Total_size,
                Used_size = this.Used_size,
                Index = this.Index,
                Disk_offset = this.Disk_offset,
                Device_id = this.Device_id,
                Name = this.Name,
                Partition_type = this.Partition_type,
                Origin_partition_type = this.Origin_partition_type,
                Bitlocker_status = this.Bitlocker_status,
                Is_used_disk_id = this.Is_used_disk_id,
                Is_set_Vmemory = this.Is_set_Vmemory,
                Can_read = this.Can_read,
                IsOverLimit = this.IsOverLimit,
                Compress_size = this.Compress_size,
                Actual_size = this.Actual_size,
                IsShow = this.IsShow
            };
            return info;
        }

        public PartitionInfo DeepCopyAsUnallocated()
        {
            // Builds a free-space entry over the same span: Uuid, OwerDisk, Disk_offset,
            // Actual_size, Total_size, Is_used_disk_id and Can_read are kept, and everything
            // describing content is cleared. Free_size takes Total_size and Used_size becomes 0,
            // so a source with Total_size 200.0 and Free_size 50.0 yields Total 200.0, Free 200.0,
            // Used 0.0. A new Id keeps it distinct from the source, and Mount_point is an empty
            // string, which IsExistCurrentProcess treats as having no drive.
            var info = new PartitionInfo
            {
                Uuid = this.Uuid,
                Id = Guid.NewGuid(),
                OwerDisk = this.OwerDisk,
                Block_size = 0L,
                System_type = FileSystemType.UNKNOWN,
                Is_system_partition = false,
                Mount_point = "",
                Boot_indicator = false,
                Actual_size = this.Actual_size,
                Free_size = this.Total_size,
                Total_size = this.Total_size,
                Disk_offset = this.Disk_offset,
                Used_size = 0.0,
                Index = 0,
                Device_id = null,
                Name = null,
                Partition_type = PartitionType.Unallocated,
                Bitlocker_status = BitLockerStatus.None,
                Is_used_disk_id = this.Is_used_disk_id,
                Is_set_Vmemory = false,
                Can_read = this.Can_read,
                IsOverLimit = false,
                Compress_size = null,
                Origin_partition_type = OriginPartitionType.PRIMARY
            };
            return info;
        }

        public bool Can_write { get; set; }

        public bool Is_readonly { get; set; }

        public bool Is_size_zero { get; set; }

        public bool Is_backup { get; set; }

        public bool Is_ospartition { get; set; }

        public bool Is_system_disk { get; set; }

        public bool Is_system_partion { get; set; }

        public bool IsBitLocker { get; set; }

        public bool IsDynVol { get; set; }

        public bool MaybeRecoveryPartition { get; set; }

        public string File_system { get; set; }

        public string Disk_letter { get; set; }

        public string Drive { get; set; }

        public string Drive_letter { get; set; }

        public string Drtype { get; set; }

        public long Part_offset { get; set; }

        public long Part_size { get; set; }

        public long Disk_size { get; set; }

        public long Size { get; set; }

        public double Used_Size { get; set; }

        public double Total_size_by_MB { get; set; }

        public double Utilization { get; set; }

        public FileSystemType Filesys_type { get; set; }

        public FileSystemType Dpt_fs { get; set; }

        public PartitionTableType DptType { get; set; }

        public PartitionTableType Dpt_type { get; set; }

        public UsbDiskType Usb_disk_type { get; set; }

        /// <summary>
        ///     Unallocated space counts as free space.
        /// </summary>
        public bool IsUnallocated => this.Partition_type == PartitionType.Unallocated;

        public bool IsFreeSpace => this.Partition_type == PartitionType.Unallocated;

        /// <summary>
        ///     ESP, MSR, OEM and WRE partitions are reserved by the system.
        /// </summary>
        public bool IsSystemReserved()
        {
            return this.Partition_type == PartitionType.ESP || this.Partition_type == PartitionType.MSR ||
                   this.Partition_type == PartitionType.OEM || this.Partition_type == PartitionType.WRE;
        }

        /// <summary>
        ///     setting total size
        /// </summary>
        /// <param name="value"> total size </param>
        public void SetTotalSize(double value)
        {
            // Writes the field directly, skipping the Total_size setter, so no PropertyChanged
            // event is raised; assign the property instead when bound views must refresh.
            this._total_size = value;
        }

        /// <summary>
        ///     是否存在当前程序文件
        /// </summary>
        /// <returns></returns>
        public bool IsExistCurrentProcess()
        {
            // Only Normal partitions are considered; any other type returns false without looking
            // at the mount point.
            if (this.Partition_type != PartitionType.Normal)
            {
                return false;
            }

            // Drive letter of the entry assembly: for a program at C:\Tools\app.exe, GetPathRoot
            // gives C:\ and Substring(0, 1) gives C.
            var letter =
                Path.GetPathRoot(Assembly.GetEntryAssembly().Location)
                    .Substring(0, 1);
            // The null-or-whitespace check runs first, so Substring is not called on an empty or
            // null mount point; the first characters are compared ignoring case, so a Mount_point
            // of c:\ matches C.
            return !string.IsNullOrWhiteSpace(this.Mount_point) &&
                   this.Mount_point.Substring(0, 1)
                       .Equals(letter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
