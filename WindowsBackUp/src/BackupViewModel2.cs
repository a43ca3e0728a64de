using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupViewModel2 : DiskViewModel {
    private System.Threading.Timer refreshTimer;

    private bool isPageLoaded;

    private bool isRefreshing;

    private bool isPauseRequested;

    private WindowsBackUp.Models.Enums.SystemBackupViewType viewType;

    private bool isBaseLibraryStarted;

    /// <summary>
    /// This collection and ExcutingBackupTasks start as null until assigned. The log collections
    /// below start as empty instances.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupTaskModel> backupTasks;

    private System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupTaskModel> excutingBackupTasks;

    private TaskRunState taskComboxStatus;

    private System.Windows.Threading.DispatcherTimer dispatcherTimer;

    private int scrollIndex;

    private bool isBackupLog;

    private bool isShutDown;

    private bool isExcuting;

    private bool isShowPauseText;

    private bool isWaitCheck;

    private int failTaskCount;

    private int totalMissions;

    private int archiveCount;

    private WindowsBackUp.Models.BackupBindingData.BackupLogTaskInfo selectLogTask;

    private readonly object syncLock = new object();

    private System.Collections.Generic.List<long> pendingTaskIds = new System.Collections.Generic.List<long>();

    private System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<WindowsBackUp.Models.BackupBindingData.BackupContentDiskInfo>> diskContentsByTask = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<WindowsBackUp.Models.BackupBindingData.BackupContentDiskInfo>>();

    private System.Collections.Generic.Dictionary<long, long> taskBackupIds = new System.Collections.Generic.Dictionary<long, long>();

    private System.Collections.Generic.List<long> taskTipTaskIds = new System.Collections.Generic.List<long>();

    private string currentScrollingTaskName = string.Empty;

    private string currentTaskCounter = string.Empty;

    private string lastBackupTime = string.Empty;

    private string totalBackupSize = string.Empty;

    private System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogTaskInfo> backLogTasks = new System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogTaskInfo>();

    private System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogModel> backLogModels = new System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogModel>();

    public BackupViewModel2() {
    }

    public WindowsBackUp.Models.Enums.SystemBackupViewType ViewType {
        get {
            return viewType;
        }
        set {
            viewType = value;
            RaisePropertyChanged(ExecutionGuard.aup(249361352));
        }
    }

    public bool IsBaseLibraryStarted {
        get {
            return isBaseLibraryStarted;
        }
        set {
            isBaseLibraryStarted = value;
            RaisePropertyChanged(ExecutionGuard.aup(249361337));
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupTaskModel> BackupTasks {
        get {
            return backupTasks;
        }
        set {
            // Reference comparison: assigning the same collection instance raises no notification,
            // even if its contents changed.
            if (backupTasks != value) {
                backupTasks = value;
                RaisePropertyChanged(ExecutionGuard.aup(249361310));
            }
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupTaskModel> ExcutingBackupTasks {
        get {
            return excutingBackupTasks;
        }
        set {
            if (excutingBackupTasks != value) {
                excutingBackupTasks = value;
                RaisePropertyChanged(ExecutionGuard.aup(249361292));
            }
        }
    }

    /// <summary>
    /// No-op when the value is unchanged. Switching to Excuting refreshes the executing task list.
    /// Any other state stops the progress timer.
    /// </summary>
    public TaskRunState TaskComboxStatu {
        get {
            return taskComboxStatus;
        }
        set {
            if (taskComboxStatus != value) {
                taskComboxStatus = value;
                RaisePropertyChanged(ExecutionGuard.aup(249334898));
                if (value == TaskRunState.Excuting) {
                    RefreshExecutingTasks();
                    return;
                }
                StopProgressTimer();
            }
        }
    }

    public string CurrentScrollingTaskName {
        get {
            return currentScrollingTaskName;
        }
        set {
            if (currentScrollingTaskName != value) {
                currentScrollingTaskName = value;
                RaisePropertyChanged(ExecutionGuard.aup(249334876));
            }
        }
    }

    public string CurrentTaskCounter {
        get {
            return currentTaskCounter;
        }
        set {
            if (currentTaskCounter != value) {
                currentTaskCounter = value;
                RaisePropertyChanged(ExecutionGuard.aup(249334845));
            }
        }
    }

    /// <summary>
    /// This and the other plain setters raise PropertyChanged even when the value is unchanged. The
    /// collection and string setters compare first.
    /// </summary>
    public bool IsBackupLog {
        get {
            return isBackupLog;
        }
        set {
            isBackupLog = value;
            RaisePropertyChanged(ExecutionGuard.aup(249334820));
        }
    }

    public bool IsShutDown {
        get {
            return isShutDown;
        }
        set {
            isShutDown = value;
            RaisePropertyChanged(ExecutionGuard.aup(249334802));
        }
    }

    public bool IsExcuting {
        get {
            return isExcuting;
        }
        set {
            isExcuting = value;
            RaisePropertyChanged(ExecutionGuard.aup(249334785));
        }
    }

    public bool IsShowPauseText {
        get {
            return isShowPauseText;
        }
        set {
            isShowPauseText = value;
            RaisePropertyChanged(ExecutionGuard.aup(249335024));
        }
    }

    public bool IsWaitCheck {
        get {
            return isWaitCheck;
        }
        set {
            isWaitCheck = value;
            RaisePropertyChanged(ExecutionGuard.aup(249335002));
        }
    }

    public int FailTaskCount {
        get {
            return failTaskCount;
        }
        set {
            failTaskCount = value;
            RaisePropertyChanged(ExecutionGuard.aup(249334984));
        }
    }

    public int TotalMissions {
        get {
            return totalMissions;
        }
        set {
            totalMissions = value;
            RaisePropertyChanged(ExecutionGuard.aup(249320702));
        }
    }

    public string LastBackupTime {
        get {
            return lastBackupTime;
        }
        set {
            lastBackupTime = value;
            RaisePropertyChanged(ExecutionGuard.aup(249320671));
        }
    }

    public string TotalBackupSize {
        get {
            return totalBackupSize;
        }
        set {
            totalBackupSize = value;
            RaisePropertyChanged(ExecutionGuard.aup(249334964));
        }
    }

    public int ArchiveCount {
        get {
            return archiveCount;
        }
        set {
            archiveCount = value;
            RaisePropertyChanged(ExecutionGuard.aup(249320634));
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogTaskInfo> BackLogTasks {
        get {
            return backLogTasks;
        }
        set {
            if (backLogTasks != value) {
                backLogTasks = value;
                RaisePropertyChanged(ExecutionGuard.aup(249334942));
            }
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<WindowsBackUp.Models.BackupBindingData.BackupLogModel> BackLogModels {
        get {
            return backLogModels;
        }
        set {
            if (backLogModels != value) {
                backLogModels = value;
                RaisePropertyChanged(ExecutionGuard.aup(249334923));
            }
        }
    }

    /// <summary>
    /// Logs reload only when a different item is selected, so setting the same item again does not
    /// refresh them.
    /// </summary>
    public WindowsBackUp.Models.BackupBindingData.BackupLogTaskInfo SelectLogTask {
        get {
            return selectLogTask;
        }
        set {
            if (selectLogTask != value) {
                selectLogTask = value;
                RaisePropertyChanged(ExecutionGuard.aup(249335159));
                ShowTaskLogs();
            }
        }
    }

    /// <summary>
    /// Each read of a command property creates a new DelegateCommand instance. A binding that
    /// evaluates the property again gets a different object.
    /// </summary>
    public TS.MvvmLight.Command.DelegateCommand<object> TaskListOrLogCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(SetBackupLogFlag));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskStartRunCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(RetryOrResetTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskPauseCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(StopBackupTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskContinueRunCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(ResumeBackupTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskRetryCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(RestartBackupTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskCancelCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(CancelBackupTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> OpenTaskFolderCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(OpenBackupFolder));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> DeleteTaskCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(DeleteBackupTask));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> TaskRestoreCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(TaskReStart));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> DropToDocumentManagerCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(SendArchiveManageRequest));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand DropToCreateBackupCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(SendCreateBackupMessage));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand DropToCreateRescueUSBCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(SendRescueUsbRequest));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand ImportAndRestoreCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(ImportBackupFile));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand TaskListDropDownOpenCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(ReturnToTaskList));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand TaskListMouseDownCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(ReportIdleTaskList));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand ChangeShutDownCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(ToggleShutDown));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand ExecuteExportTaskLogsCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(OpenLogPath));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> ExecuteOpenFloderPathBackupSucCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(OpenLogFileFolder));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand DeleteCurrentTaskLogsCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand(new System.Action(ClearTaskLog));
        }
    }

    public TS.MvvmLight.Command.DelegateCommand<object> ExcuteBackupTaskSettingCommand {
        get {
            return new TS.MvvmLight.Command.DelegateCommand<object>(new System.Action<object>(EditTaskPlan));
        }
    }

    /// <summary>
    /// Registers both messenger handlers on every load, before the parameter is read. Any exception
    /// is only logged; if it is thrown before StartRefreshTimer, the refresh timer stays off for
    /// this load.
    /// </summary>
    public override void OnLoaded(object obj) {
        try {
            AppLogger3.LogInfo(ExecutionGuard.aup(249335139));
            base.OnLoaded(obj);
            PipeClient diskScanService = PipeClient.GetInstance();
            diskScanService.LoadDisksAsync();
            TS.MvvmLight.Messaging.Messenger.Default.Register<WindowsBackUp.Models.PipeMsgModels.BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, new System.Action<WindowsBackUp.Models.PipeMsgModels.BaseLibCommunicationInfo<string>>(HandleStringMessage), true);
            TS.MvvmLight.Messaging.Messenger.Default.Register<long>(this, WindowsBackUp.Models.Enums.MsgType.AddScheduledTask, new System.Action<long>(OnScheduledTaskAdded), true);
            WindowsBackUp.Models.PageInvokeParameter.BackupSystemParamer backupSystemParamer1 = obj as WindowsBackUp.Models.PageInvokeParameter.BackupSystemParamer;
            // Without a BackupSystemParamer the view type and task list are left as they were, but
            // the refresh timer still starts.
            if (backupSystemParamer1 == null) {
                AppLogger3.LogInfo(ExecutionGuard.aup(249335491));
            } else {
                AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249335097), backupSystemParamer1.InvokeType, backupSystemParamer1.Task_ID));
                switch (backupSystemParamer1.InvokeType) {
                    case WindowsBackUp.Models.Enums.BackupSystemInvokeType.NormalBackupList: {
                        AppLogger3.LogInfo(ExecutionGuard.aup(249335040));
                        ViewType = WindowsBackUp.Models.Enums.SystemBackupViewType.TaskList;
                        ResetBackupState();
                        UpdateTaskComboxStatus();
                        break;
                    }
                    case WindowsBackUp.Models.Enums.BackupSystemInvokeType.ExcuteBackupList: {
                        AppLogger3.LogInfo(ExecutionGuard.aup(249335263));
                        ViewType = WindowsBackUp.Models.Enums.SystemBackupViewType.TaskList;
                        ResetBackupState();
                        // A Task_ID of -1 or below means no task to start. The state is still
                        // reset and the overview still loaded.
                        if (backupSystemParamer1.Task_ID <= -1) {
                            AppLogger3.LogWarn(ExecutionGuard.aup(249335198));
                        } else {
                            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249335229), backupSystemParamer1.Task_ID));
                            // Tasks started here pass false as the second argument. Tasks arriving
                            // from backup creation pass true.
                            StartBackupTask(backupSystemParamer1.Task_ID, false);
                        }
                        UpdateTaskComboxStatus();
                        break;
                    }
                    case WindowsBackUp.Models.Enums.BackupSystemInvokeType.FromCreateBackup: {
                        AppLogger3.LogInfo(ExecutionGuard.aup(249335413));
                        ViewType = WindowsBackUp.Models.Enums.SystemBackupViewType.TaskList;
                        ResetBackupState();
                        if (backupSystemParamer1.Task_ID <= -1) {
                            AppLogger3.LogWarn(ExecutionGuard.aup(249335325));
                        } else {
                            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249335360), backupSystemParamer1.Task_ID));
                            StartBackupTask(backupSystemParamer1.Task_ID, true);
                        }
                        UpdateTaskComboxStatus();
                        break;
                    }
                    // Unknown invoke types change nothing but the log. The view type and task data
                    // keep their earlier values.
                    default: {
                        AppLogger3.LogWarn(string.Format(ExecutionGuard.aup(249335536), backupSystemParamer1.InvokeType));
                        break;
                    }
                }
            }
            StartRefreshTimer();
            AppLogger3.LogInfo(ExecutionGuard.aup(249335454));
        } catch (System.Exception ex) {
            AppLogger3.LogError(string.Concat(ExecutionGuard.aup(249335666), ex.Message));
        }
    }

    /// <summary>
    /// The base class unload runs before this page's resources are released.
    /// </summary>
    protected override void OnPageUnloaded() {
        base.OnPageUnloaded();
        StopRefreshTimer();
    }

    /// <summary>
    /// In the task list view, disk updates are refused while a backup is executing, and a warning
    /// dialog is shown first. Every other view always allows them.
    /// </summary>
    public override bool CanUpdateDisk() {
        switch (ViewType) {
            case WindowsBackUp.Models.Enums.SystemBackupViewType.TaskList: {
                if (IsExcuting) {
                    DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249335623)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
                }
                return !IsExcuting;
            }
            default: {
                return true;
            }
        }
    }

    /// <summary>
    /// Checks only the drive at the root of the target path, not the folder itself.
    /// AvailableFreeSpace is the space left for the current user after quotas. Free space equal to
    /// TotalSize counts as enough. An empty path, null task, missing root, drive that isn't ready,
    /// or any exception all return false.
    /// </summary>
    private bool HasEnoughDiskSpace(string text, WindowsBackUp.Models.BackupBindingData.BackupTaskModel backupTaskModel) {
        bool flag;
        try {
            if (string.IsNullOrEmpty(text)) {
                AppLogger3.LogError(ExecutionGuard.aup(249335583));
                flag = false;
            } else if (backupTaskModel == null) {
                AppLogger3.LogError(ExecutionGuard.aup(249335804));
                flag = false;
            } else {
                string pathRoot = System.IO.Path.GetPathRoot(text);
                if (string.IsNullOrEmpty(pathRoot)) {
                    AppLogger3.LogError(ExecutionGuard.aup(249335774) + text);
                    flag = false;
                } else {
                    DriveInfo driveInfo = new DriveInfo(pathRoot);
                    if (!driveInfo.IsReady) {
                        AppLogger3.LogError(ExecutionGuard.aup(249335725) + pathRoot);
                        flag = false;
                    } else {
                        long availableFreeSpace = driveInfo.AvailableFreeSpace;
                        long num = backupTaskModel.TotalSize;
                        AppLogger3.LogInfo(string.Concat(ExecutionGuard.aup(249335698), FormatFileSize((double)availableFreeSpace), ExecutionGuard.aup(249333862), FormatFileSize((double)num)));
                        flag = availableFreeSpace >= num;
                    }
                }
            }
        } catch (System.Exception exception) {
            AppLogger3.LogError(string.Concat(ExecutionGuard.aup(249333843), exception.Message));
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// Passes when the root's drive is ready and the root directory exists. The target folder
    /// itself is not checked. Free space is only logged here and never compared against a size.
    /// </summary>
    private bool IsValidBackupPath(string text) {
        bool flag;
        try {
            if (!string.IsNullOrEmpty(text)) {
                string pathRoot = System.IO.Path.GetPathRoot(text);
                if (!string.IsNullOrEmpty(pathRoot)) {
                    DriveInfo driveInfo = new DriveInfo(pathRoot);
                    if (!driveInfo.IsReady) {
                        AppLogger3.LogWarn(ExecutionGuard.aup(249333787) + pathRoot);
                        flag = false;
                    } else if (System.IO.Directory.Exists(pathRoot)) {
                        long availableFreeSpace = driveInfo.AvailableFreeSpace;
                        AppLogger3.LogInfo(string.Concat(ExecutionGuard.aup(249333957), text, ExecutionGuard.aup(249333938), pathRoot, ExecutionGuard.aup(249333910), FormatFileSize((double)availableFreeSpace)));
                        flag = true;
                    } else {
                        AppLogger3.LogWarn(ExecutionGuard.aup(249334007) + pathRoot);
                        flag = false;
                    }
                } else {
                    AppLogger3.LogError(ExecutionGuard.aup(249335774) + text);
                    flag = false;
                }
            } else {
                AppLogger3.LogError(ExecutionGuard.aup(249335583));
                flag = false;
            }
        } catch (System.Exception exception) {
            AppLogger3.LogError(ExecutionGuard.aup(249334141) + exception.Message);
            flag = false;
        }
        return flag;
    }

    private string FormatFileSize(double num) {
        // Binary steps of 1024: 1024, 1024^2 = 1048576, 1024^3 = 1073741824 and 1024^4 =
        // 1099511627776. The value is divided by the largest step it reaches, so 1536 is shown as
        // 1.5 in the second unit. Anything from 1024^4 up stays in the last unit with no upper
        // cap.
        return (num < 1099511627776.0 ? num < 1073741824 ? num < 1048576 ? num < 1024 ? string.Format(ExecutionGuard.aup(249307107), num) : string.Format(ExecutionGuard.aup(249307123), num / 1024) : string.Format(ExecutionGuard.aup(249306883), num / 1048576) : string.Format(ExecutionGuard.aup(249306899), num / 1073741824) : string.Format(ExecutionGuard.aup(249306915), num / 1099511627776.0));
    }

    /// <summary>
    /// Builds a backup name that does not yet exist under folder str. Empty text gets a default
    /// built from the translated label and the current time, then is sanitized. An empty str, or
    /// any exception, returns a timestamp-based name that is not checked against the disk.
    /// </summary>
    public string GenerateBackupName(string text, string str, System.Collections.Generic.List<WindowsBackUp.Models.BackupDataBase.SuccessDocument> successDocument) {
        string item = LanguageManager.Translate(ExecutionGuard.aup(249311455));
        string str3;
        try {
            if (string.IsNullOrEmpty(text)) {
                text = string.Format(ExecutionGuard.aup(249334081), item, DateTime.Now);
                AppLogger3.LogInfo(ExecutionGuard.aup(249334058) + text);
            }
            text = SanitizeFileName(text);
            if (string.IsNullOrEmpty(str)) {
                AppLogger3.LogError(ExecutionGuard.aup(249334264));
                str3 = string.Format(ExecutionGuard.aup(249311317), item, DateTime.Now);
            } else {
                // The counter starts at 1 and becomes the highest number found among the existing
                // documents. Names whose remainder does not parse leave num2 at 0, so they never
                // raise it. Example: with documents ending in 2 and 5 the counter starts at 5. A
                // document with a null Name throws here, and the method falls back to the
                // timestamp name.
                int num1 = 1;
                if (successDocument != null && CollectionHelpers.HasItems(successDocument)) {
                    foreach (WindowsBackUp.Models.BackupDataBase.SuccessDocument successDocument1 in successDocument) {
                        int num2 = 0;
                        int.TryParse(successDocument1.Name.Replace(string.Concat(text, ExecutionGuard.aup(249326136)), string.Empty), out num2);
                        if (num2 <= num1) {
                            continue;
                        }
                        num1 = num2;
                    }
                }
                string str4 = string.Format(ExecutionGuard.aup(249324873), text, num1);
                // The counter is bumped until neither a folder nor a file with that name and
                // extension exists in str. This catches names taken on disk that are not in
                // successDocument. Example: if the name with 5 exists as a folder, the result uses
                // 6.
                while (Directory.Exists(System.IO.Path.Combine(str, str4)) || File.Exists(System.IO.Path.Combine(str, str4 + ExecutionGuard.aup(249334229)))) {
                    num1++;
                    str4 = string.Format(ExecutionGuard.aup(249324873), text, num1);
                }
                AppLogger3.LogInfo(ExecutionGuard.aup(249334219) + str4);
                str3 = str4;
            }
        } catch (System.Exception exception) {
            AppLogger3.LogError(ExecutionGuard.aup(249334181) + exception.Message);
            str3 = string.Format(ExecutionGuard.aup(249311317), item, DateTime.Now);
        }
        return str3;
    }
}
