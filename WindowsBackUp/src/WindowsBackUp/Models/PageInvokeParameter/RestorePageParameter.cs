/*
 * Carries the arguments handed to the system restore page when it opens: the invoke kind, the
 * backup task type the restore is based on, a free-form module object, and task and archive ids.
 * All properties are plain field accessors with no validation or change notification.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PageInvokeParameter
{
    public class RestorePageParameter
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a reader that never had it set still gets
        /// a non-null object.
        /// </summary>
        private object _invokeParameter = string.Empty;
        private long _taskId;
        private long _archiveId;
        private CanNoneBackupType _currentBackupTaskType;
        /// <summary>
        /// Defaults to NullValueInvoke until a caller sets InvokeType, while both ids start at 0.
        /// </summary>
        private SystemRestoreInvokeType _invokeType = SystemRestoreInvokeType.NullValueInvoke;

        /// <summary>
        ///     get or set invoke system restore page type
        /// </summary>
        public SystemRestoreInvokeType InvokeType
        {
            get =>
                this._invokeType;
            set =>
                this._invokeType = value;
        }

        /// <summary>
        ///     get or set current restore use backup task type
        /// </summary>
        public CanNoneBackupType CurrentBackupTaskType
        {
            get =>
                this._currentBackupTaskType;
            set =>
                this._currentBackupTaskType = value;
        }

        /// <summary>
        ///     get or set page invoke module parameter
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

        public long Archive_ID
        {
            get =>
                this._archiveId;
            set =>
                this._archiveId = value;
        }
    }
}
