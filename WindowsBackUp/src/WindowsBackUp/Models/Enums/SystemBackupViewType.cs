namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 系统备份所有页面类型
    /// </summary>
    public enum SystemBackupViewType
    {
        /// <summary>
        /// 创建备份页面
        /// </summary>
        CreateBackup,
        /// <summary>
        /// 任务列表页面
        /// </summary>
        TaskList
    }
}
