/*
 * Two loading modes: loading backup data, or selecting restore data; the first is the zero
 * default.
 */
namespace WindowsBackUp.Views
{
    public enum DataLoadingState : int
    {
        BackUpDataLoading = 0,
        RestoreDataSelect = 1,
    }
}
