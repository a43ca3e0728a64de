using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 基础库通信消息交互类
    /// 针对非磁盘备份服务模块进行通信
    /// </summary>
    public class BaseLibCommunicationSendInfo<T>
    {
        /// <summary>
        /// 操作类别
        /// </summary>
        [DataMember(Name = "request_cmd")]
        public int Request_cmd { get; set; }

        /// <summary>
        /// 控制动作
        /// </summary>
        [DataMember(Name = "control_cmd")]
        public ControlAction2 Control_cmd { get; set; }

        /// <summary>
        /// 模块 ID
        /// </summary>
        [DataMember(Name = "module_id")]
        public BackupScenario Module_id { get; set; }

        /// <summary>
        /// 数据是否为空
        /// </summary>
        [DataMember(Name = "has_data")]
        public bool Has_data { get; set; }

        /// <summary>
        /// 扳机控制操作
        /// 不参与序列化
        /// </summary>
        [IgnoreDataMember]
        public int Trigger_control { get; set; }

        /// <summary>
        /// 数据长度
        /// </summary>
        [DataMember(Name = "data_size")]
        public long Data_size { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public T Data { get; set; }
    }
}
