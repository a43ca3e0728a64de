/*
 * Holds only a restore task id and is the base that FileRestoreOperationResultReceiveInfo extends
 * with its outcome fields.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FileRestoreTaskIdReceiveInfo

    public class FileRestoreTaskIdReceiveInfo
    {
        private string _taskId;

        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember(Name = "task_id")]
        public string Task_id { get => _taskId; set => _taskId = value; }
    }

    #endregion FileRestoreTaskIdReceiveInfo
}
