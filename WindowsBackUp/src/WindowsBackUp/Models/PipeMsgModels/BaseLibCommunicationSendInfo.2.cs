using WindowsBackUp.Models.Enums;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 和支持库通信用的request结构体
    /// </summary>
    /// <typeparam name="T"></typeparam>
	public class BaseLibCommunicationSendInfo<T>
	{

		//任务命令
		private int _request_cmd;
		//控制命令
		private ControlCommand _control_cmd;
        //模块id
        private BackupScenario _module_id;
		//是否包含data
		private bool _has_data;
		//是否触发控制
		private int _trigger_control;
		//后面数据的大小
		private long _data_size;
		//data结构体
		private T _data;

		/// <summary>
		/// A plain int, so no enum checks its value. Control_cmd carries the control kind
		/// separately.
		/// </summary>
		[DataMember(Name = "request_cmd")]
		public int Request_cmd
		{
			get { return _request_cmd; }
			set { _request_cmd = value; }
		}

		[DataMember(Name = "control_cmd")]
		public ControlCommand Control_cmd
		{
			get { return _control_cmd; }
			set { _control_cmd = value; }
		}

        [DataMember(Name = "module_id")]
        public BackupScenario Module_id
        {
            get { return _module_id; }
            set { _module_id = value; }
        }

        /// <summary>
        /// Has_data, Data_size and Data are set independently and nothing here keeps them
        /// consistent. Callers set all three together.
        /// </summary>
        [DataMember(Name = "has_data")]
		public bool Has_data
		{
			get { return _has_data; }
			set { _has_data = value; }
		}

		[DataMember(Name = "trigger_control")]
		public int Trigger_control
		{
			get { return _trigger_control; }
			set { _trigger_control = value; }
		}

		/// <summary>
		/// Held as long, so a payload size beyond int.MaxValue bytes can be described.
		/// </summary>
		[DataMember(Name = "data_size")]
		public long Data_size
		{
			get { return _data_size; }
			set { _data_size = value; }
		}

		[DataMember(Name = "data")]
		public T Data
		{
			get { return _data; }
			set { _data = value; }
		}
	}
}
