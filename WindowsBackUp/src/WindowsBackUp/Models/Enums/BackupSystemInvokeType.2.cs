namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// NormalBackupList is 0, so an unset value means it.
    /// </summary>
    public enum BackupSystemInvokeType
	{
        NormalBackupList,
        ExcuteBackupList,
        FromCreateBackup
    }
}
