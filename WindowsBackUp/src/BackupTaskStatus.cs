/// <summary>
/// Stored status of a backup task (BackupTask.TaskStatus, BackupLogModel.BackupPackState):
/// idle, waiting, running, then the three failure kinds.
/// </summary>
public enum BackupTaskStatus : int
{
    Common = 0,
    WaitToExecute = 1,
    Executeing = 2,
    ExecuteFailWithMinusOne = 3,
    ExecuteFailWithOtherInfo = 4,
    ExecuteFailWithVSSError = 5,
}
