/*
 * Carries a dialog's accepted flag and an untyped result payload.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class CommonDialogResult
    {
        public bool DialogResult { get; set; }

        /// <summary>
        /// Starts as an empty string, so it is non-null until a caller assigns null.
        /// </summary>
        public object ResultData { get; set; } = string.Empty;
    }
}
