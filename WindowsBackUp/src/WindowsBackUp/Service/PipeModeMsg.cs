using System.Collections.Generic;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// Envelope for every pipe message: Cmd selects the job and Data carries its payload.
    /// </summary>
    public class PipeMsg<T>
    {
        public PipeCommand Cmd { get; set; }
        public T Data { get; set; }

    }

    public class PipeReturnResult<T> : PipeMsg<T>
    {
        public ErrorCode Error_code { get; set; }
    }
    public class PipeRepairReturnResult<T> : PipeMsg<T>
    {
        /// <summary>
        /// This error field is named Code, not Error_code as in PipeReturnResult. A reader that
        /// goes by member name cannot treat the two results alike.
        /// </summary>
        public ErrorCode Code { get; set; }
    }

    public class StartBurnMsg
    {
        /// <summary>
        /// Unset ints stay 0, so an unset device number reads as device 0 rather than as missing.
        /// </summary>
        private int device_num;
        //刻录目标U盘
        private string image_path;//os.wim文件路径
        private int boot_type = 3; //默认刻录引导类型UEFI+MBR
        private int partition_type;
        private int target_type;
        /// <summary>
        /// A new message defaults to boot type 3, file system type 1 and cluster size 32768, unless
        /// the sender overwrites them.
        /// </summary>
        private int fs_type = 1;
        private int cluster_size = 32768;
    
        public StartBurnMsg()
        {


        }
        public int Device_num { get => device_num; set => device_num = value; }
        public string Image_path { get => image_path; set => image_path = value; }
        public int Boot_type { get => boot_type; set => boot_type = value; }
        public int Patition_type { get => partition_type; set => partition_type = value; }
        public int Target_type { get => target_type; set => target_type = value; }
        public int Fs_type { get => fs_type; set => fs_type = value; }
        public int Cluster_size { get => cluster_size; set => cluster_size = value; }
    }

    public class StartMigrateMsg
    {
        private string source_disk_id;
        private string target_disk_id;
        private double source_compress_size;
        private bool is_win7;
        private bool is_os64;
        private PartitionTableType source_disk_type;

        public string Source_disk_id { get => source_disk_id; set => source_disk_id = value; }
        public string Target_disk_id { get => target_disk_id; set => target_disk_id = value; }
        public double Source_compress_size { get => source_compress_size; set => source_compress_size = value; }
        public bool Is_win7 { get => is_win7; set => is_win7 = value; }
        public bool Is_os64 { get => is_os64; set => is_os64 = value; }
        public PartitionTableType Source_disk_type { get => source_disk_type; set => source_disk_type = value; }
    }

    public class ResizeMsg
    {
        private List<RevisePartInfo> resizeParts;
        /// <summary>
        /// Old and new disk layouts travel together so the receiver can compare the state before
        /// and after the resize.
        /// </summary>
        private DiskInfo disk_info_old;
        private DiskInfo disk_info_new;
        /// <summary>
        /// The list is null until assigned, so a receiver should expect null as well as an empty
        /// list.
        /// </summary>
        public List<RevisePartInfo> resize_parts { get => resizeParts; set => resizeParts = value; }
        public DiskInfo Disk_info_old { get => disk_info_old; set => disk_info_old = value; }
        public DiskInfo Disk_info_new { get => disk_info_new; set => disk_info_new = value; }
    }
    public class ScanPartFileMsg
    {
        private FileSystemType source_type;
        private FileSystemType target_type;
        private string partition_id;
        private double target_total_size;
        private string partLetter;

        public FileSystemType Source_type { get => source_type; set => source_type = value; }
        public FileSystemType Target_type { get => target_type; set => target_type = value; }
        public string Partition_id { get => partition_id; set => partition_id = value; }
        public double Target_total_size { get => target_total_size; set => target_total_size = value; }
        /// <summary>
        /// Public name letter maps to the partLetter field.
        /// </summary>
        public string letter { get => partLetter; set => partLetter = value; }
    }

    public class ResizeExtendMsg
    {
        /// <summary>
        /// Only partition ids are sent here; sizes and offsets come from the two disk layouts
        /// below.
        /// </summary>
        private List<string> revise_part_ids;
        private DiskInfo disk_info_old;
        private DiskInfo disk_info_new;

        public List<string> Revise_part_ids { get => revise_part_ids; set => revise_part_ids = value; }
        public DiskInfo Disk_info_old { get => disk_info_old; set => disk_info_old = value; }
        public DiskInfo Disk_info_new { get => disk_info_new; set => disk_info_new = value; }
    }


    public class PrimaryConvertLogicalMsg
    {

        private string disk_id;
        //转换逻辑分区后所在分区
        private PartitionInfo last_part_info;
        /// <summary>
        /// 主分区转逻辑分区，目标分区
        /// </summary>
        private PartitionInfo target_part_info;
        private PartitionInfo target_part_info_new;

        public string Disk_id { get => disk_id; set => disk_id = value; }
        public PartitionInfo Last_part_info { get => last_part_info; set => last_part_info = value; }
        public PartitionInfo Target_part_info { get => target_part_info; set => target_part_info = value; }
        public PartitionInfo Target_part_info_new { get => target_part_info_new; set => target_part_info_new = value; }
    }

    public class RevisePartInfo
    {
        private string volume_id;
        private FileSystemType filesys_type;
        /// <summary>
        /// Offsets are long but sizes are double, so start plus size gives a double. For example,
        /// 1048576 + 2.5e9 must be cast back to long, which drops any fraction.
        /// </summary>
        private long source_start_offset;
        private double source_part_size;
        private long target_start_offset;
        private double target_part_size;
        private string target_part_letter;
        private string target_part_label;
        private bool isSetVmemory;
        private bool isCurrProgress;
        public string Volume_id { get => volume_id; set => volume_id = value; }
        public FileSystemType Filesys_type { get => filesys_type; set => filesys_type = value; }
        public long Source_start_offset { get => source_start_offset; set => source_start_offset = value; }
        public double Source_part_size { get => source_part_size; set => source_part_size = value; }
        public long Target_start_offset { get => target_start_offset; set => target_start_offset = value; }
        public double Target_part_size { get => target_part_size; set => target_part_size = value; }
        public string Target_part_letter { get => target_part_letter; set => target_part_letter = value; }
        public string Target_part_label { get => target_part_label; set => target_part_label = value; }
        public bool Is_Set_Vmemory { get => isSetVmemory; set => isSetVmemory = value; }
        public bool IsCurrProgress { get => isCurrProgress; set => isCurrProgress = value; }
    }
    public class ResizeReturnInfo
    {
        /// <summary>
        /// If never set, this holds the enum's zero value, which does not by itself mean a failure.
        /// </summary>
        private FileSystemType failedFs;

        public FileSystemType failed_fs { get => failedFs; set => failedFs = value; }
    }

    public class SetStartDiskMsg
    {
        private string target_part_letter;
        private string target_bootpart_letter;
        private string target_bootpart_id;
        private string target_esp_id;
        /// <summary>
        /// The int default 0 also names a real disk, so this must be set before sending.
        /// </summary>
        private int target_disk_index;
        private string source_part_letter;
        private bool is_win7;
        private bool is_mbr;

        public string Target_part_letter { get => target_part_letter; set => target_part_letter = value; }
        public string Target_bootpart_letter { get => target_bootpart_letter; set => target_bootpart_letter = value; }
        public string Target_bootpart_id { get => target_bootpart_id; set => target_bootpart_id = value; }
        public string Target_esp_id { get => target_esp_id; set => target_esp_id = value; }
        public int Target_disk_index { get => target_disk_index; set => target_disk_index = value; }
        public string Source_part_letter { get => source_part_letter; set => source_part_letter = value; }
        public bool Is_win7 { get => is_win7; set => is_win7 = value; }
        public bool Is_mbr { get => is_mbr; set => is_mbr = value; }
    }
}
