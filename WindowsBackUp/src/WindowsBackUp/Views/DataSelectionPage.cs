namespace WindowsBackUp.Views
{
    /// <summary>
    /// BackUpDataLoading is 0, so a default value means it.
    /// </summary>
    public enum DataSelectionPage
    {
        BackUpDataLoading,
        RestoreDataSelect
    }
}
