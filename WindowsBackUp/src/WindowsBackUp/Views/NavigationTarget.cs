namespace WindowsBackUp.Views
{
    /// <summary>
    /// None is 0, so an unset field reads as None. CreateDisk is 15.
    /// </summary>
    public enum NavigationTarget
    {
        None,
        Main_Create,
        Create_Content,
        Import_Restore,
        Restore_Content,
        Manage_Content,
        FreeTrail,
        Login,
        LayOut_Down,
        APPClose,
        Create,
        TaskListRun,
        Restore,
        GoToGet,
        PEBurp,
        CreateDisk
    }
}
