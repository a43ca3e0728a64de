using System.Collections.Generic;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 备份磁盘信息
    /// </summary>
    public class BackDiskInfo
    {
        /// <summary>
        /// 磁盘路径
        /// </summary>
        [DataMember(Name = "disk_path")]
        public string Disk_path { get; set; }

        /// <summary>
        /// 扇区大小
        /// </summary>
        [DataMember(Name = "sector_size")]
        public ulong Sector_size { get; set; }

        /// <summary>
        /// 所占据字节大小
        /// </summary>
        [DataMember(Name = "total_bytes")]
        public long Total_bytes { get; set; }

        /// <summary>
        /// 分区表类型
        /// </summary>
        [DataMember(Name = "dpt_type")]
        public PartitionTableType Dpt_type { get; set; }

        /// <summary>
        /// 磁盘名
        /// </summary>
        [DataMember(Name = "disk_name")]
        public string Disk_name { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [DataMember(Name = "vendor")]
        public string Vendor { get; set; }

        /// <summary>
        /// 磁盘序列号
        /// </summary>
        [DataMember(Name = "serial_number")]
        public string Serial_number { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [DataMember(Name = "model")]
        public string Model { get; set; }

        /// <summary>
        /// uuid
        /// </summary>
        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// MBR分区标志签名为0x55AA，GPT分区为0
        /// </summary>
        [DataMember(Name = "signature")]
        public string Signature { get; set; }

        /// <summary>
        /// 磁盘下所属分区信息
        /// </summary>
        [DataMember(Name = "part_infos")]
        public List<BackPartitionInfo> Part_infos { get; set; }
    }
}
