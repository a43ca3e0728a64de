/*
 * Import dialog states, numbered from 1, so the default 0 names none.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum ImportDialogViewType
    {
        ImportParsing = 1,
        ImportFailed = 2,
        ImportDisplay = 3,
    }
}
