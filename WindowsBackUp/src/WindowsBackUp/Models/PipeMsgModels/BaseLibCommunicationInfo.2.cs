using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 和支持库通信用的结构体
    /// </summary>
    /// <typeparam name="T"></typeparam>
	public class BaseLibCommunicationInfo<T>
	{
		//模块id
		private TaskKind _module_id;
		//任务命令
		private int _request_cmd;
		//状态
		private ExecutionPhase _status;
		//错误码
		private ErrorCode _error_code;
		//数据类型
		private int _data_type;
		//数据大小
		private int _data_size;
		//数据
		private T _data;


		/// <summary>
		/// Envelope carrying both status and payload. Enum fields that are never set go out as
		/// their zero value.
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

		[DataMember(Name = "status")]
		public ExecutionPhase Status
		{
			get { return _status; }
			set { _status = value; }
		}

		[DataMember(Name = "error_code")]
		public ErrorCode Error_code
		{
			get { return _error_code; }
			set { _error_code = value; }
		}

		[DataMember(Name = "data_type")]
		public int Data_type
        {
			get { return _data_type; }
			set { _data_type = value; }
		}

		/// <summary>
		/// An int here, unlike the long Data_size in BaseLibCommunicationSendInfo.
		/// </summary>
		[DataMember(Name = "data_size")]
		public int Data_size
        {
			get { return _data_size; }
			set { _data_size = value; }
		}

		/// <summary>
		/// Holds default(T), which is null for reference types, until it is set.
		/// </summary>
		[DataMember(Name = "data")]
		public T Data
        {
			get { return _data; }
			set { _data = value; }
		}
	}
}
