using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 校验(合并)镜像文件时-发送消息
    /// </summary>
    public class BackUpVerifyPipeMsgSendInfo
    {
        /// <summary>
        /// 镜像文件路径
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get; set; }
    }
}
