using System;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 文件备份任务信息
    /// </summary>
    [Serializable]
    public class BackupFileTaskInfo
    {
        #region 属性

        /// <summary>
        /// Field names are part of the [Serializable] binary layout. Renaming a private field
        /// breaks deserializing instances written earlier.
        /// </summary>
        private long id;

        public long Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        private long taskID;

        public long TaskId
        {
            get
            {
                return taskID;
            }
            set
            {
                taskID = value;
            }
        }

        /// <summary>
        /// A double, so byte totals are exact only up to 2^53, and larger ones are rounded.
        /// </summary>
        private double totalItemSize;

        public double TotalItemSize
        {
            get
            {
                return totalItemSize;
            }
            set
            {
                totalItemSize = value;
            }
        }

        /// <summary>
        /// Zero by default, and nothing here stops it from going negative.
        /// </summary>
        private int totalSelectCount;

        public int TotalSelectCount
        {
            get
            {
                return totalSelectCount;
            }
            set
            {
                totalSelectCount = value;
            }
        }

        /// <summary>
        /// Null until assigned, and the path is not validated.
        /// </summary>
        private string targetDirPath;

        public string TargetDirPath
        {
            get
            {
                return targetDirPath;
            }
            set
            {
                targetDirPath = value;
            }
        }

        private string backupMsgSendInfo;

        public string BackupMsgSendInfo
        {
            get
            {
                return backupMsgSendInfo;
            }
            set
            {
                backupMsgSendInfo = value;
            }
        }

        #endregion
    }
}
