using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 查看镜像文件类型预览-接收消息
    /// </summary>
    public class BackupFileTypePreviewReceiveInfo
    {
        /// <summary>
        /// 返回检查的镜像文件版本
        /// </summary>
        [DataMember(Name = "backup_version")]
        public int Backup_version { get; set; }

        /// <summary>
        /// 返回检查的镜像文件GUID,一个计划下的镜像文件对它的存储应该都是一样的，应当计划为单位区分镜像文件集合
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid { get; set; }

        /// <summary>
        /// 备份类型
        /// </summary>
        [DataMember(Name = "backup_type")]
        public BackupType Backup_type { get; set; }

        /// <summary>
        /// 镜像文件属性，完整,增量或者差异
        /// </summary>
        [DataMember(Name = "backup_attr")]
        public BackUpAttr Backup_attr { get; set; }

        /// <summary>
        /// 备份时间
        /// </summary>
        [DataMember(Name = "backup_time")]
        public long Backup_time { get; set; }
    }
}
