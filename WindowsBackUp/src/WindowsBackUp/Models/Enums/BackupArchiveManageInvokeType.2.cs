namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// NullStateImport is 0, so an unset value means it.
    /// </summary>
    public enum BackupArchiveManageInvokeType
	{
        NullStateImport,
        NormalArchiveManage
    }
}
