/*
 * Carries the details of an imported backup file from import to restore: its file name, path,
 * import time, backup type and a preview payload. It is a plain holder with no change
 * notification, so a bound view does not see values changed after it has read them.
 */
namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// 导入备份还原参数模型类
    /// 用于存储导入的备份文件信息
    /// </summary>
    public class ImportBackUpRestoreParameter
    {
        /// <summary>
        /// 备份文件名
        /// </summary>
        private string _BackUp_File_Name;

        /// <summary>
        /// 备份文件路径
        /// </summary>
        private string _BackUp_File_Path;

        /// <summary>
        /// 备份导入时间
        /// </summary>
        private System.DateTime _Backup_Import_Time;

        /// <summary>
        /// 备份类型
        /// </summary>
        private WindowsBackUp.Models.Enums.BackupType _Backup_Type = Enums.BackupType.System;

        /// <summary>
        /// 备份预览数据
        /// </summary>
        private object _Backup_Preview_Data;

        /// <summary>
        /// Nothing is initialised here, so the name, path and preview start as null and the import
        /// time starts as DateTime.MinValue until assigned.
        /// </summary>
        public ImportBackUpRestoreParameter()
        {

        }

        /// <summary>
        /// 备份文件名
        /// </summary>
        public string BackUp_File_Name
        {
            get
            {
                return this._BackUp_File_Name;
            }
            set
            {
                this._BackUp_File_Name = value;
            }
        }

        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string BackUp_File_Path
        {
            get
            {
                return this._BackUp_File_Path;
            }
            set
            {
                this._BackUp_File_Path = value;
            }
        }

        /// <summary>
        /// 备份导入时间
        /// </summary>
        public System.DateTime Backup_Import_Time
        {
            get
            {
                return this._Backup_Import_Time;
            }
            set
            {
                this._Backup_Import_Time = value;
            }
        }

        /// <summary>
        /// 备份类型
        /// </summary>
        public WindowsBackUp.Models.Enums.BackupType Backup_Type
        {
            get
            {
                return this._Backup_Type;
            }
            set
            {
                this._Backup_Type = value;
            }
        }

        /// <summary>
        /// 备份预览数据
        /// </summary>
        public object Backup_Preview_Data
        {
            get
            {
                return this._Backup_Preview_Data;
            }
            // The preview is stored as object, so readers must cast it to the type the producer
            // stored, and a wrong cast fails at run time.
            set
            {
                this._Backup_Preview_Data = value;
            }
        }
    }
}
