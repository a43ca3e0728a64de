/// <summary>
/// Threshold of BackupTask.TaskStatus: every status from Executefail up is a failed run
/// (see BackupTaskStatus).
/// </summary>
public enum TaskExecuteStatus : int
{
    Executefail = 3,
}
