using System;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 系统备份任务信息
    /// </summary>
    [Serializable]
    public class BackupSystemTaskInfo
    {
        #region 属性

        /// <summary>
        /// Unlike the disk and file task records, this one also carries WindowsVersion and
        /// IsOnlyCheckSystem. Binary serialization keys on these private field names, so renaming
        /// one breaks reading earlier instances.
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
        /// A double, so byte totals beyond 2^53 are rounded.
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

        /// <summary>
        /// Free text, null until set.
        /// </summary>
        private string windowsVersion;

        public string WindowsVersion
        {
            get
            {
                return windowsVersion;
            }
            set
            {
                windowsVersion = value;
            }
        }

        /// <summary>
        /// An int used as a flag rather than a bool. Any value is accepted, and it is zero by
        /// default.
        /// </summary>
        private int isOnlyCheckSystem;

        public int IsOnlyCheckSystem
        {
            get
            {
                return isOnlyCheckSystem;
            }

            set
            {
                isOnlyCheckSystem = value;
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
