namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Starts at 1, so a default 0 matches none of the invoke sources.
    /// </summary>
    public enum SystemRestoreInvokeType
    {
        //来自备份主页（备份任务，备份归档）
        NullValueInvoke = 1,

        //来自备份任务
        BackupTaskInvoke = 2,

        //来自备份归档
        BackupArchiveInvoke = 3,

        //来自导入镜像
        ImportInvoke = 4,
    }
}
