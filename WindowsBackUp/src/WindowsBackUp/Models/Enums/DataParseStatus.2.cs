namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Free is 0, so an unset status reads as Free.
    /// </summary>
    public enum DataParseStatus
	{
        Free,
        DataParsing,
        DataParseStop,
        Failed,
        Finish
    }
}
