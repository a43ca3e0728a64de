namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 界面跳转参数类型，1为空值启动，2为任务启动，3为备份档案启动，4为导入文件启动，5-7为任务、历史、备份结果启动
    /// </summary>
    public enum SystemRestoreInvokeType
    {
        /// <summary>
        /// 空值
        /// </summary>
        NullValueInvoke = 1,

        /// <summary>
        /// 任务点击
        /// </summary>
        BackupTaskInvoke = 2,

        /// <summary>
        /// 备份档案
        /// </summary>
        BackupArchiveInvoke = 3,

        /// <summary>
        /// 导入点击
        /// </summary>
        ImportInvoke = 4,
        TaskInvoke = 5,
        HistoryInvoke = 6,
        BackupResultInvoke = 7,
    }
}
