/*
 * Drives the archive management page for one backup task. A page invoke loads the task, its
 * archive records and, for file tasks, its source list. The page commands then restore, open,
 * delete or re-link archives and edit that list. Task name, save path, the archive snapshot and
 * the current task live in static fields, so they outlast a single instance and are cleared by
 * ResetBackupState, which page unloading calls. A rename flows from the BackupTaskNameStr setter
 * through TryResolveFolderRename into the BackupTaskFileSavePath setter and RenameBackupFolder,
 * which moves the folder and rewrites stored paths. Re-linking a missing archive sends a preview
 * request over the shared-memory pipe and completes when ReceiveData gets the reply and calls
 * ReplaceDocumentFilePath.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupManagementViewModel : ViewModelBase2
{
    /// <summary>
    /// Set to false on each page invoke and to true whenever the page hands off to another page or
    /// resets; while true, ReceiveData drops every pipe reply, so replies that arrive after
    /// navigation are not applied here.
    /// </summary>
    private bool isMsgAlreadyRegister;
    private BackupArchiveManageInvokeType _archiveManageInvokeType;
    private ArchiveListState _normalArchiveManageStateType;
    private string _backupTaskNameStr;
    private string _backupTaskFileSavePath;
    private int _currentBackupPartCount;
    private bool _isFileBackupContentToastVisible;
    private bool _isFileBackupContentDropActive;
    /// <summary>
    /// Created on the first toast and reused afterwards; each start fires once and hides the toast.
    /// </summary>
    private System.Timers.Timer fileBackupContentToastTimer;
    /// <summary>
    /// Per-visit counters of add operations by source, raised once per AddSelectedPaths call rather
    /// than once per path; reported and zeroed when the page unloads.
    /// </summary>
    private int fileBackupContent_FilesCount;
    private int fileBackupContent_FolderCount;
    private int fileBackupContent_DroppedCount;
    /// <summary>
    /// Start time and pending flag of an archive import report; ReportImportResult logs only while
    /// the flag is set and then clears it, so each import is reported once.
    /// </summary>
    private DateTime importReportStartTime;
    private bool isImportReportPending;
    private ObservableCollection<SuccessDocument> _backupTaskSuccessDocuments = new ObservableCollection<SuccessDocument>();
    /// <summary>
    /// Stays System until a task is loaded; file-list loading and the add statistics only run for
    /// Files.
    /// </summary>
    private BackupType _currentTaskBackupType = BackupType.System;
    private List<BackupContentDiskInfo> _currentTaskBackupContentInfo = new List<BackupContentDiskInfo>();
    private ObservableCollection<FileBackupItem> _fileBackupContentItems = new ObservableCollection<FileBackupItem>();
    /// <summary>
    /// Column of the previous sort, compared ignoring case; sorting a different column starts
    /// ascending, and repeating the same column flips the direction.
    /// </summary>
    private string lastFileBackupContentSortColumn = StringResources.eco(1380017763);
    private bool isFileBackupContentListSortAscending = true;
    /// <summary>
    /// Outcome kinds recorded for each rejected or duplicate path during adds; passed to the
    /// summary log on unload and then cleared.
    /// </summary>
    private readonly List<CopyErrorKind> fileBackupContentUpdates = new List<CopyErrorKind>();

    public BackupManagementViewModel()
    {
    }

    /// <summary>
    /// Static state shared by every instance and kept across page visits until ResetBackupState;
    /// s_backupTaskNameStr and s_backupTaskFileSavePath hold the last committed name and path,
    /// which renames are built from and reverted to.
    /// </summary>
    private static string s_backupTaskNameStr = string.Empty;
    /// <summary>
    /// While true, the next assignment to BackupTaskNameStr only stores the value and does not
    /// rename; the setter clears it, and a failed rename sets it again so the old name can be put
    /// back quietly.
    /// </summary>
    private static bool s_isFistInit = true;
    private static string s_backupTaskFileSavePath = string.Empty;
    /// <summary>
    /// Same first-assignment rule for BackupTaskFileSavePath: while true, the path is recorded
    /// without moving any folder.
    /// </summary>
    private static bool s_isFistPathInit = true;
    /// <summary>
    /// Last committed archive list, rebuilt after each successful change; RollbackDocumentChanges
    /// restores the bound collection from it when a commit fails.
    /// </summary>
    private static List<SuccessDocument> s_maintainedSuccessDocuments = null;
    /// <summary>
    /// Archive id and file path chosen in ImportArchiveFileForTask, held until the pipe reply
    /// reaches ReplaceDocumentFilePath; -1 and an empty path mean no re-link is pending.
    /// </summary>
    private static long s_upgradedDocumentId = -1;
    private static string s_newFileSavePath = string.Empty;
    /// <summary>
    /// Makes only the first BackupTaskSuccessDocuments assignment after a reset take the snapshot.
    /// </summary>
    private static bool s_isFirstDocumentsInit = true;
    /// <summary>
    /// Task loaded by the last page invoke; null before loading and after a reset, and several
    /// commands return early when it is null.
    /// </summary>
    private static BackupTask s_currentBackupTaskInfo = null;

    #region Public Property
    public BackupArchiveManageInvokeType ArchiveManageInvokeType
    {
        get => _archiveManageInvokeType;
        set
        {
            if (_archiveManageInvokeType != value)
            {
                _archiveManageInvokeType = value;
                RaisePropertyChanged("ArchiveManageInvokeType");
            }
        }
    }

    public ArchiveListState NormalArchiveManageStateType
    {
        get => _normalArchiveManageStateType;
        set
        {
            if (_normalArchiveManageStateType != value)
            {
                _normalArchiveManageStateType = value;
                RaisePropertyChanged("NormalArchiveManageStateType");
            }
        }
    }

    public string BackupTaskNameStr
    {
        get => _backupTaskNameStr;
        set
        {
            if (_backupTaskNameStr != value)
            {
                // The first assignment after a reset only records the name as both the shown and
                // the committed value; the loaders rely on this, so loading a task never renames
                // its folder.
                if (s_isFistInit)
                {
                    s_isFistInit = false;
                    _backupTaskNameStr = value;
                    s_backupTaskNameStr = value;
                    RaisePropertyChanged("BackupTaskNameStr");
                }
                else
                {
                    string newSavePath = string.Empty;

                    // Later assignments are renames: TryResolveFolderRename checks the new name
                    // and computes the new save path; on failure the field stays unchanged and no
                    // change is raised.
                    if (TryResolveFolderRename(value, out newSavePath))
                    {
                        // The field must hold the new name before the path setter runs, because
                        // RenameBackupFolder writes BackupTaskNameStr into the task record.
                        _backupTaskNameStr = value;
                        RaisePropertyChanged("BackupTaskNameStr");
                        // This assignment triggers the folder move; if the move fails, the path
                        // setter reverts the name set just above.
                        BackupTaskFileSavePath = newSavePath;
                    }
                }
            }
        }
    }

    public string BackupTaskFileSavePath
    {
        get => _backupTaskFileSavePath;
        set
        {
            if (_backupTaskFileSavePath != value)
            {
                // The first assignment after a reset records the path without touching the disk or
                // the database.
                if (s_isFistPathInit)
                {
                    s_isFistPathInit = false;
                    _backupTaskFileSavePath = value;
                    s_backupTaskFileSavePath = value;
                }
                else
                {
                    // Moves the folder and updates the database; on success the committed name and
                    // path snapshots advance to the new values.
                    if (RenameBackupFolder(value))
                    {
                        s_backupTaskNameStr = BackupTaskNameStr;
                        s_backupTaskFileSavePath = value;
                        _backupTaskFileSavePath = value;
                    }
                    else
                    {
                        // Setting s_isFistInit makes the name setter take its first-init branch,
                        // so assigning the committed name restores it without another rename
                        // attempt, and that branch clears the flag again.
                        s_isFistInit = true;
                        BackupTaskNameStr = s_backupTaskNameStr;
                        _backupTaskFileSavePath = s_backupTaskFileSavePath;
                    }
                }

                // Raised in every branch, so a bound view re-reads the path after a revert as well
                // as after a change.
                RaisePropertyChanged("BackupTaskFileSavePath");
            }
        }
    }

    public ObservableCollection<SuccessDocument> BackupTaskSuccessDocuments
    {
        get => _backupTaskSuccessDocuments;
        set
        {
            if (_backupTaskSuccessDocuments != value)
            {
                // Only the first assignment after a reset snapshots the list; later ones, such as
                // the rollback in RollbackDocumentChanges, replace the bound collection and leave
                // the snapshot alone.
                if (s_isFirstDocumentsInit)
                {
                    s_isFirstDocumentsInit = false;
                    s_maintainedSuccessDocuments = UpgradeBackupTaskDocument(value);
                }

                _backupTaskSuccessDocuments = value;
                RaisePropertyChanged("BackupTaskSuccessDocuments");
            }
        }
    }

    public BackupType CurrentTaskBackupType
    {
        get => _currentTaskBackupType;
        set
        {
            if (_currentTaskBackupType != value)
            {
                _currentTaskBackupType = value;
                RaisePropertyChanged("CurrentTaskBackupType");
            }
        }
    }


    public List<BackupContentDiskInfo> CurrentTaskBackupContentInfo
    {
        get => _currentTaskBackupContentInfo;
        set
        {
            if (_currentTaskBackupContentInfo != value)
            {
                _currentTaskBackupContentInfo = value;
                RaisePropertyChanged("CurrentTaskBackupContentInfo");

            }

        }
    }

    public int CurrentBackupPartCount
    {
        get => _currentBackupPartCount;
        set
        {
            if (_currentBackupPartCount != value)
            {
                _currentBackupPartCount = value;
                RaisePropertyChanged("CurrentBackupPartCount");

            }

        }
    }

    /// <summary>
    /// The list is replaced as a whole by sorting, reloading and reset, and edited in place by add
    /// and delete.
    /// </summary>
    public ObservableCollection<FileBackupItem> FileBackupContentItems
    {
        get => _fileBackupContentItems;
        private set
        {
            if (_fileBackupContentItems != value)
            {
                _fileBackupContentItems = value;
                RaisePropertyChanged("FileBackupContentItems");
            }
        }
    }

    public bool IsFileBackupContentToastVisible
    {
        get => _isFileBackupContentToastVisible;
        private set
        {
            if (_isFileBackupContentToastVisible != value)
            {
                _isFileBackupContentToastVisible = value;
                RaisePropertyChanged("IsFileBackupContentToastVisible");
            }
        }
    }

    public bool IsFileBackupContentDropActive
    {
        get => _isFileBackupContentDropActive;
        set
        {
            if (_isFileBackupContentDropActive != value)
            {
                _isFileBackupContentDropActive = value;
                RaisePropertyChanged("IsFileBackupContentDropActive");
            }
        }
    }



    #region Command
    /// <summary>
    /// Every get returns a new command wrapping the handler; the view passes the drop-highlight
    /// state and the dropped paths as untyped arguments.
    /// </summary>
    public DelegateCommand<object> SetFileBackupContentDropActiveCommand => new DelegateCommand<object>(SetFileBackupContentDropActive);
    public DelegateCommand<object> DropFileBackupContentCommand => new DelegateCommand<object>(DropFileBackupContent);




    /// <summary>
    /// Any argument other than a boolean true turns the highlight off.
    /// </summary>
    private void SetFileBackupContentDropActive(object arg)
    {
        IsFileBackupContentDropActive = (arg is bool && (bool)arg);
    }

    private void DropFileBackupContent(object arg)
    {
        // Only an IEnumerable<string>, such as a string array of dropped paths, is accepted; any
        // other argument is ignored.
        var files = arg as IEnumerable<string>;
        if (files != null)
        {
            AddSelectedPaths(files, LoadMode.Drop);
        }
    }

    public DelegateCommand ExecuteCreateNewBackupCommand { get { return new DelegateCommand(CreateNewBackup); } }

    public DelegateCommand ExecuteImportBackUpFileRestore { get { return new DelegateCommand(ImportBackupFileRestore); } }

    /// <summary>
    /// Bound to finishing an edit of an archive entry; the handler either commits the edit or rolls
    /// the list back.
    /// </summary>
    public DelegateCommand<object> ExecuteTextEditCompletedCommond { get { return new DelegateCommand<object>(RollbackDocumentChanges); } }

    public DelegateCommand<object> ExecuteStarArchiveRestoreCommond { get { return new DelegateCommand<object>(StartArchiveRestore); } }

    public DelegateCommand<object> ExecuteOpenBackupArchiveFileFolderCommond { get { return new DelegateCommand<object>(OpenBackupArchiveFileFolder); } }

    public DelegateCommand<object> ExecuteDeleteBackupArchiveDataCommond { get { return new DelegateCommand<object>(DeleteBackupArchiveData); } }

    public DelegateCommand<object> ExecuteBackupArchiveFileErrorImportCommond { get { return new DelegateCommand<object>(ImportMissingArchiveFile); } }

    public DelegateCommand ExecuteRunCurrentBackupTaskCommond { get { return new DelegateCommand(RunCurrentBackupTask); } }

    public DelegateCommand ExecuteBackToMainCommand { get { return new DelegateCommand(NavigateBackToMain); } }

    public DelegateCommand ExecuteBackupSettingsCommand { get { return new DelegateCommand(ShowCurrentTaskDialog); } }

    public DelegateCommand SelectFileBackupContentFilesCommand { get { return new DelegateCommand(SelectFileBackupContentFiles); } }

    public DelegateCommand SelectFileBackupContentFolderCommand { get { return new DelegateCommand(SelectFileBackupContentFolder); } }

    public DelegateCommand<object> DeleteFileBackupContentCommand { get { return new DelegateCommand<object>(DeleteFileBackupContent); } }

    public DelegateCommand<string> SortFileBackupContentCommand { get { return new DelegateCommand<string>(new Action<string>(this.SortFileBackupContent)); } }

    public DelegateCommand<object> OpenFileBackupContentSourceCommand { get { return new DelegateCommand<object>(new Action<object>(this.OpenFileBackupContentSource)); } }
    #endregion Command
    #endregion Public Property


    /// <summary>
    /// Clears isMsgAlreadyRegister so pipe replies are handled again on this visit; without a
    /// parameter of the expected type no task is loaded.
    /// </summary>
    public override void OnPageInvoke(object arg)
    {
        base.OnPageInvoke(arg);
        var pageInovkeParameter = arg as ArchiveManageInovkeParameter;
        isMsgAlreadyRegister = false;
        if (pageInovkeParameter != null)
        {
            InitializeFromInvoke(pageInovkeParameter);
        }
    }


    protected override void OnPageUnloading()
    {
        // Statistics are reported before ResetBackupState because the reset zeroes the counters
        // they read; unregistering stops pipe replies from reaching this instance.
        ReportFileBackupContentOperateStatistic();
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
        ResetBackupState();
        base.OnPageUnloading();
    }

    #region Invoke And Exit

    private void CreateNewBackup()
    {
        // Marks the page as handed off so late pipe replies are ignored, then sends the request to
        // open task creation.
        isMsgAlreadyRegister = true;
        Messenger.Default.Send<string>("CreateBackupTask", MsgType.CreateBackup);
    }


    private void ImportBackupFileRestore()
    {
        Logger.Info("导入备份历史文件执行任务,选择导入的文件路径");

        AppLogger2.LogEvent(UsageEventType.ArchiveImport, UiEventType.ImportBackupFile, "CreateBackupTask");


        #region 打开文件夹对话框
        var backupHistoryFilePath = string.Empty;

        using (System.Windows.Forms.OpenFileDialog selectHistorFilefolderBrowserDialog = new System.Windows.Forms.OpenFileDialog())
        {
            selectHistorFilefolderBrowserDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            selectHistorFilefolderBrowserDialog.Multiselect = false;
            selectHistorFilefolderBrowserDialog.CheckFileExists = true;
            selectHistorFilefolderBrowserDialog.CheckPathExists = true;
            selectHistorFilefolderBrowserDialog.Filter = "Mini / Easy Tool Files (*.tBQ)|*.tBQ";

            if (selectHistorFilefolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) backupHistoryFilePath = selectHistorFilefolderBrowserDialog.FileName;
            else backupHistoryFilePath = string.Empty;

        }
        if (string.IsNullOrEmpty(backupHistoryFilePath)) return;

        // Paths of 260 characters or more are refused with a warning, and nothing further happens.
        if (backupHistoryFilePath.Length >= 260)
        {
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380025122)), Localizer.Translate(StringResources.eco(1380025591)), null, MessageLevel.Warning);
            return;
        }
        #endregion 打开文件夹对话框

        // Unregistered while the confirm dialog is open, so this view model handles no messages on
        // that token meanwhile; re-registered with ReceiveImportData once the dialog closes,
        // whatever its result.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);

        AppLogger2.LogEvent(UsageEventType.ArchiveImport, UiEventType.OpenRestoreConfirm, "打开恢复确认窗口");

        CustomDialogResult backupHistoryCheckResult = DialogService.ShowCustomDialog(backupHistoryFilePath, false);

        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, ReceiveImportData, true);


        // Only a confirmed dialog with a System, Disk or Files type leads to the restore page; the
        // parameter carries the file name without extension, its path, its last write time and the
        // dialog's parsed preview.
        if (backupHistoryCheckResult.DialogResult)
        {
            switch (backupHistoryCheckResult.Import_BackUp_Type)
            {
                case BackupType.System:
                case BackupType.Disk:
                case BackupType.Files:
                    var backImportBackupData = new ImportBackUpRestoreParameter
                    {
                        BackUp_File_Name = Path.GetFileNameWithoutExtension(backupHistoryFilePath),
                        BackUp_File_Path = backupHistoryFilePath,
                        Backup_Import_Time = File.GetLastWriteTime(backupHistoryFilePath),
                        Backup_Type = backupHistoryCheckResult.Import_BackUp_Type,
                        Backup_Preview_Data = backupHistoryCheckResult.ParseData
                    };

                    var invokeData = new RestorePageParameter
                    {
                        InvokeType = SystemRestoreInvokeType.ImportInvoke,
                        InvokeParameter = backImportBackupData
                    };

                    // Set before sending, so any reply that arrives after navigation is dropped by
                    // ReceiveData.
                    isMsgAlreadyRegister = true;

                    Messenger.Default.Send<RestorePageParameter>(invokeData, MsgType.BackupRestoreAllType);
                    break;


                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Commits the edited entry; on success the snapshot is refreshed to the new state, otherwise
    /// the bound collection is replaced by copies of the snapshot and the edit disappears from the
    /// view.
    /// </summary>
    public void RollbackDocumentChanges(object arg)
    {
        Logger.Info("选择备份内容执行主机备份任务");
        var backupHistoryData = arg as SuccessDocument;
        if (backupHistoryData == null) return;

        if (CommitDocumentChange(backupHistoryData))
        {
            s_maintainedSuccessDocuments = UpgradeBackupTaskDocument(BackupTaskSuccessDocuments);
            return;
        }

        BackupTaskSuccessDocuments = RestoreBackupTaskDocument(s_maintainedSuccessDocuments);
    }

    private void StartArchiveRestore(object arg)
    {
        Logger.Info("还原已备份的数据");
        var backupHistoryData = arg as SuccessDocument;
        if (backupHistoryData == null) return;

        // A record whose file is gone cannot be restored, so the user is sent into the re-link
        // flow for that archive instead.
        if (!File.Exists(backupHistoryData.FilePath))
        {
            ImportArchiveFileForTask(backupHistoryData.Archive_Id);
            return;
        }

        var restoreData = new RestorePageParameter();
        restoreData.InvokeType = SystemRestoreInvokeType.BackupArchiveInvoke;
        // Maps the task type to the restore page's type; any other value leaves
        // CurrentBackupTaskType at its default.
        switch (CurrentTaskBackupType)
        {
            case BackupType.Disk:
                restoreData.CurrentBackupTaskType = CanNoneBackupType.DiskPart;
                break;
            case BackupType.Files:
                restoreData.CurrentBackupTaskType = CanNoneBackupType.Files;
                break;
            case BackupType.System:
                restoreData.CurrentBackupTaskType = CanNoneBackupType.System;
                break;
            default:
                break;
        }
        restoreData.Task_ID = backupHistoryData.TaskId;
        restoreData.Archive_ID = backupHistoryData.Archive_Id;

        isMsgAlreadyRegister = true;

        Messenger.Default.Send<RestorePageParameter>(restoreData, MsgType.BackupRestoreAllType);
    }

    private void OpenBackupArchiveFileFolder(object arg)
    {
        Logger.Info("打开备份历史文件存放的文件夹");

        var backupHistoryData = arg as SuccessDocument;
        if (backupHistoryData == null) return;

        // A missing archive file also leads to re-linking rather than to opening Explorer.
        if (!File.Exists(backupHistoryData.FilePath))
        {
            ImportArchiveFileForTask(backupHistoryData.Archive_Id);
            return;
        }

        string path = backupHistoryData.FilePath;
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(path);

                if (Directory.Exists(directoryPath))
                {
                    // Explorer opens the containing folder; the path is quoted so spaces in it
                    // survive.
                    Process.Start("explorer.exe", "\"" + directoryPath + "\"");
                }
                else
                {
                    Logger.Error("备份历史文件在本机不存在: " + path);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("备份历史文件在本机打开失败: " + ex.Message);
            }
            return;
        }

        Logger.Error("备份历史文件在本机不存在: " + path);
    }


    private void DeleteBackupArchiveData(object arg)
    {
        Logger.Info("删除备份历史文件备份历史文件");

        var backupHistoryData = arg as SuccessDocument;

        try
        {
            if (backupHistoryData == null) return;

            if (!DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1380025844)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Warning))
            {
                return;
            }

            // For file tasks only, logs whether the deleted record is the newest one still marked
            // undeleted, judged by the highest Archive_Id: with undeleted ids 3, 5 and 7, deleting
            // 7 logs the latest value and deleting 5 logs the other one.
            if (CurrentTaskBackupType == BackupType.Files)
            {
                var latestDocument = BackupTaskSuccessDocuments
                    .Where(item => item.IsDeleted == 0)
                    .OrderByDescending(item => item.Archive_Id)
                    .FirstOrDefault();

                var isLatest = latestDocument != null && latestDocument.Archive_Id == backupHistoryData.Archive_Id;
                AppLogger2.LogEvent(UsageEventType.ArchiveDelete, UiEventType.DeleteArchive, isLatest ? StringResources.eco(1379999854) : StringResources.eco(1379999764));
            }

            // Looks up the bound item by Archive_Id; if none matches, nothing is removed, deleted
            // or saved.
            var targetDocument = BackupTaskSuccessDocuments.FirstOrDefault(item => item.Archive_Id == backupHistoryData.Archive_Id);
            if (targetDocument == null)
            {
                Logger.Info(string.Format(StringResources.eco(1380025719), backupHistoryData.Archive_Id));
                return;
            }

            // The row leaves the view and the snapshot before any disk or database work, so
            // failures further down do not bring it back.
            BackupTaskSuccessDocuments.Remove(targetDocument);
            s_maintainedSuccessDocuments = UpgradeBackupTaskDocument(BackupTaskSuccessDocuments);

            // An empty list switches the page to the empty-archive state.
            if (BackupTaskSuccessDocuments.Count() == 0)
            {
                NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
            }

            // The size is read before deletion for the delete log; it stays 0 when the file is
            // already missing.
            long fileSize = 0;
            string filePath = backupHistoryData.FilePath;
            if (File.Exists(filePath))
            {
                fileSize = new FileInfo(filePath).Length;
            }

            try
            {
                string directoryPath = Path.GetDirectoryName(filePath);
                string fileName = Path.GetFileNameWithoutExtension(filePath);

                // When the archive sits in its own folder named like the file without extension
                // (compared ignoring case), the whole folder goes: D:\Bk\T1\A1\A1.tBQ deletes
                // D:\Bk\T1\A1 recursively. Otherwise only the file is deleted.
                if (!string.IsNullOrEmpty(directoryPath)
                    && string.Equals(Path.GetFileName(directoryPath), fileName, StringComparison.OrdinalIgnoreCase)
                    && Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
                else if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                // Disk errors are only logged; the record is still marked deleted below.
                Logger.Info(StringResources.eco(1380025734) + ex.Message + StringResources.eco(1380025766) + filePath);
            }

            // Records are soft-deleted by setting IsDeleted to 1 and saving; they are not removed
            // from the database.
            targetDocument.IsDeleted = 1;
            if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(targetDocument).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                Logger.Info(StringResources.eco(1380025681));
            }

            // The returned task is not awaited, so the method finishes without waiting for the log
            // write.
            BackupLogManager.Instance.AddDeleteDocumentSuccessLogAsync(targetDocument.TaskId, targetDocument.Archive_Id, filePath, fileSize).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380025606) + ex.Message);
        }
    }

    private void ImportMissingArchiveFile(object arg)
    {
        Logger.Info("备份历史文件可能丢失，导入正确路径的备份历史文件");

        var backupHistoryData = arg as SuccessDocument;

        if (backupHistoryData != null)
        {
            ImportArchiveFileForTask(backupHistoryData.Archive_Id);
        }
    }

    private void RunCurrentBackupTask()
    {
        Logger.Info("执行当前任务的备份任务");

        // Without a loaded task there is no id to run, so nothing is sent.
        if (s_currentBackupTaskInfo == null)
        {
            Logger.Info("执行备份任务失败，s_currentBackupTaskInfo 为 null");
            return;
        }

        var pageParameter = new BackupSystemParamer();
        pageParameter.InvokeType = BackupSystemInvokeType.ExcuteBackupList;
        pageParameter.Task_ID = s_currentBackupTaskInfo.TaskId;

        isMsgAlreadyRegister = true;

        Messenger.Default.Send<BackupSystemParamer>(pageParameter, MsgType.BackupTaskList);
    }

    public void NavigateBackToMain()
    {
        isMsgAlreadyRegister = true;
        Messenger.Default.Send<string>(string.Empty, MsgType.BackMainPage);
    }

    public void ShowCurrentTaskDialog()
    {
        if (s_currentBackupTaskInfo == null)
        {
            Logger.Info("打开备份设置界面失败，s_currentBackupTaskInfo 为 null");
            return;
        }

        // The dialog's result is only logged; the page is not reloaded afterwards.
        CommonDialogResult dialogResult = DialogService.ShowCommonDialog(s_currentBackupTaskInfo.TaskId, false);

        Logger.Info(string.Format("打开备份设置界面，窗口返回：{0}——备份任务{1}", dialogResult.DialogResult, s_currentBackupTaskInfo.TaskId));
    }

    private void SelectFileBackupContentFiles()
    {
        using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
        {
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = Localizer.Translate("FileBackupContent_FileDialogAllFileFilter");

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.AddSelectedPaths(openFileDialog.FileNames, LoadMode.Files);
            }
        }
    }

    private void SelectFileBackupContentFolder()
    {
        using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
        {
            folderBrowserDialog.Description = Localizer.Translate("FileBackupContent_FolderDialogDescription");
            folderBrowserDialog.ShowNewFolderButton = false;

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.AddSelectedPaths(new[] { folderBrowserDialog.SelectedPath }, LoadMode.Folder);
            }
        }
    }

    public void AddSelectedPaths(IEnumerable<string> paths, LoadMode source)
    {
        // A loaded task is required because saving writes to its record; blank entries are dropped
        // before anything is counted.
        if (paths == null || s_currentBackupTaskInfo == null)
            return;

        var candidates = paths.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
        if (candidates.Count == 0)
            return;

        // Counted once per call, so one drop of ten paths adds 1 to the drop counter.
        CountFileBackupContentOperate(source);

        bool hasCommitPathAdded = false;
        bool hasAnyObjectAdded = false;

        foreach (var rawPath in candidates)
        {
            try
            {
                // Trims and normalizes to an absolute path so that duplicate checks compare the
                // same form; GetFullPath can throw on malformed input, which the catches below
                // handle.
                var fullPath = Path.GetFullPath(rawPath.Trim());

                // Paths that do not exist are recorded and warned about one at a time, and the
                // loop carries on with the rest.
                if (!File.Exists(fullPath) && !Directory.Exists(fullPath))
                {
                    fileBackupContentUpdates.Add(CopyErrorKind.PathNotExist);

                    DialogService.ShowAsyncMessage(
                        string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(fullPath)),
                        Localizer.Translate(StringResources.eco(1379994538)),
                        null,
                        MessageLevel.Warning);

                    continue;
                }

                // Duplicates are matched ignoring case, so C:\Data and c:\data count as one entry.
                var duplicated = FileBackupContentItems.FirstOrDefault(p =>
                    string.Equals(p.FullPath, fullPath, StringComparison.OrdinalIgnoreCase));

                if (duplicated != null)
                {
                    // A repeated folder gets its size recomputed and forces a save so that its
                    // size can reach the task record again; a repeated file changes nothing but
                    // still triggers the toast.
                    if (duplicated.IsFolder)
                    {
                        duplicated.RefreshSizeInBackground();
                        hasAnyObjectAdded = true;
                    }

                    hasCommitPathAdded = true;
                    fileBackupContentUpdates.Add(CopyErrorKind.Duplicate);
                    continue;
                }

                // New items start their own size calculation in the constructor because no size is
                // passed.
                FileBackupContentItems.Add(new FileBackupItem(fullPath));
                hasAnyObjectAdded = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                fileBackupContentUpdates.Add(CopyErrorKind.NoPermission);
                Logger.Warn("添加备份项目失败(" + rawPath + ")：" + ex.Message);
                DialogService.ShowAsyncMessage(
                    string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(rawPath)),
                    Localizer.Translate(StringResources.eco(1379994538)),
                    null,
                    MessageLevel.Warning);
            }
            catch (Exception ex)
            {
                fileBackupContentUpdates.Add(CopyErrorKind.Unknown);
                Logger.Warn("添加备份项目失败(" + rawPath + ")：" + ex.Message);
                DialogService.ShowAsyncMessage(
                    string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(rawPath)),
                    Localizer.Translate(StringResources.eco(1379994538)),
                    null,
                    MessageLevel.Warning);
            }
        }

        // For example, adding C:\a.txt and C:\A.TXT to an empty list adds the first, records the
        // second as Duplicate, shows the toast and saves once.
        if (hasCommitPathAdded)
        {
            DisplayFileBackupContentToast();
        }

        // A failed save reloads the list from the stored task, so the view matches what is
        // persisted.
        if (hasAnyObjectAdded && !SaveFileBackupContentPathsToCurrentTask())
        {
            LoadFileBackupContentItems(s_currentBackupTaskInfo.TaskId);
        }
    }

    private void DeleteFileBackupContent(object arg)
    {
        var item = arg as FileBackupItem;
        if (item == null || s_currentBackupTaskInfo == null)
        {
            return;
        }

        // Read before removal for the log call.
        var isFolder = item.IsFolder;

        var dialogResult = DialogService.ShowChoiceDialog(
            Localizer.Translate(StringResources.eco(1380028381)),
            Localizer.Translate(StringResources.eco(1379994538)),
            Localizer.Translate(StringResources.eco(1379993552)),
            MessageLevel.Warning);

        // Any answer other than Confirm leaves the list untouched and logs the choice with the
        // current count.
        if (dialogResult != DialogChoice.Confirm)
        {
            BackupEventLogger.LogStateAndCount(isFolder, dialogResult, FileBackupContentItems.Count);
            return;
        }

        FileBackupContentItems.Remove(item);
        // If saving fails, the list is reloaded from storage, which puts the item back, and the
        // success log is skipped.
        if (!SaveFileBackupContentPathsToCurrentTask())
        {
            LoadFileBackupContentItems(s_currentBackupTaskInfo.TaskId);
            return;
        }

        BackupEventLogger.LogStateAndCount(isFolder, dialogResult, FileBackupContentItems.Count);
    }


    private void OpenFileBackupContentSource(object arg)
    {
        var item = arg as FileBackupItem;
        if (item == null)
        {
            return;
        }

        try
        {
            if (File.Exists(item.FullPath))
            {
                // A file is shown selected in its folder through /select; a folder is opened
                // directly.
                Process.Start("explorer.exe", "/select,\"" + item.FullPath + "\"");
            }
            else if (Directory.Exists(item.FullPath))
            {
                Process.Start("explorer.exe", "\"" + item.FullPath + "\"");
            }
            else
            {
                DialogService.ShowAsyncMessage(
                    string.Format(Localizer.Translate(StringResources.eco(1380028011)), item.Name),
                    Localizer.Translate(StringResources.eco(1379994538)),
                    null,
                    MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            Logger.Error("打开备份历史文件在本机的位置失败(" + item.FullPath + ")：" + ex.Message);
        }
    }

    private void SortFileBackupContent(string columnName)
    {
        // Fewer than two items need no ordering, and the direction state is left unchanged in that
        // case.
        if (string.IsNullOrWhiteSpace(columnName) || FileBackupContentItems.Count < 2)
        {
            return;
        }

        // For example, sorting Name twice gives ascending then descending; switching to SizeBytes
        // starts ascending again.
        isFileBackupContentListSortAscending
            = string.Equals(lastFileBackupContentSortColumn, columnName, StringComparison.OrdinalIgnoreCase)
                ? !isFileBackupContentListSortAscending
                : true;
        lastFileBackupContentSortColumn = columnName;

        IEnumerable<FileBackupItem> sorted;

        // Only SizeBytes sorts numerically; every other column name sorts by Name ignoring case.
        if (string.Equals(columnName, "SizeBytes", StringComparison.OrdinalIgnoreCase))
        {
            sorted = isFileBackupContentListSortAscending
                ? FileBackupContentItems.OrderBy(item => item.SizeBytes)
                : FileBackupContentItems.OrderByDescending(item => item.SizeBytes);
        }
        else
        {
            sorted = isFileBackupContentListSortAscending
                ? FileBackupContentItems.OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase)
                : FileBackupContentItems.OrderByDescending(item => item.Name, StringComparer.OrdinalIgnoreCase);
        }

        // A new collection is assigned instead of reordering in place, which raises the
        // FileBackupContentItems change and replaces the bound list.
        FileBackupContentItems = new ObservableCollection<FileBackupItem>(sorted);
    }

    private void CountFileBackupContentOperate(LoadMode source)
    {
        // Sources other than Files, Folder and Drop are not counted.
        switch (source)
        {
            case LoadMode.Files:
                fileBackupContent_FilesCount++;
                break;

            case LoadMode.Folder:
                fileBackupContent_FolderCount++;
                break;

            case LoadMode.Drop:
                fileBackupContent_DroppedCount++;
                break;
        }
    }

    private void ReportFileBackupContentOperateStatistic()
    {
        // Statistics apply only to file tasks; other task types return before the counters are
        // cleared and leave that to ResetBackupState.
        if (CurrentTaskBackupType != BackupType.Files)
        {
            return;
        }

        // For example, two file-dialog adds, no folder adds and one drop give a total of 3, so the
        // summary is logged with the collected outcome kinds.
        var totalCount = fileBackupContent_FilesCount
                         + fileBackupContent_FolderCount
                         + fileBackupContent_DroppedCount;

        // StatusFormatter.AcceptAll decides from the three counts whether the per-source counts
        // are logged.
        if (StatusFormatter.AcceptAll(fileBackupContent_FilesCount,
                fileBackupContent_FolderCount,
                fileBackupContent_DroppedCount))
        {
            BackupEventLogger.LogCounts(fileBackupContent_FilesCount,
                fileBackupContent_FolderCount,
                fileBackupContent_DroppedCount);
        }

        if (totalCount > 0)
        {
            BackupEventLogger.LogItemsSummary(totalCount, fileBackupContentUpdates);
        }

        fileBackupContent_FilesCount = 0;
        fileBackupContent_FolderCount = 0;
        fileBackupContent_DroppedCount = 0;
        fileBackupContentUpdates.Clear();
    }

    private bool SaveFileBackupContentPathsToCurrentTask()
    {
        try
        {
            // Everything the database write needs is captured before the lambda runs, so the
            // lambda works on fixed lists instead of the live collection; a null current task
            // throws here and ends in the catch with false.
            var taskId = s_currentBackupTaskInfo.TaskId;
            var selectedPaths = FileBackupContentItems.Select(item => item.FullPath).ToList();
            // Sums SizeBytes as they stand now; an item whose background size has not arrived yet
            // contributes 0.
            var totalSize = FileBackupContentItems.Sum(item => item.SizeBytes);
            var entries = FileBackupContentItems.Select(item => new FileEntry { Path = item.FullPath, IsFolder = item.IsFolder }).ToList();
            var succeeded = false;

            // The result of ExclusiveRunner.RunExclusive is waited on synchronously; succeeded
            // turns true only after the update call returns, so a missing record or missing send
            // data leaves the result false.
            ExclusiveRunner.RunExclusive(async () =>
            {
                var fileTaskInfo = await BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(taskId).ConfigureAwait(false);

                var sendInfoJson = fileTaskInfo?.BackupMsgSendInfo;
                var sendInfo = sendInfoJson == null
                    ? null
                    : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(sendInfoJson);

                // Both the file-task record and the deserialized send data are required to write
                // the list back.
                if (fileTaskInfo == null || sendInfo?.Data == null)
                {
                    Logger.Error(string.Format(StringResources.eco(1380024689), taskId));
                    return;
                }

                // The selection is stored both as Selected_source_paths and as the single group of
                // Source_paths; LoadFileBackupContentItems reads the first when present and falls
                // back to the second.
                sendInfo.Data.Selected_source_paths = selectedPaths;
                fileTaskInfo.TotalSelectCount = selectedPaths.Count;
                fileTaskInfo.TotalItemSize = totalSize;
                sendInfo.Data.Source_paths = new List<List<string>> { selectedPaths };
                // PageJson.SerializePages combines the JSON with the path and folder entries;
                // LoadFileBackupContentItems reads sizes and folder flags back from this same
                // string through PageJson.
                fileTaskInfo.BackupMsgSendInfo = PageJson.SerializePages(SerializableHelper.SerializeJsonCaseName(sendInfo), entries);

                await BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(fileTaskInfo).ConfigureAwait(false);
                succeeded = true;
            }).ConfigureAwait(false).GetAwaiter().GetResult();

            return succeeded;
        }
        catch (Exception exception)
        {
            Logger.Error(StringResources.eco(1380028325) + exception.Message);
            return false;
        }
    }

    private void DisplayFileBackupContentToast()
    {
        IsFileBackupContentToastVisible = true;

        // The timer is created once with AutoReset off, so it fires a single time per start.
        if (fileBackupContentToastTimer == null)
        {
            fileBackupContentToastTimer = new System.Timers.Timer(5000)
            {
                AutoReset = false
            };
            fileBackupContentToastTimer.Elapsed += HideFileBackupContentToast;
        }
        else
        {
            // Restarting on each call keeps the toast up for 5 seconds after the latest duplicate,
            // not the first.
            fileBackupContentToastTimer.Stop();
        }

        fileBackupContentToastTimer.Start();
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread here, so this setter runs off the
    /// UI thread.
    /// </summary>
    private void HideFileBackupContentToast(object sender, System.Timers.ElapsedEventArgs e)
    {
        IsFileBackupContentToastVisible = false;
    }
    #endregion Invoke And Exit

    #region Support Method

    public void InitializeFromInvoke(ArchiveManageInovkeParameter upgradeInvokeParam)
    {
        Logger.Info(string.Format("本机备份任务 -->UpgradeDatas_Files - INOVKE TYPE -[{0}]", upgradeInvokeParam.PageInovkeType));

        // Both states are reset to the empty import view first, so an unknown invoke type or a
        // missing task leaves the page in that state.
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;

        // Pipe replies on the BackUpAndRestore token go to ReceivePageData for the whole visit,
        // until unloading unregisters them.
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, ReceivePageData, true);
        // The three load paths differ only in which archives stay enabled: all are disabled after
        // the restore page, only missing files are disabled in normal use, and missing files plus
        // the named archive are disabled when coming back from a restore.
        switch (upgradeInvokeParam.PageInovkeType)
        {
            case ArchiveManageInovkeType.NullValueInovke:
                ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
                break;
            case ArchiveManageInovkeType.RestorePageInovke:
                LoadBackupTask(upgradeInvokeParam.Task_ID);
                break;
            case ArchiveManageInovkeType.EnterRestorePageBackInovke:
                LoadTaskAndSelectArchive(upgradeInvokeParam.Task_ID, upgradeInvokeParam.Archive_ID);
                break;
            case ArchiveManageInovkeType.NormalProccessInovke:
                LoadBackupTaskChecked(upgradeInvokeParam.Task_ID);
                break;
            default:
                break;
        }

        // The source list is read only for file tasks, and only when a task was actually loaded.
        if (s_currentBackupTaskInfo != null && CurrentTaskBackupType == BackupType.Files)
        {
            LoadFileBackupContentItems(s_currentBackupTaskInfo.TaskId);
        }
    }

    /// <summary>
    /// Loads the task with every archive row disabled; because the first-init flags are set, these
    /// first name and path assignments only record the values and never rename.
    /// </summary>
    public void LoadBackupTask(long taskID)
    {
        var currentBackupTask = GetBackupTask(taskID);

        if (currentBackupTask == null)
        {
            Logger.Info("更新内容错误,任务遍历为空");
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }

        // Stored before the name and path setters run, since a later rename reads it.
        s_currentBackupTaskInfo = currentBackupTask;

        BackupTaskNameStr = currentBackupTask.TaskName;
        BackupTaskFileSavePath = currentBackupTask.FileSavePath;
        CurrentTaskBackupType = currentBackupTask.TaskType;


        // Disk and partition selections are stored as JSON; nulls are ignored while reading.
        if (!string.IsNullOrWhiteSpace(currentBackupTask.BackupDiskPartData))
        {
            var backupContentDiskInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(currentBackupTask.BackupDiskPartData,
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
            if (backupContentDiskInfo != null)
            {
                UpdateBackupContentDiskInfo(backupContentDiskInfo);
                // The partition count sums the partitions across disks, so two disks with 3 and 1
                // partitions give 4.
                CurrentBackupPartCount = backupContentDiskInfo.Sum(item => item.Partition_Info.Count);
            }
        }

        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;

        // Passing true disables every archive row.
        BackupTaskSuccessDocuments = GetSuccessDocuments(taskID, true);

        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;
            return;
        }

        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }

    /// <summary>
    /// Same load as LoadBackupTask, except that archives stay enabled unless their file is missing.
    /// </summary>
    public void LoadBackupTaskChecked(long taskID)
    {
        var currentBackupTask = GetBackupTask(taskID);

        if (currentBackupTask == null)
        {
            Logger.Info("更新内容错误,任务遍历为空");
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }

        s_currentBackupTaskInfo = currentBackupTask;

        BackupTaskNameStr = currentBackupTask.TaskName;
        BackupTaskFileSavePath = currentBackupTask.FileSavePath;
        CurrentTaskBackupType = currentBackupTask.TaskType;


        if (!string.IsNullOrWhiteSpace(currentBackupTask.BackupDiskPartData))
        {
            var backupContentDiskInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(currentBackupTask.BackupDiskPartData,
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
            if (backupContentDiskInfo != null)
            {
                UpdateBackupContentDiskInfo(backupContentDiskInfo);
                CurrentBackupPartCount = backupContentDiskInfo.Sum(item => item.Partition_Info.Count);
            }
        }

        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;
        BackupTaskSuccessDocuments = GetSuccessDocuments(taskID, false);

        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;
            return;
        }

        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }


    /// <summary>
    /// Same load as LoadBackupTaskChecked, and it also disables the archive given by achiveDataID.
    /// </summary>
    public void LoadTaskAndSelectArchive(long taskID, long achiveDataID)
    {
        var currentBackupTask = GetBackupTask(taskID);

        if (currentBackupTask == null)
        {
            Logger.Info("更新内容错误,任务遍历为空");
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }

        s_currentBackupTaskInfo = currentBackupTask;

        BackupTaskNameStr = currentBackupTask.TaskName;
        BackupTaskFileSavePath = currentBackupTask.FileSavePath;
        CurrentTaskBackupType = currentBackupTask.TaskType;


        if (!string.IsNullOrWhiteSpace(currentBackupTask.BackupDiskPartData))
        {
            var backupContentDiskInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(currentBackupTask.BackupDiskPartData,
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
            if (backupContentDiskInfo != null)
            {
                UpdateBackupContentDiskInfo(backupContentDiskInfo);
                CurrentBackupPartCount = backupContentDiskInfo.Sum(item => item.Partition_Info.Count);
            }
        }

        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;
        BackupTaskSuccessDocuments = GetSuccessDocuments(taskID, false);

        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            // The record is fetched from the database by id and then matched by Archive_Id in the
            // loaded list; if either lookup fails, nothing extra is disabled.
            var archive = GetSpecifiedSuccessDocument(achiveDataID);

            if (archive != null)
            {
                var document = BackupTaskSuccessDocuments.FirstOrDefault(item => item.Archive_Id == archive.Archive_Id);

                if (document != null) document.IsEnabled = false;
            }

            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;

            return;
        }

        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }

    /// <summary>
    /// Starts re-linking an archive record to a file the user picks; the work finishes
    /// asynchronously in ReceiveData once the pipe answers the preview request.
    /// </summary>
    public void ImportArchiveFileForTask(long importBackupFilePathArchiveID)
    {
        Logger.Info(StringResources.eco(1380026176));

        bool isFilesTask = CurrentTaskBackupType == BackupType.Files;
        if (isFilesTask)
        {
            BackupEventLogger.LogBackupTypeName(BackupType.Files);
        }

        // Declining the confirmation logs a cancelled completion directly, because no report is
        // pending yet.
        if (!DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1380026135)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Warning))
        {
            if (isFilesTask)
            {
                BackupEventLogger.LogCompletion(ReportKind.Cancelled, DateTime.UtcNow, ErrorCode.None);
            }
            return;
        }

        // From here on a report is pending, and every exit path below ends it through
        // ReportImportResult or the pipe reply.
        if (isFilesTask)
        {
            importReportStartTime = DateTime.UtcNow;
            isImportReportPending = true;
            BackupEventLogger.LogSimpleEvent();
        }

        string filePath = string.Empty;

        #region 选择备份历史文件

        using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
        {
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "Mini / Easy Tool Files (*.tBQ)|*.tBQ";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                filePath = openFileDialog.FileName;
            else
                filePath = string.Empty;
        }

        // Closing the file dialog without a choice counts as a cancelled import.
        if (string.IsNullOrEmpty(filePath))
        {
            ReportImportResult(ReportKind.Cancelled, ErrorCode.None);
            return;
        }

        // Paths of 260 characters or more are refused and reported as a failed import.
        if (filePath.Length >= 260)
        {
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380025122)), Localizer.Translate(StringResources.eco(1380025591)), null, MessageLevel.Warning);
            ReportImportResult(ReportKind.Failed, ErrorCode.Failed_Unkonow);
            return;
        }

        #endregion 选择备份历史文件

        // The chosen path and the target archive id are held in static fields until
        // ReplaceDocumentFilePath applies them to the matching record.
        s_newFileSavePath = filePath;
        s_upgradedDocumentId = importBackupFilePathArchiveID;
        PreviewBackupFile(filePath);
    }

    /// <summary>
    /// Returns all static and instance state to the not-loaded condition; the statics are reset
    /// first, so the property assignments below take the first-init branches and never rename or
    /// move anything.
    /// </summary>
    public void ResetBackupState()
    {
        Logger.Info(StringResources.eco(1380026159));

        isMsgAlreadyRegister = true;

        s_backupTaskNameStr = string.Empty;
        s_isFistInit = true;
        s_isFistPathInit = true;
        s_isFirstDocumentsInit = true;
        s_backupTaskFileSavePath = string.Empty;

        s_maintainedSuccessDocuments = new List<SuccessDocument>();

        s_upgradedDocumentId = -1;
        s_newFileSavePath = string.Empty;
        s_currentBackupTaskInfo = null;

        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
        // Each first-init flag is set true again after its assignment because the first-init
        // branch clears it, and the next visit needs it true.
        BackupTaskNameStr = string.Empty;
        s_isFistInit = true;
        BackupTaskFileSavePath = string.Empty;
        s_isFistPathInit = true;
        // This assignment goes through the first-init branch and snapshots the new empty
        // collection before the flag is raised again.
        BackupTaskSuccessDocuments = new ObservableCollection<SuccessDocument>();
        s_isFirstDocumentsInit = true;
        CurrentTaskBackupContentInfo = new List<BackupContentDiskInfo>();
        CurrentBackupPartCount = 0;
        FileBackupContentItems = new ObservableCollection<FileBackupItem>();
        fileBackupContent_FilesCount = 0;
        fileBackupContent_FolderCount = 0;
        fileBackupContent_DroppedCount = 0;
        fileBackupContentUpdates.Clear();
        isImportReportPending = false;
        importReportStartTime = DateTime.MinValue;
        // Stopping the timer keeps a pending hide from firing after the reset.
        fileBackupContentToastTimer?.Stop();
        IsFileBackupContentToastVisible = false;
        IsFileBackupContentDropActive = false;

        Logger.Info(StringResources.eco(1380026612));
    }

    /// <summary>
    /// Reads the task's archive records; with disableAll every row is disabled, otherwise only rows
    /// whose file is missing, so a record pointing to a deleted file shows as disabled.
    /// </summary>
    public ObservableCollection<SuccessDocument> GetSuccessDocuments(long taskId, bool disableAll)
    {
        // Blocks on the database read and wraps the result in a new bindable collection.
        var documents = new ObservableCollection<SuccessDocument>(BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult());

        foreach (var document in documents)
        {
            if (disableAll)
            {
                document.IsEnabled = false;
            }
            else if (!File.Exists(document.FilePath))
            {
                document.IsEnabled = false;
            }
        }

        return documents;
    }

    /// <summary>
    /// Refreshes stored partition entries with live data from PipeClient.GetInstance().CloneDisks(), matching
    /// disks by Device_id and partitions by Disk_offset; entries without a match keep their
    /// stored values, and the list is assigned even when no disks come back.
    /// </summary>
    private void UpdateBackupContentDiskInfo(List<BackupContentDiskInfo> backupContentDiskInfo)
    {
        var disks = PipeClient.GetInstance().CloneDisks();

        if (disks != null)
        {
            foreach (var diskInfo in backupContentDiskInfo)
            {
                var disk = disks.FirstOrDefault(item => item.Device_id == diskInfo.Device_ID);
                if (disk == null)
                {
                    continue;
                }

                foreach (var partition in diskInfo.Partition_Info)
                {
                    // A disk whose Partitions is null matches no partition, so its stored entries
                    // stay unchanged.
                    var partitionInfo = disk.Partitions?.FirstOrDefault(item => item.Disk_offset == partition.Part_Offset);

                    if (partitionInfo != null)
                    {
                        partition.Used_Size = partitionInfo.Used_size;
                        partition.Name = partitionInfo.Name;
                        partition.Mount_Point = partitionInfo.Mount_point;
                    }
                }
            }
        }

        CurrentTaskBackupContentInfo = backupContentDiskInfo;
    }

    public SuccessDocument GetSpecifiedSuccessDocument(long documentId)
    {
        return BackupDataAccessHelper.Instance.GetSpecifiedSuccessDocumentsByDocumentIdAsync(documentId).ConfigureAwait(false).GetAwaiter().GetResult();
    }

    public BackupTask GetBackupTask(long taskId)
    {
        return BackupDataAccessHelper.Instance.GetBackupTaskAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Applies a pending re-link once the preview reply arrives: isValid false means the file could
    /// not be read or typed, and a valid reply is accepted only when its guid equals the target
    /// record's BackupGuid.
    /// </summary>
    public void ReplaceDocumentFilePath(string backupGuid, bool isValid)
    {
        try
        {
            if (!isValid)
            {
                Logger.Info(StringResources.eco(1380026779));
                ReportImportResult(ReportKind.Failed, ErrorCode.Failed_Unkonow);
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380026785)), Localizer.Translate(StringResources.eco(1379994538)), string.Empty, MessageLevel.Error);
                return;
            }

            var document = BackupTaskSuccessDocuments.FirstOrDefault(item => item.Archive_Id == s_upgradedDocumentId);

            // The guid check keeps a record from being linked to another archive's file; a record
            // already gone from the list also fails here.
            if (document != null && document.BackupGuid == backupGuid)
            {
                Logger.Info(StringResources.eco(1380026499));
                // The record and the snapshot are updated in memory before the database write, and
                // they stay updated if that write fails.
                document.FilePath = s_newFileSavePath;
                document.IsEnabled = true;
                s_maintainedSuccessDocuments = UpgradeBackupTaskDocument(BackupTaskSuccessDocuments);

                if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(document).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info(StringResources.eco(1380026536));
                    ReportImportResult(ReportKind.Failed, ErrorCode.Failed_Unkonow);
                    return;
                }

                ReportImportResult(ReportKind.Success, ErrorCode.None);
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380026485)), Localizer.Translate(StringResources.eco(1379994538)), string.Empty, MessageLevel.Success);
                return;
            }

            // A guid mismatch or a missing record fails the import with an error message and
            // changes nothing.
            Logger.Info(StringResources.eco(1380026376) + backupGuid);
            ReportImportResult(ReportKind.Failed, ErrorCode.Failed_Unkonow);
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380026871)), Localizer.Translate(StringResources.eco(1379994538)), string.Empty, MessageLevel.Error);
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380026741) + ex.Message);
            ReportImportResult(ReportKind.Failed, ErrorCode.Failed_Unkonow);
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380026785)), Localizer.Translate(StringResources.eco(1379994538)), string.Empty, MessageLevel.Error);
        }
    }

    /// <summary>
    /// Logs at most once per import: the first result after the pending flag is set is reported,
    /// and later calls are ignored.
    /// </summary>
    private void ReportImportResult(ReportKind reportKind, ErrorCode errorCode)
    {
        if (!isImportReportPending)
        {
            return;
        }

        BackupEventLogger.LogCompletion(reportKind, importReportStartTime, errorCode);
        isImportReportPending = false;
    }

    /// <summary>
    /// Validates a rename without touching the disk: FileNameValidator.ReplaceLast derives newSavePath from the
    /// committed path, the committed name and the new name, and false is returned if the target
    /// folder exists, any resulting path reaches 260 characters, or any archive's new directory
    /// already exists.
    /// </summary>
    public bool TryResolveFolderRename(string newTaskName, out string newSavePath)
    {
        newSavePath = string.Empty;

        try
        {
            // FileNameValidator.IsValidFileName must accept the new name before anything
            // else is checked.
            if (!FileNameValidator.IsValidFileName(newTaskName))
            {
                return false;
            }

            // Both committed snapshots are required; they are empty before a task load and after a
            // reset.
            if (string.IsNullOrEmpty(s_backupTaskFileSavePath) || string.IsNullOrEmpty(s_backupTaskNameStr))
            {
                Logger.Info(StringResources.eco(1380026627) + s_backupTaskNameStr + StringResources.eco(1380027099) + s_backupTaskFileSavePath);
                return false;
            }

            newSavePath = FileNameValidator.ReplaceLast(s_backupTaskFileSavePath, s_backupTaskNameStr, newTaskName);
            if (string.IsNullOrEmpty(newSavePath))
            {
                Logger.Info(StringResources.eco(1380027078));
                return false;
            }

            Logger.Info(StringResources.eco(1380027034) + newSavePath);

            // Directory.Move cannot move onto an existing folder, so an existing target is refused
            // here.
            if (Directory.Exists(newSavePath))
            {
                Logger.Info(StringResources.eco(1380027045));
                return false;
            }

            if (newSavePath.Length >= 260)
            {
                Logger.Info(StringResources.eco(1380027007));
                return false;
            }

            // Archive paths are projected by plain substring replacement: with old D:\Bk\T1 and
            // new D:\Bk\T2, D:\Bk\T1\A1\A1.tBQ becomes D:\Bk\T2\A1\A1.tBQ. Records outside the
            // save path are logged and skipped.
            foreach (var document in BackupTaskSuccessDocuments)
            {
                var filePath = document.FilePath;
                if (string.IsNullOrEmpty(filePath))
                {
                    continue;
                }

                if (!filePath.Contains(s_backupTaskFileSavePath))
                {
                    Logger.Info(string.Format(StringResources.eco(1380027381), document.Archive_Id));
                    continue;
                }

                var newFilePath = filePath.Replace(s_backupTaskFileSavePath, newSavePath);
                var newDirectoryPath = Path.GetDirectoryName(newFilePath);

                if (Directory.Exists(newDirectoryPath))
                {
                    Logger.Info(StringResources.eco(1380026936) + newDirectoryPath);
                    return false;
                }

                if (newFilePath.Length >= 260)
                {
                    Logger.Info(StringResources.eco(1380027007));
                    return false;
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380027271) + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Moves the task folder to newSavePath and stores the change; when the folder is missing, only
    /// the database is updated. Returns false, and moves the folder back where it can, if the
    /// database update fails or an exception occurs.
    /// </summary>
    public bool RenameBackupFolder(string newSavePath)
    {
        bool folderMoved = false;

        try
        {
            // The task folder may already be gone; both branches still update the task record and
            // the file-task target.
            if (Directory.Exists(s_backupTaskFileSavePath))
            {
                Logger.Info(StringResources.eco(1380027307) + s_backupTaskFileSavePath + StringResources.eco(1380027201) + newSavePath);

                if (s_currentBackupTaskInfo == null)
                {
                    Logger.Info(StringResources.eco(1380027213));
                    return false;
                }

                // folderMoved records that the disk changed, so the catch below knows to move it
                // back.
                Directory.Move(s_backupTaskFileSavePath, newSavePath);
                folderMoved = true;

                Logger.Info(StringResources.eco(1380027158) + newSavePath);

                // The new record copies the loaded task's fields and takes the name already set on
                // the property plus the new path.
                var updatedTask = new BackupTask
                {
                    TaskId = s_currentBackupTaskInfo.TaskId,
                    TaskName = BackupTaskNameStr,
                    TaskType = s_currentBackupTaskInfo.TaskType,
                    TaskStatus = s_currentBackupTaskInfo.TaskStatus,
                    FileSavePath = newSavePath,
                    LastSuccessTime = s_currentBackupTaskInfo.LastSuccessTime,
                    BackupDiskPartData = s_currentBackupTaskInfo.BackupDiskPartData,
                    IsDeleted = s_currentBackupTaskInfo.IsDeleted
                };

                if (!BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(updatedTask).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info(StringResources.eco(1380027194));
                    // A failed task update moves the folder back so the disk and the database
                    // agree.
                    Directory.Move(newSavePath, s_backupTaskFileSavePath);
                    return false;
                }

                // The in-memory task is updated only after the database accepted the change.
                s_currentBackupTaskInfo.TaskName = BackupTaskNameStr;
                s_currentBackupTaskInfo.FileSavePath = newSavePath;
                UpdateFileTaskTargetDirectory(newSavePath);

                try
                {
                    // Each archive path under the old folder is rewritten and saved on its own; a
                    // failed save restores that record's old path in memory and the loop
                    // continues, and exceptions here are logged without failing the rename.
                    foreach (var document in BackupTaskSuccessDocuments)
                    {
                        var oldFilePath = document.FilePath;
                        if (oldFilePath.Contains(s_backupTaskFileSavePath))
                        {
                            document.FilePath = oldFilePath.Replace(s_backupTaskFileSavePath, newSavePath);

                            if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(document).ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                document.FilePath = oldFilePath;
                                Logger.Info(string.Format(StringResources.eco(1380027613), document.Archive_Id));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Info(StringResources.eco(1380027546) + ex.Message);
                }

                // The snapshot follows the rewritten paths, so a later rollback restores them and
                // not the old ones.
                s_maintainedSuccessDocuments = UpgradeBackupTaskDocument(BackupTaskSuccessDocuments);
            }
            else
            {
                // Missing folder: there is nothing to move, so only the task record and the
                // file-task target are updated.
                Logger.Info(StringResources.eco(1380027475) + s_backupTaskFileSavePath + StringResources.eco(1380027201) + newSavePath);

                if (s_currentBackupTaskInfo == null)
                {
                    Logger.Info(StringResources.eco(1380027213));
                    return false;
                }

                var updatedTask = new BackupTask
                {
                    TaskId = s_currentBackupTaskInfo.TaskId,
                    TaskName = BackupTaskNameStr,
                    TaskType = s_currentBackupTaskInfo.TaskType,
                    TaskStatus = s_currentBackupTaskInfo.TaskStatus,
                    FileSavePath = newSavePath,
                    LastSuccessTime = s_currentBackupTaskInfo.LastSuccessTime,
                    BackupDiskPartData = s_currentBackupTaskInfo.BackupDiskPartData,
                    IsDeleted = s_currentBackupTaskInfo.IsDeleted
                };

                if (!BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(updatedTask).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info(StringResources.eco(1380027194));
                    return false;
                }

                s_currentBackupTaskInfo.TaskName = BackupTaskNameStr;
                s_currentBackupTaskInfo.FileSavePath = newSavePath;
                UpdateFileTaskTargetDirectory(newSavePath);
            }

            return true;
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380027496) + ex.Message);

            // A failure while moving the folder back is swallowed; the method still returns false.
            try
            {
                if (folderMoved)
                {
                    Logger.Info(StringResources.eco(1380027440));
                    Directory.Move(newSavePath, s_backupTaskFileSavePath);
                }
            }
            catch
            {
            }

            return false;
        }
    }

    /// <summary>
    /// For file tasks, writes the new folder into the file-task record's TargetDirPath; failures
    /// are only logged, so the rename still counts as successful.
    /// </summary>
    private void UpdateFileTaskTargetDirectory(string targetDirectory)
    {
        if (s_currentBackupTaskInfo == null || s_currentBackupTaskInfo.TaskType != BackupType.Files)
        {
            return;
        }

        try
        {
            ExclusiveRunner.RunExclusive(async () =>
            {
                var fileTaskInfo = await BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(s_currentBackupTaskInfo.TaskId).ConfigureAwait(false);

                if (fileTaskInfo == null)
                {
                    Logger.Info(string.Format(StringResources.eco(1380024745), s_currentBackupTaskInfo.TaskId));
                    return;
                }

                fileTaskInfo.TargetDirPath = targetDirectory;
                await BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(fileTaskInfo).ConfigureAwait(false);
            }).ConfigureAwait(false).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380027859) + ex.Message);
        }
    }

    /// <summary>
    /// Applies an edited archive entry to the disk and the database: the snapshot entry with the
    /// same Archive_Id supplies the old path, and the argument supplies the new one.
    /// </summary>
    private bool CommitDocumentChange(SuccessDocument document)
    {
        bool fileMoved = false;
        bool directoryMoved = false;
        string originalDirectory = string.Empty;
        string originalFilePath = string.Empty;
        string newDirectory = string.Empty;
        string newFilePath = string.Empty;

        try
        {
            var originalDocument = s_maintainedSuccessDocuments.FirstOrDefault(item => item.Archive_Id == document.Archive_Id);
            if (originalDocument == null)
            {
                Logger.Info(StringResources.eco(1380027903));
                return false;
            }

            originalDirectory = Path.GetDirectoryName(originalDocument.FilePath);
            originalFilePath = originalDocument.FilePath;
            Logger.Info(StringResources.eco(1380027779) + originalFilePath);

            // Disk work happens only if the old file still exists; otherwise only the database
            // record is updated.
            if (File.Exists(originalDocument.FilePath))
            {
                newDirectory = Path.GetDirectoryName(document.FilePath);
                newFilePath = document.FilePath;
                Logger.Info(StringResources.eco(1380027833) + newFilePath);

                // When the directory part changed, the whole directory moves first and the file is
                // then renamed inside it. For example, C:\B\A1\A1.tBQ edited to C:\B\A2\A2.tBQ
                // moves C:\B\A1 to C:\B\A2, then C:\B\A2\A1.tBQ to C:\B\A2\A2.tBQ.
                if (originalDirectory != newDirectory)
                {
                    Directory.Move(originalDirectory, newDirectory);
                    directoryMoved = true;
                }

                var movedFilePath = originalFilePath.Replace(originalDirectory, newDirectory);
                Logger.Info(StringResources.eco(1380027735) + movedFilePath);
                File.Move(movedFilePath, newFilePath);
                fileMoved = true;

                // If the database refuses the change, the moves are undone in reverse order, and
                // false tells the caller to restore the list from the snapshot.
                if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(document).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info(StringResources.eco(1380027761));

                    if (directoryMoved)
                    {
                        Directory.Move(newDirectory, originalDirectory);
                    }

                    File.Move(newFilePath.Replace(newDirectory, originalDirectory), originalFilePath);
                    return false;
                }

                return true;
            }

            if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(document).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                Logger.Info(StringResources.eco(1380027761));
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.eco(1380027648) + ex.Message);

            // The rollback after an exception uses the flags to undo only the steps that happened;
            // a failure of the rollback itself is logged.
            try
            {
                if (directoryMoved && !string.IsNullOrEmpty(originalDirectory) && !string.IsNullOrEmpty(newDirectory))
                {
                    Logger.Info(StringResources.eco(1380027440));
                    Directory.Move(newDirectory, originalDirectory);
                }

                if (fileMoved && !string.IsNullOrEmpty(originalFilePath) && !string.IsNullOrEmpty(newFilePath))
                {
                    Logger.Info(StringResources.eco(1380027693));
                    File.Move(newFilePath.Replace(newDirectory, originalDirectory), originalFilePath);
                }
            }
            catch (Exception)
            {
                Logger.Info(StringResources.eco(1380028111));
            }

            return false;
        }
    }

    /// <summary>
    /// Rebuilds the list from the stored file-task record; on any exception the items read so far
    /// are kept, which may be none.
    /// </summary>
    private void LoadFileBackupContentItems(long taskId)
    {
        var items = new ObservableCollection<FileBackupItem>();

        try
        {
            var fileTaskInfo = BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();

            var sendInfoJson = fileTaskInfo?.BackupMsgSendInfo;
            var sendInfo = sendInfoJson == null
                ? null
                : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(sendInfoJson);

            var sizeMap = PageJson.ToSizeDictionary(fileTaskInfo?.BackupMsgSendInfo);
            // Folder flags are keyed by path ignoring case; two entries that differ only in case
            // make ToDictionary throw, which lands in the catch.
            var folderFlags = PageJson.ParsePages(fileTaskInfo?.BackupMsgSendInfo)
                .ToDictionary(entry => entry.Path, entry => (bool?)entry.IsFolder, StringComparer.OrdinalIgnoreCase);

            List<List<string>> sourcePathGroups;
            var selectedPaths = sendInfo?.Data?.Selected_source_paths;
            // Selected_source_paths is used when it is present and CollectionHelpers.HasItems accepts
            // it; otherwise all Source_paths groups are flattened.
            if (selectedPaths != null && CollectionHelpers.HasItems(selectedPaths))
            {
                sourcePathGroups = new List<List<string>> { sendInfo.Data.Selected_source_paths };
            }
            else
            {
                sourcePathGroups = sendInfo?.Data?.Source_paths ?? new List<List<string>>();
            }

            // Null groups and blank paths are dropped and duplicates removed ignoring case, so the
            // groups [C:\a, c:\A] and null yield one path.
            var paths = sourcePathGroups
                .Where(group => group != null)
                .SelectMany(group => group)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            foreach (var path in paths)
            {
                // PageJson.ResolveSize receives the stored size map, the path count and the stored
                // total, or -1 when there is no record.
                var knownSize = PageJson.ResolveSize(sizeMap, path, paths.Count, fileTaskInfo?.TotalItemSize ?? -1d);
                bool? isFolder;
                // A path without a stored flag passes null, so FileBackupItem checks the disk
                // instead.
                folderFlags.TryGetValue(path, out isFolder);
                items.Add(new FileBackupItem(path, knownSize, isFolder));
            }
        }
        catch (Exception ex)
        {
            Logger.Error(string.Format(StringResources.eco(1380028143), taskId, ex.Message));
        }

        FileBackupContentItems = items;
    }

    /// <summary>
    /// Builds a new list holding DeepCopyAsUnallocated of each element; the list itself is separate
    /// from the bound collection, so later adds, removals and reorders of that collection do not
    /// alter it.
    /// </summary>
    private List<SuccessDocument> UpgradeBackupTaskDocument(ObservableCollection<SuccessDocument> sourceDocuments)
    {
        var upgradedDocuments = new List<SuccessDocument>();

        foreach (var item in sourceDocuments)
        {
            upgradedDocuments.Add(item.DeepCopyAsUnallocated());
        }

        return upgradedDocuments;
    }


    /// <summary>
    /// Works in the opposite direction to UpgradeBackupTaskDocument: produces a fresh bindable
    /// collection from the snapshot and leaves the snapshot list itself unchanged.
    /// </summary>
    private ObservableCollection<SuccessDocument> RestoreBackupTaskDocument(List<SuccessDocument> sourceDocuments)
    {
        var upgradedDocuments = new ObservableCollection<SuccessDocument>();

        foreach (var item in sourceDocuments)
        {
            upgradedDocuments.Add(item.DeepCopyAsUnallocated());
        }

        return upgradedDocuments;
    }

    /// <summary>
    /// Asks the pipe service to identify a backup file; Request_cmd 20 is the same value
    /// ReceiveData filters replies on, so the two must change together.
    /// </summary>
    private void PreviewBackupFile(string filePath)
    {
        var previewSendInfo = new BackupFileTypePreviewSendInfo
        {
            Backup_file_path = filePath,
        };

        var jsonData = SerializableHelper.SerializeJsonCaseName(previewSendInfo);


        // Data_size is the byte count of the serialized JSON in Encoding.Default, the system's
        // ANSI code page.
        var sendInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>
        {
            Request_cmd = 20,
            Control_cmd = ControlCommand.Start,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(jsonData),
            Data = previewSendInfo
        };


        // The send runs on the thread pool, so the UI thread does not wait on the pipe.
        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo));

        StartTimer(10000);
    }

    /// <summary>
    /// Shared handler for both registrations: it ignores replies once the page has handed off,
    /// handles only Request_cmd 20 at the Finish stage, and turns each outcome into a
    /// ReplaceDocumentFilePath call.
    /// </summary>
    private void ReceiveData(BaseLibCommunicationInfo<string> currentRevMsg)
    {
        if (isMsgAlreadyRegister)
        {
            Logger.Info("BackupSystemModelData->ReceiveData : 自动归档消息已处理，忽略当前消息");
            return;
        }

        try
        {
            if (20 == currentRevMsg.Request_cmd)
            {
                if (currentRevMsg.Status != ExecutionStage.Finish)
                {
                    return;
                }

                // Error code 0 with a System, Disk or Files type counts as a valid file; a null
                // payload, any other type or a non-zero code is reported as invalid.
                if ((int)currentRevMsg.Error_code == 0)
                {
                    var receiveData = Newtonsoft.Json.JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(currentRevMsg.Data, new Newtonsoft.Json.JsonSerializerSettings
                    {
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    });

                    CloseTimer();

                    if (receiveData != null)
                    {
                        switch (receiveData.Backup_type)
                        {
                            case BackupType.Disk:
                                ReplaceDocumentFilePath(receiveData.Backup_guid, true);
                                break;


                            case BackupType.Files:
                                Logger.Info("文件备份不展示备份历史文件预览内容,不需要刷新备份历史文件数量列表");
                                ReplaceDocumentFilePath(receiveData.Backup_guid, true);
                                break;


                            case BackupType.System:
                                ReplaceDocumentFilePath(receiveData.Backup_guid, true);
                                break;


                            default:

                                Logger.Info(string.Format("当前解析文件备份内容类型{0}错误", receiveData.Backup_type));
                                ReplaceDocumentFilePath(string.Empty, false);
                                break;

                        }
                    }
                    else
                    {
                        Logger.Info("解析备份历史文件信息，解析后内容为空");
                        ReplaceDocumentFilePath(string.Empty, false);
                    }
                }
                else
                {
                    Logger.Info("备份历史文件预览读取数据文件失败");
                    CloseTimer();
                    ReplaceDocumentFilePath(string.Empty, false);
                }
            }
        }
        catch (Exception)
        {
            // Exceptions are logged and swallowed; no import result is reported from this path.
            Logger.Error("获取本机存储的备份历史文件类型失败 --> 接受操作消息异常");
        }
    }


    private void ReceiveImportData(BaseLibCommunicationInfo<string> currentRevMsg)
    {
        ReceiveData(currentRevMsg);
    }

    private void ReceivePageData(BaseLibCommunicationInfo<string> currentRevMsg)
    {
        ReceiveData(currentRevMsg);
    }
    #endregion Support Method

    public sealed partial class FileBackupItem : TS.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Normalizes the path, takes the folder flag from the caller or else from the disk, and
        /// derives the display name from the last segment; for a drive root such as C:\ that
        /// segment is empty, so Name falls back to the full path.
        /// </summary>
        public FileBackupItem(string fullPath, long? knownSize = null, bool? isFolder = null)
        {
            FullPath = Path.GetFullPath(fullPath);
            IsFolder = isFolder.HasValue ? isFolder.GetValueOrDefault() : Directory.Exists(FullPath);

            Name = Path.GetFileName(FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = FullPath;
            }

            // Negative known sizes are clamped to 0; without a known size the text shows a
            // placeholder and a background calculation starts, while a knownSize of 2048 shows
            // formatted text at once.
            SizeBytes = Math.Max(0L, knownSize ?? 0L);
            SizeText = knownSize.HasValue ? FormatSize(SizeBytes) : Localizer.Translate(StringResources.eco(1380025052));

            if (!knownSize.HasValue)
            {
                RefreshSizeInBackground();
            }
        }

        public string FullPath { get; private set; }

        public string Name { get; private set; }

        public bool IsFolder { get; private set; }

        public long SizeBytes { get; private set; }

        public string SizeText { get; private set; }

        /// <summary>
        /// Queues SizeRequest.UpdateItemSize on the thread pool with this item and the path captured now; the
        /// call returns at once.
        /// </summary>
        public void RefreshSizeInBackground()
        {
            var request = new SizeRequest
            {
                item = this,
                targetPath = FullPath
            };

            Task.Run(new Action(request.UpdateItemSize));
        }

        /// <summary>
        /// Sums file lengths under a folder with an explicit stack rather than recursion, so deep
        /// trees do not grow the call stack; unreadable files or directories are skipped and give a
        /// partial total, and a plain file that no longer exists counts as 0.
        /// </summary>
        private static long CalculateSize(string path, bool isFolder)
        {
            try
            {
                if (!isFolder)
                {
                    return File.Exists(path) ? new FileInfo(path).Length : 0L;
                }

                long totalBytes = 0L;
                var pendingDirectories = new Stack<string>();
                pendingDirectories.Push(path);

                while (pendingDirectories.Count > 0)
                {
                    var currentDirectory = pendingDirectories.Pop();

                    try
                    {
                        foreach (var file in Directory.EnumerateFiles(currentDirectory))
                        {
                            try
                            {
                                totalBytes += new FileInfo(file).Length;
                            }
                            catch (IOException)
                            {
                            }
                            catch (UnauthorizedAccessException)
                            {
                            }
                        }

                        foreach (var directory in Directory.EnumerateDirectories(currentDirectory))
                        {
                            pendingDirectories.Push(directory);
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }

                return totalBytes;
            }
            catch (IOException)
            {
                return 0L;
            }
            catch (UnauthorizedAccessException)
            {
                return 0L;
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the last of the five units is reached;
        /// plain bytes use one format string and scaled values another. For example, 1536 gives 1.5
        /// with units[1], and 500 stays at units[0].
        /// </summary>
        private static string FormatSize(long bytes)
        {
            string[] units =
            {
                StringResources.eco(1380018780),
                StringResources.eco(1380025087),
                StringResources.eco(1380025062),
                StringResources.eco(1380005762),
                StringResources.eco(1380025069)
            };

            double size = Math.Max(0L, bytes);
            int unitIndex = 0;

            while (size >= 1024d && unitIndex < units.Length - 1)
            {
                size /= 1024d;
                unitIndex++;
            }

            if (unitIndex != 0)
            {
                return string.Format(StringResources.eco(1380024980), size, units[unitIndex]);
            }

            return string.Format(StringResources.eco(1380024969), size, units[unitIndex]);
        }

        internal sealed partial class SizeRequest
        {
            /// <summary>
            /// Filled by RefreshSizeInBackground with the path as it was when the request was made
            /// and the item that owns it.
            /// </summary>
            public string targetPath;
            public FileBackupItem item;

            public void UpdateItemSize()
            {
                var bytes = CalculateSize(targetPath, item.IsFolder);
                item.SizeBytes = bytes;
                item.SizeText = FormatSize(bytes);
                item.RaisePropertyChanged("SizeBytes");
                item.RaisePropertyChanged("SizeText");
            }
        }

        internal sealed class SizeCalculationState
        {
            public bool isComplete;
            public long totalBytes;
            public SizeRequest request;
        }
    }
}
