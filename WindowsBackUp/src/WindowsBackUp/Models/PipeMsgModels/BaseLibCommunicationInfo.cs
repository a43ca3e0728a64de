using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 基础库通信消息交互类
    /// </summary>
    public class BaseLibCommunicationInfo<T>
    {
        /// <summary>
        /// 模块 ID
        /// </summary>
        [DataMember(Name = "module_id")]
        public BackupScenario Module_id { get; set; }

        /// <summary>
        /// 操作类别
        /// </summary>
        [DataMember(Name = "request_cmd")]
        public int Request_cmd { get; set; }

        /// <summary>
        /// 操作状态
        /// </summary>
        [DataMember(Name = "status")]
        public ExecutionStage Status { get; set; }

        /// <summary>
        /// 请求的错误码
        /// </summary>
        [DataMember(Name = "error_code")]
        public ErrorCode Error_code { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [DataMember(Name = "data_type")]
        public int Data_type { get; set; }

        /// <summary>
        /// 数据长度
        /// </summary>
        [DataMember(Name = "data_size")]
        public int Data_size { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [DataMember(Name = "data")]
        public T Data { get; set; }
    }
}
