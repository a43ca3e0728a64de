using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PageInvokeParameter
{
    /// <summary>
    /// 镜像文件管理界面参数实体
    /// </summary>
    public class ArchiveManageInovkeParameter
    {
        /// <summary>
        /// 镜像文件管理页面调用类型
        /// </summary>
        public ArchiveManageInovkeType PageInovkeType { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long Task_ID { get; set; }

        /// <summary>
        /// 镜像ID，仅在恢复时有效
        /// </summary>
        public long Archive_ID { get; set; }
    }
}
