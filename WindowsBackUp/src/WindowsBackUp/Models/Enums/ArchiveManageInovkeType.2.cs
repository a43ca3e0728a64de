namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// NullValueInovke is 0, so an unset value means it.
    /// </summary>
    public enum ArchiveManageInovkeType
	{
        NullValueInovke,
        RestorePageInovke,
        EnterRestorePageBackInovke,
        NormalProccessInovke
    }
}
