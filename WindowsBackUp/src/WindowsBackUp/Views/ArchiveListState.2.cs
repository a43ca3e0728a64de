namespace WindowsBackUp.Views
{
    /// <summary>
    /// ArchiveListIsNull is 0, so a default value means it.
    /// </summary>
    public enum ArchiveListState
    {
        ArchiveListIsNull,
        NormalArchiveList
    }
}
