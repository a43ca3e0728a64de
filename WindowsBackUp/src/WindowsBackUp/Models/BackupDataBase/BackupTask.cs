using System.Threading.Tasks;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 备份任务
    /// </summary>
    public class BackupTask
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }
        /// <summary>
        /// 任务类型 ： 文档备份 磁盘备份 系统备份
        /// </summary>
        public BackupType TaskType { get; set; }
        /// <summary>
        /// 备份任务类型 0 自动 1 手动
        /// </summary>
        public int TaskStatus { get; set; }
        /// <summary>
        /// 备份文件格式化保存的目标路径(2019/01/15-15:46:30 000.zip)
        /// </summary>
        public string FileSavePath { get; set; }
        /// <summary>
        /// 最后一次备份的时间---毫秒级
        /// </summary>
        public long LastSuccessTime { get; set; } = 0;
        /// <summary>
        /// 创建时间---毫秒级
        /// </summary>
        public long CreateTime { get; set; } = 0;
        /// <summary>
        /// 进行磁盘备份时，保存的数据
        /// </summary>
        public string BackupDiskPartData { get; set; } = string.Empty;
        /// <summary>
        /// 是否已经删除  0：未删除 1：已删除 ；默认为0
        /// </summary>
        public int IsDeleted { get; set; } = 0;
        /// <summary>
        /// 是否默认任务
        /// </summary>
        public bool IsDeafult { get; set; }
        /// <summary>
        /// 结束时间，未结束时为null
        /// </summary>
        public long? EndTime { get; set; }
    }
}
