namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Files and System share the numbers 2 and 3 with BackupType, but the two enums are distinct
    /// types.
    /// </summary>
    public enum CanNoneBackupType
	{
        None,
        DiskPart,
        Files,
        System
    }
}
