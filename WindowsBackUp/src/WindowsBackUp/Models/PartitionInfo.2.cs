using System;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;
using System.IO;
using System.Reflection;

namespace WindowsBackUp.Models
{
    public class PartitionInfo : SelectedBindBase
    {
        /// <summary>
        /// Id is a per-instance identity that is never serialised. DeepCopy keeps it, while
        /// DeepCopyAsUnallocated issues a new one.
        /// </summary>
        public PartitionInfo()
        {
            this.Id = Guid.NewGuid();
        }

        #region 需序列化的属性

        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        [DataMember(Name = "name")]
        public string Name { get { return _name; } set { if (this._name != value) { this._name = value; RaisePropertyChanged("Name"); } } }

        /// <summary>
        /// 获取或设置分区偏移量
        /// </summary>
        [DataMember(Name = "disk_offset")]
        public Int64 Disk_offset { get; set; }
        /// <summary>
        /// 分区实际占用空间
        /// </summary>
        [DataMember(Name = "actual_size")]
        public Int64 Actual_size { get; set; }
        /// <summary>
        /// Integer mirror of Partition_type for serialisation. The setter casts without a range
        /// check, so an unknown number is kept as an undefined enum value.
        /// </summary>
        [DataMember(Name = "partition_type")]
        public int EnumPartitionType
        {
            get
            {
                return (int)Partition_type;
            }
            set { Partition_type = (PartitionType)value; }
        }
        public PartitionType Partition_type { get; set; }
        /// <summary>
        /// 获取或设置分区索引
        /// </summary>
        [DataMember(Name = "index")]
        public int Index { get; set; }
        [DataMember(Name = "device_id")]
        public string Device_id { get; set; }
        [DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id { get; set; }
        /// <summary>
        /// 获取或设置分区是否有读权限
        /// </summary>
        [DataMember(Name = "can_read")]
        public bool Can_read { get; set; }
        /// <summary>
        /// Integer mirror of System_type. Writing it raises change notification for "System_type",
        /// not for this property. Unknown numbers are cast through unchecked.
        /// </summary>
        [DataMember(Name = "system_type")]
        public int EnumSystemType {
            get {
                return
                    (int)System_type;
            }
            set { System_type = (FileSystemType)(value); }
        }

        /// <summary>
        /// Setters that raise PropertyChanged do so only when the value actually changes, so
        /// assigning an equal value is silent.
        /// </summary>
        public FileSystemType System_type { get { return _system_type; } set { if (this._system_type != value) { _system_type = value; RaisePropertyChanged("System_type"); } } }

        [DataMember(Name = "mount_point")]
        public string Mount_point
        {
            get { return _mount_point; }
            set { if (_mount_point != value) { _mount_point = value; RaisePropertyChanged("Mount_point"); } }
        }
        [DataMember(Name = "total_size")]
        public double Total_size { get { return _total_size; } set { if (_total_size != value) { _total_size = value; RaisePropertyChanged("Total_size"); } } }

        [DataMember(Name = "free_size")]
        public double Free_size { get { return this._free_size; } set {
                if (_free_size != value)
                {
                    _free_size = value; RaisePropertyChanged("Free_size"); 
                }
            } }
        [DataMember(Name = "block_size")]
        public Int64 Block_size { get { return _block_size; } set { if (_block_size != value) { _block_size = value; RaisePropertyChanged("Block_size"); } } }
        /// <summary>
        /// Integer mirror of Bitlocker_status. Bitlocker_status is an auto-property, so neither of
        /// them raises change notification.
        /// </summary>
        [DataMember(Name = "bitlocker_status")]
        public int EnumBitlockerStatus
        {
            get {
                return (int)Bitlocker_status;
            }
            set { Bitlocker_status = (BitLockerStatus)(value); }
        }
        public BitLockerStatus Bitlocker_status { get; set; }
        [DataMember(Name = "is_system_partition")]
        public bool Is_system_partition { get; set; }
        [DataMember(Name = "is_set_vmemory")]
        public bool Is_set_Vmemory { get; set; }
        [DataMember(Name = "boot_indicator")]
        public bool Boot_indicator { get; set; }
        /// <summary>
        /// Integer mirror of Origin_partition_type, cast without a range check.
        /// </summary>
        [DataMember(Name = "origin_partition_type")]
        public int EnumOriginType
        {
            get { return (int)(Origin_partition_type);}
            set { this.Origin_partition_type = (OriginPartitionType)value; }
        }
        public OriginPartitionType Origin_partition_type { get; set; }

        /// <summary>
        /// Used_size is kept out of serialisation even though it sits in this region, so a
        /// deserialised instance carries no value for it from the stored data.
        /// </summary>
        [IgnoreDataMember]
        public double Used_size { get { return this._used_size; } set { if (_used_size != value) { _used_size = value; RaisePropertyChanged("Used_size"); } } }

        #endregion

        #region 没有序列化的对象

        [IgnoreDataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Not serialised. Both copy methods assign the same DiskInfo reference, so a copy shares
        /// its disk object with the original.
        /// </summary>
        [IgnoreDataMember]
        public DiskInfo OwerDisk { get; set; } = null;

        /// <summary>
        /// 获取或设置压缩分区后大小;可为空
        /// </summary>
        [IgnoreDataMember]
        public double? Compress_size { get; set; }
        [IgnoreDataMember]
        public bool IsOverLimit
        {
            get { return this._isOverLimit; }
            set
            {
                if (_isOverLimit != value)
                {
                    _isOverLimit = value;
                    RaisePropertyChanged("IsOverLimit");
                }
            }
        }

        [IgnoreDataMember]
        public bool IsFullFormat
        {
            get { return _isFullFormat; }
            set { if (_isFullFormat != value) { _isFullFormat = value; RaisePropertyChanged("IsFullFormat"); } }
        }

        [IgnoreDataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (_isEnabled != value) { _isEnabled = value;RaisePropertyChanged("IsEnabled"); } }
        }

        /// <summary>
        /// 是否可以扩容
        /// </summary>
        [IgnoreDataMember]
        public bool IsCanExtend
        {
            get { return _isCanExtend; }
            set { if (_isCanExtend != value) { _isCanExtend = value;  RaisePropertyChanged("IsCanExtend"); } }
        }

        [IgnoreDataMember]
        public bool IsChecked { get { return this._isChecked; } set { if (this._isChecked != value) { this._isChecked = value; RaisePropertyChanged("IsChecked"); } } }

        /// <summary>
        /// 是否显示
        /// </summary>
        [IgnoreDataMember]
        public bool IsShow
        {
            get { return _isShow; }
            set { if (_isShow != value) { _isShow = value; RaisePropertyChanged("IsShow"); } }
        }

        [IgnoreDataMember]
        public bool IsOriginalRestore { get { return this._isOriginalRestore; } set { if (this._isOriginalRestore != value) { _isOriginalRestore = value; RaisePropertyChanged("IsOriginalRestore"); } } }

        /// <summary>
        /// 若是系统分区表示为该分区windows操作系统的版本
        /// </summary>
        [IgnoreDataMember]
        public string WindowsVersion
        {
            get { return this._windowsVersion; }
            set { if (this._windowsVersion != value) { _windowsVersion = value; RaisePropertyChanged("WindowsVersion"); } }
        }

        #endregion
        /// <summary>
        /// Field-by-field copy that keeps the same Id and the same OwerDisk reference.
        /// IsFullFormat, IsEnabled, IsCanExtend, IsChecked, IsOriginalRestore and WindowsVersion
        /// are not copied and take their defaults on the new instance.
        /// </summary>
        public PartitionInfo DeepCopy()
        {
            var other = new PartitionInfo();
            other.Uuid = this.Uuid;
            other.Id = this.Id;
            other.OwerDisk = this.OwerDisk;
            other.Block_size = Block_size;
            other.System_type = System_type;
            other.Is_system_partition = Is_system_partition;
            other.Mount_point = Mount_point;
            other.Boot_indicator = Boot_indicator;
            other.Free_size = Free_size;
            other.Total_size = Total_size;
            other.Used_size = Used_size;
            other.Index = Index;
            other.Disk_offset = Disk_offset;
            other.Device_id = Device_id;
            other.Name = Name;
            other.Partition_type = Partition_type;
            other.Origin_partition_type = Origin_partition_type;
            other.Bitlocker_status = Bitlocker_status;
            other.Is_used_disk_id = Is_used_disk_id;
            other.Is_set_Vmemory = Is_set_Vmemory;
            other.Can_read = Can_read;
            other.IsOverLimit = IsOverLimit;
            other.Compress_size = this.Compress_size;
            other.Actual_size = this.Actual_size;
            other.IsShow = this.IsShow;
            return other;
        }
        /// <summary>
        /// 深度复制后再将信息转变为未分配空间
        /// </summary>
        public PartitionInfo DeepCopyAsUnallocated()
        {
            // Keeps position and extent (Uuid, Disk_offset, Total_size, Actual_size) and the
            // disk-level flags, and clears everything that describes contents. A new Id keeps the
            // gap distinct from the partition it replaces.
            var other = new PartitionInfo();
            other.Uuid = this.Uuid;
            other.Id = Guid.NewGuid();
            other.OwerDisk = this.OwerDisk;
            other.Block_size = 0;
            other.System_type = FileSystemType.UNKNOWN;
            other.Is_system_partition = false;
            other.Mount_point = "";
            other.Boot_indicator = false;
            other.Actual_size = this.Actual_size;
            // The whole extent reads as free. With Total_size 500 and Used_size 120, the copy has
            // Free_size 500 and Used_size 0.
            other.Free_size = this.Total_size;
            other.Total_size = Total_size;
            other.Disk_offset = this.Disk_offset;
            other.Used_size = 0;
            other.Index = 0;
            other.Device_id = null;
            other.Name = null;
            other.Partition_type = PartitionType.Unallocated;
            other.Bitlocker_status = BitLockerStatus.None;
            other.Is_used_disk_id = this.Is_used_disk_id;
            other.Is_set_Vmemory = false;
            other.Can_read = this.Can_read;
            other.IsOverLimit = false;
            other.Compress_size = null;
            other.Origin_partition_type = OriginPartitionType.PRIMARY;
            return other;
        }
        /// <summary>
        /// Writes the field directly, so unlike the Total_size setter no PropertyChanged is raised
        /// and bound views are not refreshed by this call.
        /// </summary>
        public void SetTotalSize(double value) { _total_size = value; }

        /// <summary>
        /// 判断是否是当前进程所在的分区
        /// </summary>
        public bool IsExistCurrentProcess()
        {
            // Only Normal partitions can hold the running program. Any other type returns false.
            if (this.Partition_type != PartitionType.Normal)
                return false;
            // Drive letter of the entry assembly's location: a root of "C:\" gives "C".
            string current_process = Path.GetPathRoot(Assembly.GetEntryAssembly().Location).Substring(0, 1);
            // Compares only the first character of Mount_point, ignoring case, so "c:\" matches
            // "C". An empty or whitespace mount point returns false before Substring is reached.
            return !string.IsNullOrWhiteSpace(this.Mount_point) && this.Mount_point.Substring(0, 1).Equals(current_process, StringComparison.OrdinalIgnoreCase);
        }
        #region Fields
        private string _name;
        private Int64 _block_size;
        private double _total_size;
        private double _free_size;
        private double _used_size;
        private FileSystemType _system_type;
        private string _mount_point;
        private bool _isOverLimit;
        private bool _isFullFormat;
        private bool _isEnabled;
        private bool _isCanExtend;
        private bool _isChecked;
        /// <summary>
        /// _isShow starts true, so a new partition is shown until told otherwise. DeepCopy carries
        /// over the current value.
        /// </summary>
        private bool _isShow = true;
        private int _nativePartitionIndex;
        private bool _isOriginalRestore;
        private string _windowsVersion;
        #endregion
    }
}
