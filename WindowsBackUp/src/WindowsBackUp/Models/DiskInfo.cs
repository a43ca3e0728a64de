/*
 * Describes one physical disk as a bindable model. Serialized fields map to names through
 * DataMember attributes, and each enum-typed field reaches the serializer as an int property that
 * casts to and from the enum. UI-only state is marked IgnoreDataMember and notifies bindings
 * through RaisePropertyChanged from SelectedBindBase. CopyWithoutVolume copies the scalar
 * properties into a fresh instance. DeepCopy builds on it by adding a new collection of copied
 * partitions, so adding or removing partitions on a copy leaves the source list untouched.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class DiskInfo:SelectedBindBase
    {
        /// <summary>
        /// Backing field for Partitions; it is null until set, and CopyWithoutVolume leaves it null
        /// on the copy.
        /// </summary>
        private ObservableCollection<PartitionInfo> partitions;
        private bool _isExpanded;
        private double _total_Used_Size;
        /// <summary>
        /// Starts true, so every new disk, including each copy, is enabled until told otherwise.
        /// </summary>
        private bool _isEnabled = true;

        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        [DataMember(Name = "device_id")]
        public string Device_id { get; set; }

        [DataMember(Name = "index")]
        public int Index { get; set; }

        [DataMember(Name = "total_size")]
        public long Total_size { get; set; }

        /// <summary>
        /// Not serialized, but CopyWithoutVolume copies it along with the serialized fields.
        /// </summary>
        public int Volume_number { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "is_external")]
        public bool Is_external { get; set; }

        [DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            get
            {
                return (int)Disk_type;
            }
            set
            {
                Disk_type = (DiskMediaType)value;
            }
        }

        /// <summary>
        /// Holds the actual value; EnumDiskType reads and writes only through this property, so
        /// setting either one updates both.
        /// </summary>
        public DiskMediaType Disk_type { get; set; }

        [DataMember(Name = "device_type")]
        public int EnumDiskDeviceType
        {
            get
            {
                return (int)Device_type;
            }
            set
            {
                Device_type = (DeviceType)value;
            }
        }

        public DeviceType Device_type { get; set; }

        [DataMember(Name = "dpt_type")]
        public int EnumDiskPTType
        {
            get
            {
                return (int)Dpt_type;
            }
            set
            {
                Dpt_type = (PartitionTableType)value;
            }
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

        [DataMember(Name = "is_online")]
        public bool Is_online { get; set; }

        [DataMember(Name = "hardware_type")]
        public HardwareType Hardware_type { get; set; }

        [DataMember(Name = "bus_type")]
        public int EnumBustype
        {
            get
            {
                return (int)Bus_type;
            }
            set
            {
                Bus_type =(InterfaceType) value;
            }
        }

        public InterfaceType Bus_type { get; set; }

        [DataMember(Name = "media_attr")]
        public int EnumMediaAttr
        {
            get
            {
                return (int)Media_attr;
            }
            set
            {
                Media_attr =(MeidaType) value;
            }
        }

        public MeidaType Media_attr { get; set; }

        [DataMember(Name = "signature")]
        public uint Signature { get; set; }

        [DataMember(Name = "guid")]
        public string Guid { get; set; }

        [DataMember(Name = "usable_end_offset")]
        public long Usable_end_offset { get; set; }

        [DataMember(Name="vendor_name")]
        public string Vendor_name { get; set; }

        [DataMember(Name="partitions")]
        public ObservableCollection<PartitionInfo> Partitions
        {
            get
            {
                return this.partitions;
            }
            set
            {
                this.partitions = value;
                // Raised only when the whole collection is replaced; adds and removes inside it
                // are reported by ObservableCollection's own CollectionChanged event.
                RaisePropertyChanged(nameof(Partitions));
            }
        }
        /// <summary>
        /// Excluded from serialization, but CopyWithoutVolume still copies it, unlike IsEnabled,
        /// IsExpanded and Total_Used_Size.
        /// </summary>
        [IgnoreDataMember]
        public bool IsAllBitLocker { get; set; }

        [IgnoreDataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Skips notification when the value is unchanged, so assigning the same flag again
                // causes no binding refresh; IsExpanded and Total_Used_Size use the same guard.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    this.RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        [IgnoreDataMember]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    this.RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        [IgnoreDataMember]
        public double Total_Used_Size
        {
            get
            {
                return _total_Used_Size;
            }
            set
            {
                // Exact double comparison: any difference, however small, counts as a change and
                // raises the event.
                if (_total_Used_Size != value)
                {
                    _total_Used_Size = value;
                    this.RaisePropertyChanged(nameof(Total_Used_Size));
                }
            }
        }

        [DataMember(Name = "is_support_trim")]
        public bool Is_support_trim { get; set; }

        [DataMember(Name = "product_name")]
        public string Product_name { get; set; }

        [DataMember(Name = "partition_count")]
        public int Partition_count { get; set; }

        [DataMember(Name = "usable_start_offset")]
        public long Usable_start_offset { get; set; }

        public DiskInfo DeepCopy()
        {
            // Starts from the scalar copy so the field list is kept in one place; only partitions
            // are added here.
            var _this = this.CopyWithoutVolume();

            // Each partition is copied through PartitionInfo.DeepCopy into a new collection, and a
            // null source list stays null. For example, a disk with 3 partitions yields a copy
            // holding 3 new entries; removing one from the copy leaves the source with 3.
            _this.Partitions = this.Partitions != null ? new ObservableCollection<PartitionInfo>(this.Partitions.Select(x => x.DeepCopy())) : null;
            return _this;
        }
        
        /// <summary>
        /// Copies the serialized scalar fields plus Volume_number and IsAllBitLocker into a new
        /// instance. On the copy, Partitions stays null, IsEnabled is true, IsExpanded is false and
        /// Total_Used_Size is 0.
        /// </summary>
        public DiskInfo CopyWithoutVolume()
        {
            return new DiskInfo
            {
                Uuid = this.Uuid,
                Device_id = this.Device_id,
                Index = this.Index,
                Total_size = this.Total_size,
                Volume_number = this.Volume_number,
                Name = this.Name,
                Is_external = this.Is_external,
                Disk_type = this.Disk_type,
                Device_type = this.Device_type,
                Dpt_type = this.Dpt_type,
                Sector_size = this.Sector_size,
                Serial_number = this.Serial_number,
                Is_dynamic = this.Is_dynamic,
                Is_system_disk = this.Is_system_disk,
                Is_migrate = this.Is_migrate,
                Bus_type = this.Bus_type,
                Media_attr = this.Media_attr,
                IsAllBitLocker = this.IsAllBitLocker,
                Signature = this.Signature,
                Guid = this.Guid,
                Is_support_trim = this.Is_support_trim,
                Product_name = this.Product_name,
                Partition_count = this.Partition_count,
                Usable_start_offset = this.Usable_start_offset,
                Usable_end_offset = this.Usable_end_offset,
                Vendor_name = this.Vendor_name,
            };
        }
    }
}
