using System;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// Plain holder with no change notification. Values assigned after a view has read them are not
    /// pushed to that view.
    /// </summary>
    public class ImportBackUpRestoreParameter
    {
        private string backUp_File_Name;

        /// <summary>
        /// 备份数据的文件名称
        /// </summary>
        public string BackUp_File_Name
        {
            get
            {
                return backUp_File_Name;
            }
            set
            {
                backUp_File_Name = value;
            }
        }

        private string backUp_File_Path;

        /// <summary>
        /// 备份数据的文件路径 精确到文件名
        /// </summary>
        public string BackUp_File_Path
        {
            get
            {
                return backUp_File_Path;
            }
            set
            {
                backUp_File_Path = value;
            }
        }

        /// <summary>
        /// Holds DateTime.MinValue until it is set.
        /// </summary>
        private DateTime backup_Import_Time;

        /// <summary>
        /// 备份数据导入时间
        /// </summary>
        public DateTime Backup_Import_Time
        {
            get
            {
                return backup_Import_Time;
            }
            set
            {
                backup_Import_Time = value;
            }
        }

        /// <summary>
        /// Defaults to System when the type is not assigned.
        /// </summary>
        private BackupType backup_Type= BackupType.System;

        /// <summary>
        /// 备份数据类型
        /// </summary>
        public BackupType Backup_Type
        {
            get
            {
                return backup_Type;
            }
            set
            {
                backup_Type = value;
            }
        }

        /// <summary>
        /// Typed as object, so its shape is not fixed here. Readers must cast it to whatever type
        /// the producer stored.
        /// </summary>
        private object backup_Preview_Data;

        /// <summary>
        /// 备份预览数据
        /// </summary>
        public object Backup_Preview_Data
        {
            get
            {
                return backup_Preview_Data;
            }
            set
            {
                backup_Preview_Data = value;
            }
        }
    }
}
