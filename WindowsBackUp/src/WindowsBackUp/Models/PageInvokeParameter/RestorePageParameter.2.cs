using System;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PageInvokeParameter
{
    public class RestorePageParameter
    {
        /// <summary>
        /// Unset parameters read as NullValueInvoke, an empty-string InvokeParameter, and 0 for
        /// Task_ID and Archive_ID. The backup page parameter starts Task_ID at -1 instead.
        /// </summary>
        private SystemRestoreInvokeType _invoketype = SystemRestoreInvokeType.NullValueInvoke;
        private CanNoneBackupType _current_backuptype;
        private object _invokeparam = string.Empty;
        private Int64 _task_id;
        private Int64 _arch_id;

        public SystemRestoreInvokeType InvokeType { get { return _invoketype; } set { _invoketype = value; } }
        public CanNoneBackupType CurrentBackupTaskType { get { return _current_backuptype; } set { _current_backuptype = value; } }
        public object InvokeParameter { get { return _invokeparam; }set { _invokeparam = value; } }
        public Int64 Task_ID { get { return _task_id; }set { _task_id = value; } }
        public Int64 Archive_ID { get { return _arch_id; }set { _arch_id = value; } }
    }
}
