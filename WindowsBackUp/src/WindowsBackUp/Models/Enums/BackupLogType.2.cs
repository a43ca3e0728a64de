namespace WindowsBackUp.Models.Enums
{
    public enum BackupLogType
	{
        /// <summary>
        /// Starts at 1, so 0 is unnamed. UserImport is 8.
        /// </summary>
        CreateBackupTask = 1,
        ExecuteBackupTaskSuccess,
        ExecuteBackupTaskFailed,
        ExecuteRestoreTaskSuccess,
        ExecuteRestoreTaskFailed,
        DeleteBackupSuccessDoccument,
        DeleteBackupFailDoccument,
        UserImport
    }
}
