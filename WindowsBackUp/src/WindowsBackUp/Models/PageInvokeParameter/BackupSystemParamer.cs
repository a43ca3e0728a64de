/*
 * Carries the arguments handed to the system backup page when it opens: the invoke kind, a
 * free-form object from the invoking module, and a task id. Every property only reads and writes
 * its field, with no validation or change notification.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PageInvokeParameter
{
    public class BackupSystemParamer
    {
        private object _invokeParameter = string.Empty;
        /// <summary>
        /// Starts at -1, not 0, until a caller assigns Task_ID.
        /// </summary>
        private long _taskId = -1;
        private BackupSystemInvokeType _invokeType;

        /// <summary>
        ///     get or set invoke system backup page type
        /// </summary>
        public BackupSystemInvokeType InvokeType
        {
            get =>
                this._invokeType;
            set =>
                this._invokeType = value;
        }

        /// <summary>
        ///     get or set page invoke a module parameter
        /// </summary>
        public object InvokeParameter
        {
            get =>
                this._invokeParameter;
            set =>
                this._invokeParameter = value;
        }

        public long Task_ID
        {
            get =>
                this._taskId;
            set =>
                this._taskId = value;
        }
    }
}
