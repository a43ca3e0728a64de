/// <summary>
/// Fixed log texts of the backup task list.
/// </summary>
public static class Consts
{
    public static class LangModel
    {
        public static class Backup
        {
            public const string SystemInfo = "系统信息";
            public const string Task = "任务";
            public const string BackupAgain = "重新备份";
            public const string PleaseFirstDeleteTaskAndReExecute = "任务{0}（{1}）正在执行，请先删除该任务后再重新执行";
            public const string SubmitResumeTaskSucceeded = "提交继续任务{0}成功";
            public const string SubmitResumeTaskFailed = "提交继续任务{0}失败";
            public const string ThisTaskCanNotBeProcessed = "任务{0}当前状态{1}，无法处理";
            public const string SoftDeleteBackupTaskAsync = "删除备份任务{0}";
            public const string SoftDeleteBackupTaskFailed = "删除备份任务{0}失败";
            public const string DeleteTaskFailed = "删除任务失败：";
            public const string ReBackupTaskFailed = "重新备份任务失败";
            public const string BackupStartService = "启动备份服务";
            public const string Succeeded = "成功";
            public const string Failed = "失败";
            public const string IsBaseLibraryStarted = "备份服务已启动";
            public const string StartServiceFailed = "启动备份服务异常：";
        }
    }
}
