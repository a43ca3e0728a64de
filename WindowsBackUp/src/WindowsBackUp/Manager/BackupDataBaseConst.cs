namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份数据库的表名、列名与语句（表由 SqliteWalDatabaseManager 首次使用时创建）
    /// </summary>
    public static class BackupDataBaseConst
    {
        public static class SQL
        {
            public const string TableBackupTask = "BackupTaskTable";
            public const string TableBackupSystemTaskInfo = "BackupSystemTaskInfoTable";
            public const string TableBackupFileTaskInfo = "BackupFileTaskInfoTable";
            public const string TableBackupSuccessDocuments = "BackupSuccessDocumentsTable";
            public const string TableAutoClearPath = "auto_clear_pathinfo";

            public const string ColumnTaskId = "TaskId";
            public const string ColumnTaskName = "TaskName";
            public const string ColumnTaskType = "TaskType";
            public const string ColumnTotalItemSize = "TotalItemSize";
            public const string ColumnTotalSelectCount = "TotalSelectCount";
            public const string ColumnTargetDirPath = "TargetDirPath";
            public const string ColumnWindowsVersion = "WindowsVersion";
            public const string ColumnIsOnlyCheckSystem = "IsOnlyCheckSystem";
            public const string ColumnBackupMsgSendInfo = "BackupMsgSendInfo";

            public const string SelectTaskById = "SELECT * FROM " + TableBackupTask + " WHERE " + ColumnTaskId + " = @TaskId";

            // TaskType holds BackupType: 1 disk, 2 files, 3 system.
            public const string CountAllTasks = "SELECT COUNT(*) FROM " + TableBackupTask;
            public const string CountSystemTasks = CountAllTasks + " WHERE " + ColumnTaskType + " = 3";
            public const string CountFileTasks = CountAllTasks + " WHERE " + ColumnTaskType + " = 2";
            public const string CountDiskTasks = CountAllTasks + " WHERE " + ColumnTaskType + " = 1";

            public const string IsExistSystemTask = "SELECT Id FROM " + TableBackupSystemTaskInfo + " WHERE " + ColumnTaskId + " = @TaskId";
            public const string SelectFIleTasksByTaskId = "SELECT * FROM " + TableBackupFileTaskInfo + " WHERE " + ColumnTaskId + " = @TaskId";
            public const string SelectSuccessDocumentsByTaskId = "SELECT * FROM " + TableBackupSuccessDocuments + " WHERE " + ColumnTaskId + " = @TaskId ORDER BY SuccessTime DESC";

            // Pending paths: not yet cleared (clear_states = @IsClean, 0) and still enabled (is_deleted is not @IsEnable, 1).
            public const string SelectBackupPathsPathToClean = "SELECT * FROM " + TableAutoClearPath + " WHERE clear_states = @IsClean AND is_deleted <> @IsEnable";
        }
    }
}
