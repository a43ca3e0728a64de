/*
 * Plain data holders that the disk service messages are built from. Each class pairs private
 * fields with get/set properties and has no logic of its own. Requests carry disk, volume or
 * partition ids with offsets and flags. Replies wrap a payload of type T with a command and a
 * code, either in DiskReturnResult<T> or in PipeMsg<T>, whose two subclasses add an ErrorCode.
 * FormatMsg and MergeMsg add their fields to whatever CommonMsg already holds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    public class DataParseMsg
    {
        string disk_id;
        long start_offset;
        /// <summary>
        /// Length is a double while Start_offset is a long; a double holds whole numbers exactly
        /// only up to 2^53, so lengths beyond that lose their low digits.
        /// </summary>
        double length;
        bool isPart;
        public string Disk_id { get => disk_id; set => disk_id = value; }
        public long Start_offset { get => start_offset; set => start_offset = value; }
        public double Length { get => length; set => length = value; }
        public bool is_part { get => isPart; set => isPart = value; }
    }
    public class DataParseProgressInfo
    {
        double writed_bytes;

        public double Writed_bytes { get => writed_bytes; set => writed_bytes = value; }
    }
    public class DeleteBitLockerPartInfo
    {
        string disk_id;
        string volume_id;
        public string Disk_id { get => disk_id; set => disk_id = value; }
        public string Volume_id { get => volume_id; set => volume_id = value; }
    }
    public class DiskCleanMsg
    {
        private string disk_id;
        private bool is_mbr;
        public string Disk_id { get => disk_id; set => disk_id = value; }
        public bool Is_mbr { get => is_mbr; set => is_mbr = value; }
    }

    public class DiskCloneMsg
    {
        private string source_disk_id;
        private DiskInfo target_disk_info;
        public string Source_disk_id { get => source_disk_id; set => source_disk_id = value; }
        public DiskInfo Target_disk_info { get => target_disk_info; set => target_disk_info = value; }
    }
    public class DiskEnumMethod
    {
        /// <summary>
        /// These start at 1 and 2, and both flags start false, so an instance sent without setting
        /// them carries those values; cmd starts at 0.
        /// </summary>
        sbyte enum_type = 1;
        sbyte serial_type = 2;
        sbyte cmd;
        bool is_contain_lost = false;
        bool is_contain_other = false;

        public sbyte Cmd { get => cmd; set => cmd = value; }
        public sbyte Enum_type { get => enum_type; set => enum_type = value; }
        public sbyte Serial_type { get => serial_type; set => serial_type = value; }
        public bool Is_contain_lost { get => is_contain_lost; set => is_contain_lost = value; }
        public bool Is_contain_other { get => is_contain_other; set => is_contain_other = value; }
    }
    public class DiskExistMethod
    {
        /// <summary>
        /// Cmd starts at 1 here, unlike the other message classes whose cmd starts at 0; Disk_info
        /// stays null until it is assigned.
        /// </summary>
        sbyte cmd = 1;
        DiskInfo disk_info;

        public sbyte Cmd { get => cmd; set => cmd = value; }
        public DiskInfo Disk_info { get => disk_info; set => disk_info = value; }
    }

    public class DiskInfoCollection
    {
        /// <summary>
        /// Both collections are null until assigned. ObservableCollection notifies WPF bindings
        /// when items are added or removed, but replacing a whole collection through the setter
        /// raises no notification, because the class has no change event of its own.
        /// </summary>
        ObservableCollection<DiskInfo> disks;
        ObservableCollection<Volume> volumes;
        public ObservableCollection<DiskInfo> Disks { get => disks; set => disks = value; }
        public ObservableCollection<Volume> Volumes { get => volumes; set => volumes = value; }
    }
    public class DiskOnlineMsg
    {
        private string disk_id;
        public string Disk_id { get => disk_id; set => disk_id = value; }
    }
    public class DiskReturnResult<T>
    {
        /// <summary>
        /// Cmd and Code are plain numbers set by whoever fills the result. Data stays default(T)
        /// until it is set, which is null for reference payloads.
        /// </summary>
        sbyte cmd;
        int code;
        string msg;
        T data;
        public sbyte Cmd { get => cmd; set => cmd = value; }
        public int Code { get => code; set => code = value; }
        public string Msg { get => msg; set => msg = value; }
        public T Data { get => data; set => data = value; }
    }

    public class FormatMsg : CommonMsg
    {
        bool is_quick;

        public bool Is_quick { get => is_quick; set => is_quick = value; }
    }

    public class ISODeviceInfo
    {
        /// <summary>
        /// The four lists and Count are separate fields. Nothing here ties their lengths to each
        /// other or to Count, so a reader must not assume they agree unless the code that fills
        /// them makes them agree.
        /// </summary>
        List<string> display_names;
        List<string> names;
        List<int> device_nums;
        List<string> device_ids;
        int count;

        public List<string> Display_names { get => display_names; set => display_names = value; }
        public List<string> Names { get => names; set => names = value; }
        public List<int> Device_nums { get => device_nums; set => device_nums = value; }
        public List<string> DeviceId { get => device_ids; set => device_ids = value; }
        public int Count { get => count; set => count = value; }
    }


    public class InitDiskTypeMsg
    {
        private string disk_id;
        private bool is_mbr;
        public string Disk_id { get => disk_id; set => disk_id = value; }
        public bool Is_mbr { get => is_mbr; set => is_mbr = value; }
    }

    public class MergeMsg : CommonMsg
    {
        /// <summary>
        /// Both partition references are null until set, since the class assigns no defaults.
        /// </summary>
        PartitionInfo merget_volume_info_old;
        PartitionInfo lastPartInfo;

        public PartitionInfo Merget_volume_info_old { get => merget_volume_info_old; set => merget_volume_info_old = value; }
        public PartitionInfo last_part_info { get => lastPartInfo; set => lastPartInfo = value; }
    }
    public class PartitionAnalysMsg
    {
        private string volume_id;
        private long block_count;
        /// <summary>
        /// Until it is assigned this holds the zero value of FileSystemType.
        /// </summary>
        private FileSystemType filesystemType;

        public string Volume_id { get => volume_id; set => volume_id = value; }
        public long Block_count { get => block_count; set => block_count = value; }
        public FileSystemType filesystem_type { get => filesystemType; set => filesystemType = value; }

    }
    public class PartitionCloneMsg
    {
        /// <summary>
        /// Source and target are described separately by disk id, partition id and start offset.
        /// Only the target carries a length, and it is held as a double, as in DataParseMsg.
        /// </summary>
        string source_disk_id;
        string source_partition_id;
        long source_start_offset;

        string target_disk_id;
        string target_partition_id;
        long target_start_offset;
        double target_part_length;
        bool is_exsiting;
        bool is_mainpartition;

        public string Source_disk_id { get => source_disk_id; set => source_disk_id = value; }
        public string Source_partition_id { get => source_partition_id; set => source_partition_id = value; }
        public long Source_start_offset { get => source_start_offset; set => source_start_offset = value; }
        public string Target_disk_id { get => target_disk_id; set => target_disk_id = value; }
        public string Target_partition_id { get => target_partition_id; set => target_partition_id = value; }
        public long Target_start_offset { get => target_start_offset; set => target_start_offset = value; }
        public double Target_part_length { get => target_part_length; set => target_part_length = value; }
        public bool Is_exsiting { get => is_exsiting; set => is_exsiting = value; }
        public bool Is_mainpartition { get => is_mainpartition; set => is_mainpartition = value; }
    }

    public class PartitionInfoMethod
    {
        sbyte cmd;
        PartitionInfo volume_info;
        public sbyte Cmd { get => cmd; set => cmd = value; }
        public PartitionInfo Volume_info { get => volume_info; set => volume_info = value; }
    }

    /// <summary>
    /// The envelope pairs a PipeCommand with a payload of any type; Data is default(T) until set.
    /// </summary>
    public class PipeMsg<T>
    {
        PipeCommand cmd;
        T data;
        public PipeCommand Cmd { get => cmd; set => cmd = value; }
        public T Data { get => data; set => data = value; }
    }
    /// <summary>
    /// This has the same shape as PipeReturnResult&lt;T&gt;, but the error is exposed as Code
    /// rather than Error_code, so code that reads one of them cannot read the other by the same
    /// property name.
    /// </summary>
    public class PipeRepairReturnResult<T> : PipeMsg<T>
    {
        ErrorCode code;
        public ErrorCode Code { get => code; set => code = value; }
    }

    public class PipeReturnResult<T> : PipeMsg<T>
    {
        /// <summary>
        /// Until it is set this holds the zero value of ErrorCode.
        /// </summary>
        ErrorCode error_code;
        public ErrorCode Error_code { get => error_code; set => error_code = value; }
    }
}
