/*
 * Reports how far a restore task has got, as a current and a total size tagged with the task id.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileRestorePipeProgressReceiveInfo

    public class FileRestorePipeProgressReceiveInfo
    {
        private string _taskId;
        /// <summary>
        /// For example, 250 against a total of 1000 is a quarter done; a total of 0 must be handled
        /// before dividing.
        /// </summary>
        private long _currentFileRestoreSize;
        private long _totalFileRestoreSize;

        [DataMember(Name = "task_id")]
        public string Task_id { get => _taskId; set => _taskId = value; }

        [DataMember(Name = "current_restore_size")]
        public long Current_restore_size { get => _currentFileRestoreSize; set => _currentFileRestoreSize = value; }

        [DataMember(Name = "total_restore_size")]
        public long Total_restore_size { get => _totalFileRestoreSize; set => _totalFileRestoreSize = value; }
    }

    #endregion FileRestorePipeProgressReceiveInfo
}
