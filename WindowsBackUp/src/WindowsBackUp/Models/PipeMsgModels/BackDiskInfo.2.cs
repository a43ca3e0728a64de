using WindowsBackUp.Models.Enums;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 备份磁盘信息
	/// </summary>
	public class BackDiskInfo
	{
		//磁盘路径
		private string _disk_path;
        //扇区大小
        private int _sector_size;
        //磁盘总大小
        private long _total_bytes;
        //磁盘分区表类型
        private PartitionTableType _dpt_type;
        //磁盘名称
        private string _disk_name;
        //厂商
        private string _vendor;
        //序列号
        private string _serial_number;
        //型号
        private string _model;
        //磁盘uuid
        private string _uuid;
        //签名
        private uint _signature;
        //包含的分区
        private List<BackPartitionInfo> _part_infos;

        /// <summary>
        /// Keep each DataMember name equal to the key the engine uses for that field.
        /// </summary>
        [DataMember(Name = "disk_path")]
        public string Disk_path
        {
            get { return _disk_path; }
            set
            {
                _disk_path = value;
            }
        }

        /// <summary>
        /// Bytes per sector. A sector count times this gives bytes: a partition Offset of 2048 on a
        /// 512-byte disk starts at byte 1,048,576.
        /// </summary>
        [DataMember(Name = "sector_size")]
        public int Sector_size
        {
            get { return _sector_size; }
            set
            {
                _sector_size = value;
            }
        }

        /// <summary>
        /// Held as long because disk sizes pass the int limit of about 2 GiB.
        /// </summary>
        [DataMember(Name = "total_bytes")]
        public long Total_bytes
        {
            get { return _total_bytes; }
            set { _total_bytes = value; }
        }

        [DataMember(Name = "dpt_type")]
        public PartitionTableType Dpt_type
        {
            get { return _dpt_type; }
            set { _dpt_type = value; }
        }

        [DataMember(Name = "disk_name")]
        public string Disk_name
        {
            get { return _disk_name; }
            set { _disk_name = value;}
        }

        [DataMember(Name = "vendor")]
        public string Vendor
        {
            get { return _vendor; }
            set { _vendor = value; }
        }

        [DataMember(Name = "serial_number")]
        public string Serial_number
        {
            get { return _serial_number; }
            set { _serial_number = value; }
        }

        [DataMember(Name = "model")]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        [DataMember(Name = "uuid")]
        public string Uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        /// <summary>
        /// Unsigned, so a signature with the top bit set stays positive instead of turning
        /// negative.
        /// </summary>
        [DataMember(Name = "signature")]
        public uint Signature
        {
            get { return _signature; }
            set { _signature = value; }
        }

        /// <summary>
        /// Nothing creates this list, so it is null until it is set or filled from a message. Check
        /// it before iterating.
        /// </summary>
        [DataMember(Name = "part_infos")]
        public List<BackPartitionInfo> Part_infos
        {
            get { return _part_infos; }
            set
            {
                _part_infos = value;
            }
        }
    }
}
