/*
 * Identifies one of the database tables, numbered 0 to 13: the six first tables, then the tables
 * the data access helper reads and writes, and last the plan and clear-path tables the service shares.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum DataBaseTableType : int
    {
        BackupTask = 0,
        SuccessDocument = 1,
        BackupSystemTaskInfo = 2,
        BackUpFileTaskInfo = 3,
        BackupDiskOrPartInfo = 4,
        BackupTaskLogInfo = 5,
        BackupTaskTable = 6,
        BackupSuccessDocumentsTable = 7,
        BackupSystemTaskInfoTable = 8,
        BackupFileTaskInfoTable = 9,
        BackupDiskTaskInfoTable = 10,
        BackupTaskLogTable = 11,
        TaskExecutePlan = 12,
        AutoClearPathInfo = 13,
    }
}
