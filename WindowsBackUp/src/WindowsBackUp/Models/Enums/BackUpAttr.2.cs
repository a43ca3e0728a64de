namespace WindowsBackUp.Models.Enums
{
    public enum BackUpAttr
	{
        /// <summary>
        /// Starts at 1, so 0 is not a named kind. IncrementBackUp is 2 and DifferBackUp 3.
        /// </summary>
        FullBackUp = 1,
        IncrementBackUp,
        DifferBackUp
    }
}
