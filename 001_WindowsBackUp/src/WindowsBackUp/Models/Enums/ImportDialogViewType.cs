/*
 * Two import dialog states, numbered from 1, so the default 0 names neither.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum ImportDialogViewType
    {
        ImportParsing = 1,
        ImportFailed = 2
    }
}
