using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 备份镜像类型预览发送协议
	/// </summary>
	public class BackupFileTypePreviewSendInfo
	{
		//备份文件路径
		private string _backup_file_path;

		/// <summary>
		/// Path of the image whose type is previewed. It is the only field sent.
		/// </summary>
		[DataMember(Name = "backup_file_path")]
		public string Backup_file_path
		{
			get { return _backup_file_path; }
			set { _backup_file_path = value; }
		}
	}
}
