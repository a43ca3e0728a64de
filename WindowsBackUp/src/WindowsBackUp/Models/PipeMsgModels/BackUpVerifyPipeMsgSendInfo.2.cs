using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 备份验证管道发送协议
	/// </summary>
	public class BackUpVerifyPipeMsgSendInfo
	{
		//备份文件路径
		private string _backup_file_path;

		/// <summary>
		/// The image path is the only field sent for a verify request.
		/// </summary>
		[DataMember(Name = "backup_file_path")]
		public string Backup_file_path
		{
			get { return _backup_file_path; }
			set { _backup_file_path = value; }
		}
	}
}
