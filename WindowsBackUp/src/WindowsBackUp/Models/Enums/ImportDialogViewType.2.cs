namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Starts at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum ImportDialogViewType
    {
        ImportParsing = 1,
        ImportFailed = 2,
    }
}
