/*
 * Holds a dialog's outcome, a backup type that defaults to Disk, and an untyped payload that
 * defaults to an empty string.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class CustomDialogResult
    {
        public bool DialogResult { get; set; }

        public BackupType Import_BackUp_Type { get; set; } = BackupType.Disk;

        public object ParseData { get; set; } = string.Empty;
    }
}
