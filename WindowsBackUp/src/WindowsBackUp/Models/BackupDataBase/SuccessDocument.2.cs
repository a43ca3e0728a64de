namespace WindowsBackUp.Models.BackupDataBase
{
    using System.Threading.Tasks;
    using TS.MvvmLight;
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// 备份成功的文档
    /// </summary>
    public class SuccessDocument : BindBase
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Archive_Id { get; set; }

        /// <summary>
        /// Task ID
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// backup Name
        /// </summary>
        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }

            set
            {
                // Skips notification when the value is unchanged, so bound views are not refreshed
                // needlessly; string == compares by value, ordinally.
                if (this._name != value)
                {
                    this._name = value;
                    // The lambda names the property in code, so a rename cannot leave a stale
                    // string name behind.
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// BackupGuid
        /// </summary>
        public string BackupGuid { get; set; }

        /// <summary>
        /// 记录当前文档需要备份文件系统范围
        /// </summary>
        public BackUpAttr BackupExtent { get; set; }

        /// <summary>
        /// SuccessTime
        /// </summary>
        public long SuccessTime { get; set; }

        /// <summary>
        /// FilePath
        /// </summary>
        private string _filePath = string.Empty;

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    this._filePath = value;
                    this.RaisePropertyChanged(() => this.FilePath);
                }
            }
        }

        /// <summary>
        /// Is enabled
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Defaults to true, so a new document is enabled until told otherwise.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    this._isEnabled = value;
                    this.RaisePropertyChanged(() => this.IsEnabled);
                }
            }
        }

        /// <summary>
        /// 0未删除，1已删除
        /// </summary>
        public int IsDeleted { get; set; }

        /// <summary>
        /// 深拷贝默认加载未分配文档发送给界面去显示
        /// </summary>
        /// <returns></returns>
        public SuccessDocument DeepCopyAsUnallocated()
        {
            // The copy starts with no PropertyChanged subscribers, so the notifying setters below
            // raise events nobody receives; the view gets a separate instance from this one.
            var item = new SuccessDocument();
            item.Archive_Id = this.Archive_Id;
            item.TaskId = this.TaskId;
            item.Name = this.Name;
            item.BackupGuid = this.BackupGuid;
            item.BackupExtent = this.BackupExtent;
            item.SuccessTime = this.SuccessTime;
            item.FilePath = this.FilePath;
            item.IsEnabled = this.IsEnabled;
            item.IsDeleted = this.IsDeleted;
            return item;
        }
    }
}
