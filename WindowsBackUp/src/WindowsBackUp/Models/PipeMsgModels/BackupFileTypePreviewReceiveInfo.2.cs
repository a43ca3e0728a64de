using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 备份文件类型预览接收协议
	/// </summary>
	public class BackupFileTypePreviewReceiveInfo
	{
		//备份文件版本
		private int _backup_version;
		//备份guid
		private string _backup_guid;
		//备份方式
		private BackupType _backup_type;
		//备份文件类型
		private BackUpAttr _backup_attr;
		//备份时间(1970-01-01 00:00:00 UTC 开始到现的秒数)
		private long _backup_time;
		
		/// <summary>
		/// A plain int, so nothing here limits which versions are accepted.
		/// </summary>
		[DataMember(Name = "backup_version")]
		public int Backup_version
		{
			get { return _backup_version; }
			set { _backup_version = value; }
		}

		[DataMember(Name = "backup_guid")]
		public string Backup_guid
		{
			get { return _backup_guid; }
			set { _backup_guid = value; }
		}

		[DataMember(Name = "backup_type")]
		public BackupType Backup_type
		{
			get { return _backup_type; }
			set { _backup_type = value; }
		}

		[DataMember(Name = "backup_attr")]
		public BackUpAttr Backup_attr
		{
			get { return _backup_attr; }
			set { _backup_attr = value; }
		}

		/// <summary>
		/// Whole seconds since the Unix epoch in UTC, so 86400 is one day after it. Held as long so
		/// that times past the 32-bit limit still fit.
		/// </summary>
		[DataMember(Name = "backup_time")]
		public long Backup_time
		{
			get { return _backup_time; }
			set { _backup_time = value; }
		}
	}
	
}
