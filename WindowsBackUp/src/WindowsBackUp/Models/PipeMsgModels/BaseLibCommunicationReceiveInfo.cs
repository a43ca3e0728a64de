using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 写后台服务接口检查是否存在Agent端时的接受消息载体,Not Generic
    /// </summary>
    public class BaseLibCommunicationReceiveInfo
    {
        /// <summary>
        /// 类型 ID
        /// </summary>
        [DataMember(Name = "module_id")]
        public BackupScenario Module_id { get; set; }

        /// <summary>
        /// 操作类别
        /// </summary>
        [DataMember(Name = "request_cmd")]
        public int Request_cmd { get; set; }

        /// <summary>
        /// 请求的错误码
        /// </summary>
        [DataMember(Name = "error_code")]
        public ErrorCode Error_code { get; set; }
    }
}
