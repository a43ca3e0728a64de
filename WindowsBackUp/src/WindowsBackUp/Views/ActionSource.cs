/*
 * Names the screen or action from which a flow was started, such as Main_Create, Import_Restore,
 * Login, APPClose or PEBurp; None is zero and the default.
 */
namespace WindowsBackUp.Views
{
    public enum ActionSource : int
    {
        None = 0,
        Main_Create = 1,
        Create_Content = 2,
        Import_Restore = 3,
        Restore_Content = 4,
        Manage_Content = 5,
        FreeTrail = 6,
        Login = 7,
        LayOut_Down = 8,
        APPClose = 9,
        Create = 10,
        TaskListRun = 11,
        Restore = 12,
        GoToGet = 13,
        PEBurp = 14,
        CreateDisk = 15,
    }
}
