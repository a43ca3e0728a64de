/// <summary>
/// Filter for task lists: all, user imports, backups or restores; All is zero.
/// </summary>
public enum TaskFilter : int
{
    All = 0,
    UserImport = 1,
    Backup = 2,
    Restore = 3,
    AllTaskLog = 4,
    DeleteTaskLog = 5,
    LogInformation = 6,
}
