/*
 * Holds one completed backup archive for the interface. Name, FilePath and IsEnabled are backed by
 * private fields and call RaisePropertyChanged from BindBase, so bound views refresh when they are
 * edited. The other properties are plain auto-properties with no notification.
 * DeepCopyAsUnallocated makes an independent instance carrying the same values.
 */
using TS.MvvmLight;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.BackupDataBase
{
    public class SuccessDocument : BindBase
    {
        /// <summary>
        /// Backing fields start empty or true, so a new record is enabled, with empty name and
        /// path, until assigned.
        /// </summary>
        private string _name = string.Empty;
        private string _filePath = string.Empty;
        private bool _isEnabled = true;

        /// <summary>
        /// 任务Id archive_Id
        /// </summary>
        public long Archive_Id { get; set; }
        /// <summary>
        /// 任务组 taskId
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 文件名 name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // String comparison here is by value, so assigning identical text raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }
        /// <summary>
        /// 备份类型 backupType
        /// </summary>
        public string BackupGuid { get; set; }
        /// <summary>
        /// 备份范围 backUp_Attr
        /// </summary>
        public BackUpAttr BackupExtent { get; set; }
        /// <summary>
        /// 备份时间 success_Time
        /// </summary>
        public long SuccessTime { get; set; } = 0;
        /// <summary>
        /// 文件完整路径 filePath
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    RaisePropertyChanged(nameof(FilePath));
                }
            }
        }
        /// <summary>
        /// 是否有效 isEnabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Only a real flip, true to false or back, raises the notification.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }
        /// <summary>
        /// 是否已经删除  0：未删除 1：已删除 ；默认为0
        /// </summary>
        public int IsDeleted { get; set; } = 0;

        /// <summary>
        /// Copies all nine properties into a new object. Later edits to the copy's Name, FilePath
        /// or IsEnabled notify only the copy's listeners, never the original's.
        /// </summary>
        public SuccessDocument DeepCopyAsUnallocated()
        {
            return new SuccessDocument()
            {
                Archive_Id = Archive_Id,
                TaskId = TaskId,
                Name = Name,
                BackupGuid = BackupGuid,
                BackupExtent = BackupExtent,
                SuccessTime = SuccessTime,
                FilePath = FilePath,
                IsEnabled = IsEnabled,
                IsDeleted = IsDeleted
            };
        }
    }
}
