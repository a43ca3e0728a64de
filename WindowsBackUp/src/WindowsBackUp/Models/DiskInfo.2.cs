using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;
using TS.Base;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// Disk description exchanged in serialized form. DataMember names are the wire keys, and
    /// members marked IgnoreDataMember hold UI state only.
    /// </summary>
    public class DiskInfo : TS.Common.SelectedBindBase
    {
        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        [DataMember(Name = "device_id")]
        public string Device_id { get; set; }

        [DataMember(Name = "index")]
        public int Index { get; set; }

        [DataMember(Name = "total_size")]
        public long Total_size { get; set; }

        /// <summary>
        /// Unlike its neighbours this has no DataMember name, but CopyWithoutVolume still copies
        /// it.
        /// </summary>
        public int Volume_number { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "is_external")]
        public bool Is_external { get; set; }

        /// <summary>
        /// The serialized int is cast straight to the enum, so an unknown number becomes an
        /// undefined enum value without error. The other Enum* wrappers work the same way.
        /// </summary>
        [DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            set { Disk_type = (DiskMediaType)value; }
            get { return (int)Disk_type; }
        }
        public DiskMediaType Disk_type { get; set; }

        [DataMember(Name = "device_type")]
        public int EnumDiskDeviceType
        {
            set { Device_type = (DeviceType)value; }
            get { return (int)Device_type; }
        }
        public DeviceType Device_type { get; set; }

        [DataMember(Name = "dpt_type")]
        public int EnumDiskPTType
        {
            set { Dpt_type = (PartitionTableType)value; }
            get { return (int)Dpt_type; }
        }
        public PartitionTableType Dpt_type { get; set; }

        [DataMember(Name = "serial_number")]
        public string Serial_number { get; set; }

        [DataMember(Name = "is_dynamic")]
        public bool Is_dynamic { get; set; }

        [DataMember(Name = "sector_size")]
        public long Sector_size { get; set; }

        [DataMember(Name = "is_system_disk")]
        public bool Is_system_disk { get; set; }

        [DataMember(Name = "is_migrate")]
        public bool Is_migrate { get; set; }

        [DataMember(Name = "bus_type")]
        public int EnumBustype
        {
            set { Bus_type = (InterfaceType)value; }
            get { return (int)Bus_type; }
        }
        public InterfaceType Bus_type { get; set; }

        [DataMember(Name = "media_attr")]
        public int EnumMediaAttr
        {
            set { Media_attr = (MeidaType)value; }
            get { return (int)Media_attr; }
        }
        public MeidaType Media_attr { get; set; }

        [DataMember(Name = "signature")]
        public uint Signature { get; set; }

        [DataMember(Name = "guid")]
        public string Guid { get; set; }
        [DataMember(Name = "usable_end_offset")]
        public long Usable_end_offset { get; set; }

        [DataMember(Name = "vendor_name")]
        public string Vendor_name { get; set; }

        [DataMember(Name = "partitions")]
        public ObservableCollection<PartitionInfo> Partitions
        {
            get { return partitions; }
            // Notifies on every assignment, even when the same collection is set again. Items
            // added to or removed from the collection are not reported by this setter.
            set
            {
                partitions = value;
                RaisePropertyChanged(nameof(Partitions));
            }
        }

        [IgnoreDataMember]
        public bool IsAllBitLocker
        {
            get;
            set;
        }

        /// <summary>
        /// Disks start enabled. CopyWithoutVolume does not carry this flag, so every copy is
        /// enabled again.
        /// </summary>
        bool _isEnabled = true;

        [IgnoreDataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Notify only on a real change so bound controls do not refresh needlessly.
                if(_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        bool _isExpanded = false;

        [IgnoreDataMember]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        double _total_Used_Size;

        [IgnoreDataMember]
        public double Total_Used_Size
        {
            get { return _total_Used_Size; }
            set
            {
                // Exact double comparison, so a recomputed value that differs only by rounding
                // still notifies.
                if (_total_Used_Size != value)
                {
                    _total_Used_Size = value;
                    RaisePropertyChanged(nameof(Total_Used_Size));
                }
            }
        }
        [DataMember(Name = "is_support_trim")]
        public bool Is_support_trim { get; set; }

        [DataMember(Name = "product_name")]
        public string Product_name { get; set; }

        [DataMember(Name = "partition_count")]
        public int Partition_count { get; set; }

        //谨记必须要设置get和set访问器，否则会导致数据序列化失败
        [DataMember(Name = "usable_start_offset")]
        public long Usable_start_offset { get; set; }

        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        public DiskInfo DeepCopy()
        {
            // Partitions gets a new collection that holds the same PartitionInfo objects. Editing
            // a partition in the copy also changes the original, while adding or removing
            // partitions does not. A null list stays null.
            DiskInfo disk = CopyWithoutVolume();

            disk.Partitions = Partitions != null ? new ObservableCollection<PartitionInfo>(Partitions.Select(info => info)) : null;

            return disk;
        }

        /// <summary>
        /// 浅拷贝，不包含partition
        /// </summary>
        /// <returns></returns>
        public DiskInfo CopyWithoutVolume()
        {
            // Every copied field is listed by hand, so a new property must be added here or copies
            // lose it. Partitions, IsEnabled, IsExpanded and Total_Used_Size keep their defaults:
            // null, true, false and 0.
            DiskInfo disk = new DiskInfo();
            disk.Uuid = Uuid;
            disk.Device_id = Device_id;
            disk.Index = Index;
            disk.Total_size = Total_size;
            disk.Volume_number = Volume_number;
            disk.Name = Name;
            disk.Is_external = Is_external;
            disk.Disk_type = Disk_type;
            disk.Device_type = Device_type;
            disk.Dpt_type = Dpt_type;
            disk.Sector_size = Sector_size;
            disk.Serial_number = Serial_number;
            disk.Is_dynamic = Is_dynamic;
            disk.Is_system_disk = Is_system_disk;
            disk.Is_migrate = Is_migrate;
            disk.Bus_type = Bus_type;
            disk.Media_attr = Media_attr;
            disk.IsAllBitLocker = IsAllBitLocker;
            disk.Signature = Signature;
            disk.Guid = Guid;
            disk.Is_support_trim = Is_support_trim;
            disk.Product_name = Product_name;
            disk.Partition_count = Partition_count;
            disk.Usable_start_offset = Usable_start_offset;
            disk.Usable_end_offset = Usable_end_offset;
            disk.Vendor_name = Vendor_name;

            return disk;
        }
        private ObservableCollection<PartitionInfo> partitions;
    }
}
