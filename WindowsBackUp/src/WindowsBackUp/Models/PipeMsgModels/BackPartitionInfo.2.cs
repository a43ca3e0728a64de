using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 备份的分区信息
	/// </summary>
	public class BackPartitionInfo
	{
		//是否扇区备份
		private bool _is_sector_backup;
		//分区路径
		private string _volume_path;
		//盘符
		private string _letter;
		//文件系统类型
		private FileSystemType _filesys_type;
        //bitlocker解密状态
        private BitLockerStatus _bitlocker_status;
        //系统引导时的情况
        private int _boot_type;
        //分区起始绝对扇区
        private long _offset;
        //文件系统已用大小
        private long _used_size;
        //分区总大小
        private long _total_size;
        //分区名称
        private string _volume_name;
        //windows版本(仅仅在这个分区探测到系统的情况下存在)
        private string _windows_version = string.Empty;

        [DataMember(Name = "is_sector_backup")]
		public bool Is_sector_backup
		{
			get { return _is_sector_backup; }
			set { _is_sector_backup = value; }
		}

		[DataMember(Name = "volume_path")]
		public string Volume_path
		{
			get { return _volume_path; }
			set { _volume_path = value; }
		}

		[DataMember(Name = "letter")]
		public string Letter
		{
			get { return _letter; }
			set { _letter = value; }
		}

		[DataMember(Name = "filesys_type")]
		public FileSystemType Filesys_type
		{
			get { return _filesys_type; }
			set{   _filesys_type = value;}
		}

		[DataMember(Name = "bitlocker_status")]
		public BitLockerStatus Bitlocker_status
		{
			get { return _bitlocker_status; }
			set { _bitlocker_status = value; }
		}

		[DataMember(Name= "boot_type")]
		public int Boot_type
		{
			get { return _boot_type; }
			set { _boot_type = value; }
		}

		/// <summary>
		/// Counted in sectors, not bytes. Multiply by the disk's Sector_size to get a byte
		/// position.
		/// </summary>
		[DataMember(Name = "offset")]
		public long Offset
		{
			get { return _offset; }
			set { _offset = value; }
		}

		/// <summary>
		/// Used_size and Total_size are long so that volumes over 2 GiB fit.
		/// </summary>
		[DataMember(Name = "used_size")]
		public long Used_size
		{
			get { return _used_size; }
			set { _used_size = value; }
		}

		[DataMember(Name = "total_size")]
		public long Total_size
		{
			get { return _total_size; }
			set { _total_size = value; }
		}

		[DataMember(Name = "volume_name")]
		public string Volume_name
		{
			get { return _volume_name; }
			set { _volume_name = value; }
		}

        /// <summary>
        /// Defaults to empty rather than null, so a partition with no detected system reads as
        /// empty unless a value is set.
        /// </summary>
        [DataMember(Name = "windows_version")]
		public string Windows_version
		{
			get { return _windows_version; }
			set { _windows_version = value; }
		}
	}
	
}
