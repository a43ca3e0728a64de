namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// CreateBackup is 0, and TaskList, on the same line, is implicitly 1.
    /// </summary>
    public enum SystemBackupViewType
    {
        CreateBackup = 0,TaskList
    }
}
