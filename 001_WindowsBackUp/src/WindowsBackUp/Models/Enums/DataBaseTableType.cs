/*
 * Identifies one of six database tables, numbered 0 to 5, from backup tasks through to task logs.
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
    }
}
