namespace WindowsBackUp.Models
{
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// 自定义对话框结果实体
    /// </summary>
    public class CustomDialogResult
    {
        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool DialogResult { get; set; }

        /// <summary>
        /// 导入备份硬盘、导入备份文档类型
        /// </summary>
        public BackupType Import_BackUp_Type { get; set; } = BackupType.Disk;

        /// <summary>
        /// 解析任务得到的数据
        /// </summary>
        public object ParseData { get; set; } = string.Empty;
    }
}
