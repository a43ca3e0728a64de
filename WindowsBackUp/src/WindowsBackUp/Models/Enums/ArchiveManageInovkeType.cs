/*
 * Which path opened archive management: none, the restore page, a return from restore, or the
 * normal flow.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum ArchiveManageInovkeType : int
    {
        NullValueInovke = 0,
        RestorePageInovke = 1,
        EnterRestorePageBackInovke = 2,
        NormalProccessInovke = 3,
    }
}
