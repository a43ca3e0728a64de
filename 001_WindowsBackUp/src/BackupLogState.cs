/// <summary>
/// Stage of a reply from the base library; Finish marks the last one.
/// </summary>
public enum BackupLogState : int
{
    Start = 0,
    Running = 1,
    Finish = 2,
}
