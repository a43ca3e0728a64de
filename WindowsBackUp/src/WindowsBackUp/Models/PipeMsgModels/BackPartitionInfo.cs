/*
 * Describes one partition of a disk for messages exchanged with the backup engine, and a disk's
 * Part_infos list holds these entries. Each property is sent under the snake_case name in its
 * DataMember attribute, so renaming a C# property leaves the wire format unchanged. Offset,
 * Used_size and Total_size are plain byte counts, while file system, BitLocker state and boot type
 * are carried as enum or integer codes.
 */
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 备份分区信息
    /// </summary>
    public class BackPartitionInfo
    {
        /// <summary>
        /// 是否为扇区备份
        /// 在libbackup_desktop.dll(基础库)中我们称分区为volume，这个是底层需要的标识
        /// 在UI中,我们将使用List区分，因此此标识无须使用
        /// </summary>
        [DataMember(Name = "is_sector_backup")]
        public bool Is_sector_backup { get; set; }

        /// <summary>
        /// 分区的路径
        /// </summary>
        [DataMember(Name = "volume_path")]
        public string Volume_path { get; set; }

        /// <summary>
        /// 分区盘符
        /// </summary>
        [DataMember(Name = "letter")]
        public string Letter { get; set; }

        /// <summary>
        /// 文件系统类型
        /// </summary>
        [DataMember(Name = "filesys_type")]
        public FileSystemType Filesys_type { get; set; }

        /// <summary>
        /// BitLocker锁状态
        /// </summary>
        [DataMember(Name = "bitlocker_status")]
        public BitLockerStatus Bitlocker_status { get; set; }

        /// <summary>
        /// 引导类型
        /// </summary>
        [DataMember(Name = "boot_type")]
        public int Boot_type { get; set; }

        /// <summary>
        /// 分区偏移地址
        /// </summary>
        [DataMember(Name = "offset")]
        public long Offset { get; set; }
        
        /// <summary>
        /// 已使用空间大小，单位为bytes
        /// </summary>
        [DataMember(Name = "used_size")]
        public long Used_size { get; set; }

        /// <summary>
        /// 分区总大小，单位为bytes
        /// </summary>
        [DataMember(Name = "total_size")]
        public long Total_size { get; set; }

        /// <summary>
        /// 卷名
        /// </summary>
        [DataMember(Name = "volume_name")]
        public string Volume_name { get; set; }

        /// <summary>
        /// Windows系统版本号
        /// 例如win10一代为 win10_gen1,win7为win7,其它系统则如linux为linux
        /// </summary>
        private string _windows_version = string.Empty;
        /// <summary>
        /// The backing field starts as an empty string, so a partition built in code and never
        /// assigned a version reports empty text rather than null.
        /// </summary>
        [DataMember(Name = "windows_version")]
        public string Windows_version
        {
            get { return _windows_version; }
            // Any value is stored unchanged, so assigning null replaces the empty default.
            set { _windows_version = value; }
        }
    }
}
