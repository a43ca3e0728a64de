using System;

namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 自动清理路径类
    /// </summary>
    [Serializable]
    public class AutoClearPathInfo
    {
        /// <summary>
        /// [Serializable] binary serialization writes the private fields by name. Renaming a field
        /// breaks deserializing instances written before the rename.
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

        private string deleted_Dir_Path;

        public string Deleted_Dir_Path
        {
            get
            {
                return deleted_Dir_Path;
            }
            set
            {
                deleted_Dir_Path = value;
            }
        }

        /// <summary>
        /// Clear_States, Clear_Type and IsDeleted are plain ints stored as given, with no range
        /// check. IsDeleted is an int rather than a bool.
        /// </summary>
        private int clear_States;

        public int Clear_States
        {
            get
            {
                return clear_States;
            }
            set
            {
                clear_States = value;
            }
        }

        private int clear_Type;

        public int Clear_Type
        {
            get
            {
                return clear_Type;
            }
            set
            {
                clear_Type = value;
            }
        }

        private int isDeleted;

        public int IsDeleted
        {
            get
            {
                return isDeleted;
            }
            set
            {
                isDeleted = value;
            }
        }
    }
}
