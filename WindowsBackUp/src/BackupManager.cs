/*
 * Backs the backup task page as a WPF view model, exposing the waiting and running task lists, log
 * filtering, summary counters and the commands the view binds to. Each bindable property stores
 * its value and raises a change notification, and a few setters also trigger work: switching the
 * status filter starts or stops name scrolling, and picking a log task re-filters the logs. Each
 * time the page is shown, PageMsgInitialize loads the base library, subscribes to engine messages,
 * acts on how the page was opened, and then starts a refresh timer that PageUnload stops. Two
 * free-space checks guard backup targets by resolving a path to its drive root and querying that
 * drive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupManager : ViewModelBase2
{
    #region 变量
    private System.Threading.Timer backupTimer = null;
    private readonly Object syncLock = new Object();
    List<Int64> ReportedTaskIds = new List<Int64>();
    Dictionary<Int64, List<BackupContentDiskInfo>> diskInfoByTaskId = new Dictionary<Int64, List<BackupContentDiskInfo>>();

    Dictionary<Int64, Int64> LinkedTaskIds = new Dictionary<Int64, Int64>();
    List<Int64> TaskTipTaskIds = new List<Int64>();
    private Boolean isInitialized;
    private Boolean isRefreshing;
    private Boolean isCancelRequested;
    private String CancelledBackupGuid;
    private Boolean MultipleMatchWarned;
    private readonly Dictionary<Int64, String> TaskDataByTaskId = new Dictionary<Int64, String>();
    private readonly IdRegistry FileTaskCleaner = new IdRegistry();
    private readonly HashSet<Int64> FileTaskIds = new HashSet<Int64>();
    private readonly HashSet<Int64> RunningTaskIds = new HashSet<Int64>();
    private readonly Object stateLock = new Object();
    private readonly Dictionary<Int64, String> bit = new Dictionary<Int64, String>();
    private readonly Dictionary<Int64, String> taskHardDriveVolumeLabel = new Dictionary<Int64, String>();
    /// <summary>
    /// Backing field for ViewType; PageMsgInitialize sets it to TaskList for every recognised way
    /// of opening the page, and CancelSkipToMain branches on it.
    /// </summary>
    private SystemBackupViewType viewType;
    private Boolean isBaseLibraryStarted = false;
    private ObservableCollection<BackupTaskModel> backupTasks;
    private ObservableCollection<BackupTaskModel> excutingTasks;
    /// <summary>
    /// Backing field for TaskComboxStatu; assign through the property, since only its setter starts
    /// or stops the scrolling that must follow this value.
    /// </summary>
    private ExecutionState taskComboxStatus;
    private String scrollingTaskName = String.Empty;
    private String currentTaskCounterText = String.Empty;
    private DispatcherTimer scrollTimer;
    private Int32 currentTaskIndex;
    private Boolean isBackupLog;
    private Boolean isShutDown;
    private Boolean isExcuting;
    private Boolean isShowPauseText;
    private Boolean isWaitCheck;
    private Int32 failTaskCount = 0;
    private String lastBackupTimeText = String.Empty;
    private String totalBackupSizeText = String.Empty;
    private Int32 totalMissions = 0;
    private Int32 archiveCount = 0;
    private ObservableCollection<BackupLogTaskInfo> backLogTaskInfos = new ObservableCollection<BackupLogTaskInfo>();
    private ObservableCollection<BackupLogModel> backLogModelItems = new ObservableCollection<BackupLogModel>();
    private BackupLogTaskInfo selectLogTask;
    /// <summary>
    /// When true, SelectLogTask still stores the new value, notifies and filters the logs, but
    /// skips the BackupEventLogger.LogSeverity call.
    /// </summary>
    private Boolean isLogTaskSelectionSilent = false;
    #endregion

    public BackupManager()
        : base()
    {
    }

    /// <summary>
    /// This setter always raises the notification, even for an unchanged value; the same holds for
    /// the other Boolean, Int32 and text properties below that have no equality check.
    /// </summary>
    public SystemBackupViewType ViewType
    {
        get
        {
            return viewType;
        }
        set
        {
            viewType = value;
            RaisePropertyChanged(nameof(ViewType));
        }
    }
    public Boolean IsBaseLibraryStarted
    {
        get { return isBaseLibraryStarted; }
        set
        {
            isBaseLibraryStarted = value;
            RaisePropertyChanged(nameof(IsBaseLibraryStarted));
        }
    }

    /// <summary>
    /// 等待执行的备份任务列表
    /// </summary>
    public ObservableCollection<BackupTaskModel> BackupTasks
    {
        get { return backupTasks; }
        set
        {
            if (backupTasks != value)
            {
                backupTasks = value;
                RaisePropertyChanged(nameof(BackupTasks));
            }
        }
    }
    /// <summary>
    /// 正在执行的备份任务列表
    /// </summary>
    public ObservableCollection<BackupTaskModel> ExcutingBackupTasks
    {
        get { return excutingTasks; }
        set
        {
            if (excutingTasks != value)
            {
                excutingTasks = value;
                RaisePropertyChanged(nameof(ExcutingBackupTasks));
            }
        }
    }
    /// <summary>
    /// 任务状态筛选选择
    /// </summary>
    public ExecutionState TaskComboxStatu
    {
        get { return taskComboxStatus; }
        set
        {
            if (taskComboxStatus != value)
            {
                taskComboxStatus = value;
                RaisePropertyChanged(nameof(TaskComboxStatu));
                if (value == ExecutionState.Excuting)
                {
                    StartScrolling();
                }
                else
                {
                    StopScrolling();
                }
            }
        }
    }

    /// <summary>
    /// This and CurrentTaskCounter notify only when the text actually changes; both start as empty
    /// strings, so bindings show no text rather than null before scrolling begins.
    /// </summary>
    public string CurrentScrollingTaskName
    {
        get { return scrollingTaskName; }
        set
        {
            if (scrollingTaskName != value)
            {
                scrollingTaskName = value;
                RaisePropertyChanged(nameof(CurrentScrollingTaskName));
            }
        }
    }

    public string CurrentTaskCounter
    {
        get { return currentTaskCounterText; }
        set
        {
            if (currentTaskCounterText != value)
            {
                currentTaskCounterText = value;
                RaisePropertyChanged(nameof(CurrentTaskCounter));
            }
        }
    }

    public Boolean IsBackupLog
    {
        get { return isBackupLog; }
        set
        {
            isBackupLog = value;
            RaisePropertyChanged(nameof(IsBackupLog));
        }
    }
    public Boolean IsShutDown
    {
        get { return isShutDown; }
        set
        {
            isShutDown = value;
            RaisePropertyChanged(nameof(IsShutDown));
        }
    }
    /// <summary>
    /// 是否正在执行备份
    /// </summary>
    public Boolean IsExcuting
    {
        get { return isExcuting; }
        set
        {
            isExcuting = value;
            RaisePropertyChanged(nameof(IsExcuting));
        }
    }
    public Boolean IsShowPauseText
    {
        get { return isShowPauseText; }
        set
        {
            isShowPauseText = value;
            RaisePropertyChanged(nameof(IsShowPauseText));
        }
    }
    public Boolean IsWaitCheck
    {
        get { return isWaitCheck; }
        set
        {
            isWaitCheck = value;
            RaisePropertyChanged(nameof(IsWaitCheck));
        }
    }
    /// <summary>
    /// 失败的备份任务总数
    /// </summary>
    public Int32 FailTaskCount
    {
        get { return failTaskCount; }
        set
        {
            failTaskCount = value;
            RaisePropertyChanged(nameof(FailTaskCount));
        }
    }
    /// <summary>
    /// 备份任务总数
    /// </summary>
    public Int32 TotalMissions
    {
        get { return totalMissions; }
        set
        {
            totalMissions = value;
            RaisePropertyChanged(nameof(TotalMissions));
        }
    }
    public String LastBackupTime
    {
        get { return lastBackupTimeText; }
        set
        {
            lastBackupTimeText = value;
            RaisePropertyChanged(nameof(LastBackupTime));
        }
    }
    public String TotalBackupSize
    {
        get { return totalBackupSizeText; }
        set
        {
            totalBackupSizeText = value;
            RaisePropertyChanged(nameof(TotalBackupSize));
        }
    }
    /// <summary>
    /// 历史任务总数
    /// </summary>
    public Int32 ArchiveCount
    {
        get { return archiveCount; }
        set
        {
            archiveCount = value;
            RaisePropertyChanged(nameof(ArchiveCount));
        }
    }

    public ObservableCollection<BackupLogTaskInfo> BackLogTasks
    {
        get { return backLogTaskInfos; }
        set
        {
            if (backLogTaskInfos != value)
            {
                backLogTaskInfos = value;
                RaisePropertyChanged(nameof(BackLogTasks));
            }
        }
    }

    public ObservableCollection<BackupLogModel> BackLogModels
    {
        get { return backLogModelItems; }
        set
        {
            if (backLogModelItems != value)
            {
                backLogModelItems = value;
                RaisePropertyChanged(nameof(BackLogModels));
            }
        }
    }
    /// <summary>
    /// The new task is stored and announced before FilterBackupLogs runs, so the filter sees the
    /// new selection; filtering also runs when the selection is cleared to null, while the severity
    /// call is skipped for null.
    /// </summary>
    public BackupLogTaskInfo SelectLogTask
    {
        get { return selectLogTask; }
        set
        {
            if (selectLogTask != value)
            {
                selectLogTask = value;
                // Uses a string literal instead of nameof, so it must be kept matching the
                // property name if the property is renamed.
                RaisePropertyChanged("SelectLogTask");
                FilterBackupLogs();
                if (!isLogTaskSelectionSilent)
                {
                    if (selectLogTask != null)
                    {
                        // The TaskId picks the filter: -1 logs AllTaskLog, -2 logs DeleteTaskLog,
                        // and any other id logs LogInformation; for example, picking a task with
                        // id 7 logs LogInformation.
                        BackupEventLogger.LogSeverity(selectLogTask.TaskId == -1 ? TaskFilter.AllTaskLog : selectLogTask.TaskId == -2 ? TaskFilter.DeleteTaskLog : TaskFilter.LogInformation);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Every read of a command property builds a new DelegateCommand around the handler, and none
    /// is given a can-execute condition, so the commands are always enabled from this class's side.
    /// </summary>
    public DelegateCommand<Object> TaskListOrLogCommand
    {
        get
        {
            return new DelegateCommand<Object>(this.HandleBackupLogMessage);
        }
    }

    public DelegateCommand<Object> TaskStartRunCommand
    {
        get
        {
            return new DelegateCommand<Object>(this.ProcessBackupTask);
        }
    }

    public DelegateCommand<Object> TaskPauseCommand
    {
        get
        {
            return new DelegateCommand<Object>(this.PauseBackupCommand);
        }
    }
    public DelegateCommand<Object> TaskContinueRunCommand
    {
        get
        {
            return new DelegateCommand<Object>(this.ContinueBackupCommand);
        }
    }
    public DelegateCommand<Object> TaskRetryCommand
    {
        get
        {
            return new DelegateCommand<Object>(this.ResumeFailedOrCancelledTask);
        }
    }
    public DelegateCommand<Object> TaskCancelCommand
    {
        get { return new DelegateCommand<Object>(this.StopBackupTask); }
    }
    public DelegateCommand<Object> OpenTaskFolderCommand
    {
        get { return new DelegateCommand<Object>(this.OpenBackupFolder); }
    }
    public DelegateCommand<Object> DeleteTaskCommand
    {
        get { return new DelegateCommand<Object>(this.HandleTaskStopRequest); }
    }
    public DelegateCommand<Object> TaskRestoreCommand
    {
        get { return new DelegateCommand<Object>(this.HandleRestoreRequest); }
    }

    public DelegateCommand<Object> DropToDocumentManagerCommand
    {
        get { return new DelegateCommand<Object>(this.SendArchiveManageMessage); }
    }

    public DelegateCommand DropToCreateBackupCommand
    {
        get { return new DelegateCommand(this.SendCreateBackupMessage); }
    }
    public DelegateCommand DropToCreateRescueUSBCommand
    {
        get { return new DelegateCommand(this.SendRescueUsbMessage); }
    }
    public DelegateCommand ImportAndRestoreCommand
    {
        get { return new DelegateCommand(this.ImportBackupFile); }
    }
    public DelegateCommand TaskListDropDownOpenCommand
    {
        get { return new DelegateCommand(this.ReportExecutingState); }
    }

    public DelegateCommand TaskListMouseDownCommand
    {
        get { return new DelegateCommand(this.NotifyIfNotExecuting); }
    }
    public DelegateCommand ChangeShutDownCommand
    {
        get { return new DelegateCommand(this.ToggleShutDown); }
    }
    public DelegateCommand ExecuteExportTaskLogsCommand
    {
        get { return new DelegateCommand(this.BackupLogToFolder); }
    }
    public DelegateCommand<object> ExecuteOpenFloderPathBackupSucCommand
    {
        get { return new DelegateCommand<object>(this.OpenLogFileFolder); }
    }
    public DelegateCommand DeleteCurrentTaskLogsCommand
    {
        get { return new DelegateCommand(this.RestoreFromLog); }
    }
    public DelegateCommand<object> ExcuteBackupTaskSettingCommand
    {
        get { return new DelegateCommand<Object>((parameter) => this.LoadTaskPlanInfo(parameter)); }
    }
    /// <summary>
    /// The base class finishes its loading first, then the log lists are filled.
    /// </summary>
    protected override void PageLoad()
    {
        base.PageLoad();
        RefreshBackupLogs();
    }

    /// <summary>
    /// 接收频道消息触发的，界面命令初始化
    /// 通过向界面提交任务完成该任务的初始化，每次界面切换时都会调用该方法
    /// </summary>
    public override void PageMsgInitialize(System.Object parameter)
    {
        // The whole body sits in one try, so a failure while subscribing or starting a task is
        // logged instead of escaping the page switch; StartRefreshTimer is then skipped for that
        // call.
        try
        {
            // The as-cast yields null for a missing parameter or one of another type, which takes
            // the plain path that only logs and starts the timer.
            var paper = parameter as BackupSystemParamer;
            AppLogger3.LogInfo("(进入备份任务界面)PageMsgInitialize开始...");
            base.PageMsgInitialize(parameter);
            // The base library is loaded before any subscription; subscriptions are then made with
            // this instance as recipient, routing BackUpAndRestore, AddScheduledTask and
            // FileBackupSizeCalculated messages to their three handlers.
            PipeClient.GetInstance().LoadBaseLibrary();
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, new Action<BaseLibCommunicationInfo<string>>(OnRegisterInfoReceived), true);
            //允许从设备列表添加新的备份和还原任务
            Messenger.Default.Register<long>(this,MsgType.AddScheduledTask,new Action<long>(OnTaskIdReceived), true);

            Messenger.Default.Register<long>(this, MsgType.FileBackupSizeCalculated, new Action<long>(OnTaskRegistrationChecked), true);
            if (paper != null)
            {
                AppLogger3.LogInfo($"开始进入备份还原界面BackUpAndRestorePage，通过AicseCommand传递的参数{paper.InvokeType},taskId:{paper.Task_ID}");
                // All three recognised cases switch to the task list and call ShutdownBackup
                // before starting anything, and all end with UpdateTaskStatus so the lists reflect
                // a task just started.
                switch (paper.InvokeType)
                {
                    //从执行备份跳转你过来的
                    case BackupSystemInvokeType.NormalBackupList:
                        {
                            AppLogger3.LogInfo("(进入备份还原界面)普通的备份任务列表显示界面");
                            ViewType = SystemBackupViewType.TaskList;
                            ShutdownBackup();
                            UpdateTaskStatus();
                        }
                        break;
                    //从服务端打包请求过来，直接打开备份列表并执行
                    case BackupSystemInvokeType.ExcuteBackupList:
                        {
                            AppLogger3.LogInfo("(进入备份还原界面)通过外部请求，直接开始执行任务列表");
                            ViewType = SystemBackupViewType.TaskList;
                            ShutdownBackup();
                            // A Task_ID of -1 or lower starts nothing; only a warning is logged,
                            // and the status is still updated.
                            if (paper.Task_ID > -1)
                            {
                                AppLogger3.LogInfo($"(开始启动备份任务)从外部请求打开备份软件开始执行{paper.Task_ID}的备份服务");
                                ExecuteBackupTask(paper.Task_ID, false);
                            }
                            else
                            {
                                AppLogger3.LogWarn("(开始启动备份任务)外部请求的备份任务ID为-1值无效");
                            }
                            UpdateTaskStatus();
                        }
                        break;
                    //创建备份的时候有一个返回任务列表的按钮
                    case BackupSystemInvokeType.FromCreateBackup:
                        {
                            AppLogger3.LogInfo("(进入备份还原界面)从创建备份界面返回过来的任务列表界面");
                            ViewType = SystemBackupViewType.TaskList;
                            ShutdownBackup();
                            if (paper.Task_ID > -1)
                            {
                                AppLogger3.LogInfo($"(开始启动备份任务)从创建备份返回过来启动运行{paper.Task_ID}的BackupUSB执行服务");

                                // The null-conditional chain yields null when BackupTasks is null,
                                // the id is not in the waiting list, or any link is missing, so
                                // such tasks take the else branch with true; for example, id 12
                                // found as a Files task goes to the UI helper with false, while id
                                // 12 absent starts at once with true.
                                if (BackupTasks?.FirstOrDefault(p => p.TaskId == paper.Task_ID)?.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files)
                                {
                                    // File backups are handed to DispatcherHelper.AsyncRunOnUI
                                    // rather than run inline, the only start path here that does
                                    // so.
                                    DispatcherHelper.AsyncRunOnUI(() => ExecuteBackupTask(paper.Task_ID, false));
                                }
                                else
                                {
                                    ExecuteBackupTask(paper.Task_ID, true);
                                }
                            }
                            else
                            {
                                AppLogger3.LogWarn("(开始启动备份任务)从创建备份返回过来的备份任务ID为-1值无效");
                            }
                            UpdateTaskStatus();
                        }
                        break;
                    default:
                        AppLogger3.LogWarn($"(备份还原界面)无法识别想进入的备份还原界面{paper.InvokeType}");
                        break;
                }
            }
            else
            {
                AppLogger3.LogInfo("(进入备份还原界面)常规状态，跳转到任务列表");
            }
            // Reached for every parameter, including null and unrecognised invoke types, provided
            // nothing above threw.
            StartRefreshTimer();
            AppLogger3.LogInfo("(进入备份任务界面)PageMsgInitialize完毕");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"(备份还原界面)备份还原界面接受界面传送的参数信息异常：{ex.Message}");
        }

    }

    protected override void PageUnload()
    {
        base.PageUnload();
        // Stops the timer started by PageMsgInitialize; base unloading runs first.
        StopRefreshTimer();
    }
    /// <summary>
    /// 是否需要取消跳转回主界面
    /// </summary>
    public override Boolean CancelSkipToMain()
    {
        // Returns true for every other view, and for the task list only when no backup is running.
        switch (ViewType)
        {
            case SystemBackupViewType.TaskList:
                if (IsExcuting)
                {
                    // The dialog's own result is not read; the return value comes from IsExcuting,
                    // which is read after this call returns.
                    DialogService.ShowConfirmDialog(Localizer.Get("WhetherStopBackup"),
                        Localizer.Get("Yse"),
                        null,
                        MessageLevel.Warning);
                }
                return !IsExcuting;
            default:
                return true;
        }
    }

    #region 执行备份相关的命令方法

    /// <summary>
    /// Checks the path, the task, the drive root, readiness and size, in that order, and returns
    /// false at the first failure after logging why. Free space must be at least task.TotalSize: 50
    /// GB free with 40 GB needed returns true, equal values return true, and 30 GB free returns
    /// false.
    /// </summary>
    private Boolean HasSufficientSpace(String backupDiskPath, BackupTaskModel task)
    {
        try
        {
            if (String.IsNullOrEmpty(backupDiskPath))
            {
                AppLogger3.LogError("备份存储路径为空");
                return false;
            }

            if (task == null)
            {
                AppLogger3.LogError("备份任务信息为空");
                return false;
            }

            // GetPathRoot turns "D:\Backups\Job1" into "D:\"; a relative path such as
            // "Backups\Job1" yields an empty root and fails here.
            String pathRoot = Path.GetPathRoot(backupDiskPath);
            if (String.IsNullOrEmpty(pathRoot))
            {
                AppLogger3.LogError("无法获取备份路径的根目录: " + backupDiskPath);
                return false;
            }

            // DriveInfo throws for roots that are not drive letters, such as UNC shares; the catch
            // below turns that into false.
            DriveInfo driveInfo = new DriveInfo(pathRoot);
            // Reading free space on a drive that is not ready throws, so such a drive is ruled out
            // first with a logged reason.
            if (!driveInfo.IsReady)
            {
                AppLogger3.LogError("目标驱动器未准备好: " + pathRoot);
                return false;
            }

            // AvailableFreeSpace is the space available to the current user, which can be lower
            // than the drive's total free space when disk quotas apply.
            Int64 availableSpace = driveInfo.AvailableFreeSpace;
            Int64 requiredSpace = task.TotalSize;

            AppLogger3.LogInfo($"备份存储空间检查 - 可用空间: {FormatSize(availableSpace)}, " +
                          $"所需空间: {FormatSize(requiredSpace)}");

            return availableSpace >= requiredSpace;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("存储空间检查发生异常: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Checks only that the target drive can be reached: it repeats the path, root and readiness
    /// checks of the other overload and adds a root existence check, then returns true whatever the
    /// free space, which is only logged. For example, "E:\Backups" on a ready drive with 1 MB free
    /// still returns true.
    /// </summary>
    private Boolean HasSufficientSpace(String backupDiskPath)
    {
        try
        {
            if (String.IsNullOrEmpty(backupDiskPath))
            {
                AppLogger3.LogError("备份存储路径为空");
                return false;
            }

            String driveRoot = Path.GetPathRoot(backupDiskPath);

            if (String.IsNullOrEmpty(driveRoot))
            {
                AppLogger3.LogError("无法获取备份路径的根目录: " + backupDiskPath);
                return false;
            }

            DriveInfo driveInfo = new DriveInfo(driveRoot);

            // Unlike the task overload, a drive that is not ready is logged here as a warning
            // rather than an error.
            if (!driveInfo.IsReady)
            {
                AppLogger3.LogWarn("目标驱动器未准备好: " + driveRoot);
                return false;
            }

            // Runs only after the readiness check, so a drive that is not ready fails before its
            // root is queried.
            if (!Directory.Exists(driveRoot))
            {
                AppLogger3.LogWarn("驱动器根目录不存在: " + driveRoot);
                return false;
            }

            Int64 availableSpace = driveInfo.AvailableFreeSpace;
            AppLogger3.LogInfo($"目标路径 {backupDiskPath} 所在驱动器 {driveRoot} 可用空间: {FormatSize(availableSpace)}");
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("存储空间检查发生异常: " + ex.Message);
            return false;
        }
    }
    #endregion
}
