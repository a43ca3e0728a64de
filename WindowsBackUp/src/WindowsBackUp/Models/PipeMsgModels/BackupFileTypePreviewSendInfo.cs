using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 查看镜像文件类型预览-发送消息
    /// </summary>
    public class BackupFileTypePreviewSendInfo
    {
        /// <summary>
        /// 镜像文件路径
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get; set; }
    }
}
