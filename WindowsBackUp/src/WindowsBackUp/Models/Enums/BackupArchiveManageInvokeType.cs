/*
 * Archive management opened for an empty-state import (0) or in the normal way (1).
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackupArchiveManageInvokeType : int
    {
        NullStateImport = 0,
        NormalArchiveManage = 1,
    }
}
