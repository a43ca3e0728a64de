/*
 * Carries a file backup task's status from the engine as three plain strings: the task identifier,
 * its state and any error.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// 收到文件备份管道消息时解析结果数据结构。
    /// </summary>
    public class  FileBackUpPipeTaskStateReceiveInfo
    {
        #region 成员变量

        private string taskId;
        /// <summary>
        /// State and error are kept as free text with no parsing or checks, so any value the engine
        /// sends, including null, is stored as it is.
        /// </summary>
        private string state;
        private string error;
        #endregion
        #region 属性

        [DataMember(Name = "task_id")]
        public string Task_id
        {
            get => taskId;
            set => taskId = value;
        }

        [DataMember(Name = "state")]
        public string State
        {
            get => state;
            set => state = value;
        }

        [DataMember(Name = "error")]
        public string Error
        {
            get => error;
            set => error = value;
        }
        #endregion
    }
}
