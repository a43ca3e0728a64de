/*
 * Says whether the archive list is empty (0) or holds entries (1).
 */
namespace WindowsBackUp.Views
{
    public enum ArchiveListState : int
    {
        ArchiveListIsNull = 0,
        NormalArchiveList = 1,
    }
}
