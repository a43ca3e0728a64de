using System;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 分区备份或磁盘备份任务信息
    /// </summary>
    [Serializable]
    public class BackupDiskOrPartInfo
    {
        /// <summary>
        /// This record has the same fields as BackupFileTaskInfo. Binary serialization keys on
        /// these private field names, so renaming one breaks reading earlier instances.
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
        /// TotalItemSize is a double and TotalSelectCount an int, and neither is checked against
        /// the other.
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

        /// <summary>
        /// 是否可以快速上传
        /// </summary>
        private bool diskcanuploadToquick;

        public bool DiskcanuploadToquick
        {
            get
            {
                return diskcanuploadToquick;
            }
            set
            {
                diskcanuploadToquick = value;
            }
        }

        /// <summary>
        /// 备份文件大小（字节）
        /// </summary>
        private long fileSize;

        public long FileSize
        {
            get
            {
                return fileSize;
            }
            set
            {
                fileSize = value;
            }
        }

        /// <summary>
        /// 磁盘配置ID
        /// </summary>
        private long diskConfigId;

        public long DiskConfigId
        {
            get
            {
                return diskConfigId;
            }
            set
            {
                diskConfigId = value;
            }
        }
    }
}
