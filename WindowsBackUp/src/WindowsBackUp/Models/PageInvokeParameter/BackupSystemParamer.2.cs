using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PageInvokeParameter
{
    public class BackupSystemParamer
    {
        private BackupSystemInvokeType _invoketype;
        private object _invokeparam = string.Empty;
        /// <summary>
        /// Task_ID starts at -1 and InvokeParameter at an empty string, so both hold a value before
        /// the caller sets them.
        /// </summary>
        private long _task_id = -1;

        public BackupSystemInvokeType InvokeType
        {
            get { return _invoketype; }
            set { _invoketype = value; }
        }
        public object InvokeParameter { get { return _invokeparam; }set { _invokeparam = value; } }

        public long Task_ID { get { return _task_id; }set { _task_id = value; } }
    }
}
