/*
 * Log entry kinds numbered 1 to 8, covering task creation, backup and restore outcomes, archive
 * deletion results and user imports; zero has no name.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackupLogType : int
    {
        CreateBackupTask = 1,
        ExecuteBackupTaskSuccess = 2,
        ExecuteBackupTaskFailed = 3,
        ExecuteRestoreTaskSuccess = 4,
        ExecuteRestoreTaskFailed = 5,
        DeleteBackupSuccessDoccument = 6,
        DeleteBackupFailDoccument = 7,
        UserImport = 8,
    }
}
