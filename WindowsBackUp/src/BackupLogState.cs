/// <summary>
/// State texts written into a backup log record; Finish marks an import that has finished.
/// </summary>
public static class BackupLogState
{
    public const string Finish = "Finish";
}
