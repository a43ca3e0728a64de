using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
	/// <summary>
	/// 和支持库通信用的基本结构体
	/// </summary>
	public class BaseLibCommunicationReceiveInfo
	{
		//模块id
		private TaskKind _module_id;
		//任务命令
		private int _request_cmd;
		//错误码
		private ErrorCode _error_code;

		/// <summary>
		/// Reply header with no status or data field. It holds only module, command and error code.
		/// </summary>
		[DataMember(Name = "module_id")]
		public TaskKind Module_id
        {
			get { return _module_id; }
			set { _module_id = value; }
		}

		[DataMember(Name = "request_cmd")]
		public int Request_cmd
        {
			get { return _request_cmd; }
			set { _request_cmd = value; }
		}

		[DataMember(Name = "error_code")]
		public ErrorCode Error_code
        {
			get { return _error_code; }
			set { _error_code = value; }
		}
	}
}
