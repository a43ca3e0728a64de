using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 发送管道预览信息
    /// </summary>
    public class DiskPreviewPipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get { return backup_file_path; }
            set { backup_file_path = value; }
        }
        /// <summary>
        /// The whole preview request is this single path, sent under the backup_file_path wire
        /// name.
        /// </summary>
        private string backup_file_path;
    }
}
