using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;

public sealed partial class RestoreViewModel : DiskViewModel
{
    private string backupFileName;
    private PreviewDiskInfo previewDiskInfo;
    private DateTime restoreStartTime;
    private SystemRestoreInvokeType invokeType = SystemRestoreInvokeType.NullValueInvoke;
    private string invokeSourceName = ExecutionGuard.aup(249323360);
    private DiskInfo selectedDisk;
    private bool isPartitionPreviewMode;
    private bool isDiskPartRestoreStarted;
    private bool isBackupCancelled;
    private DiskRestorePipeMsgSendInfo diskRestoreSendInfo;
    private SystemDiskRestoreToSituData systemDiskRestoreData;
    private bool hasSentInvoke;
    private long pendingByteCount;
    private string backupSourceText = string.Empty;
    private bool isBootPeMode;
    private RestoreViewProcessType restoreViewProcessType;
    private DataSelectionPage restoreSelectState;
    /// <summary>
    /// Starts as System, so a disk refresh before any type is set is reported as a failed system
    /// restore.
    /// </summary>
    private BackupType currentBackupType = BackupType.System;

    public override void OnLoaded(object param)
    {
        RestorePageParameter FileRestorePageValueContext = null;
        base.OnLoaded(param);
        // Cleared on every load, before the parameter is checked.
        hasSentInvoke = false;
        // Only a RestorePageParameter starts InitializeRestore. A null or other parameter leaves
        // whatever restore state the fields already hold.
        if (param is RestorePageParameter restoreViewParams)
        {
            FileRestorePageValueContext = restoreViewParams;
            InitializeRestore(FileRestorePageValueContext);
        }
    }

    protected override void OnPageUnloaded()
    {
        // Unregisters from the BackUpAndRestore channel before the state reset and before the base
        // unload runs.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, TaskKind.BackUpAndRestore);
        ResetRestoreState();
        base.OnPageUnloaded();
    }

    /// <summary>
    /// Runs after the disk list is refreshed. Unless a disk-part restore has started, a disk change
    /// during the page is reported as a failed restore.
    /// </summary>
    protected override void OnDiskRefreshed()
    {
        base.OnDiskRefreshed();
        // The elapsed-time timer stops on both paths, including when a started disk-part restore
        // goes on to resume.
        StopTimer();
        Logger.Info(string.Format(ExecutionGuard.aup(249357477), isDiskPartRestoreStarted));
        // For the resume path to be taken, this flag must already be true when the refresh
        // arrives; otherwise the restore is marked failed.
        if (isDiskPartRestoreStarted)
        {
            ResumeDiskPartRestore();
            return;
        }
        ReportRestoreStatus(ExecutionGuard.aup(249326128), ExecutionGuard.aup(249318226));
        // The setter raises only on change, and this code is also the field's starting value. So
        // bindings see no change unless another code was set first.
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        // A Files backup only logs here, and its process state stays as it was.
        switch (CurrentTaskBackupType)
        {
            case BackupType.Disk:
                RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                break;
            case BackupType.Files:
                Logger.Info(ExecutionGuard.aup(249357689));
                break;
            case BackupType.System:
                RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
                break;
        }
    }

    #region Property


    private string backupFilePath = string.Empty;

    public RestoreViewProcessType RestoreViewProcessStateType
    {
        get { return restoreViewProcessType; }
        set
        {
            if (restoreViewProcessType != value)
            {
                // These side effects run before the new state is stored, and only when the state
                // actually changes. Setting the current state again does not reapply them.
                switch (value)
                {
                    case RestoreViewProcessType.BackUpIsNull:
                    case RestoreViewProcessType.SystemRestoreProcessReadAndSelect:
                    case RestoreViewProcessType.SystemRestoreProcessImportDataSelect:
                    case RestoreViewProcessType.SystemRestoreProcessResultPreview:
                    case RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect:
                    case RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect:
                        IsEnabledBackHomeBtn = true;
                        PipeClient.GetInstance().IsExcuting = false;
                        break;
                    // While restoring, the scan service is marked busy and the home button is
                    // turned off.
                    case RestoreViewProcessType.SystemRestoreProcessRestoring:
                    case RestoreViewProcessType.DiskPartRestoreProcessRestoring:
                        PipeClient.GetInstance().IsExcuting = true;
                        IsEnabledBackHomeBtn = false;
                        break;
                    // End states turn the home button back on but leave the scan service marked
                    // busy. Only the selection states and the default branch clear that flag.
                    case RestoreViewProcessType.SystemRestoreProcessSuccess:
                    case RestoreViewProcessType.SystemRestoreProcessFailed:
                    case RestoreViewProcessType.DiskPartRestoreProcessSuccess:
                    case RestoreViewProcessType.DiskPartRestoreProcessFailed:
                        IsEnabledBackHomeBtn = true;
                        PipeClient.GetInstance().IsExcuting = true;
                        break;
                    // Any state not listed above clears the busy flag and leaves the home button
                    // unchanged.
                    default:
                        PipeClient.GetInstance().IsExcuting = false;
                        break;
                }
                restoreViewProcessType = value;
                RaisePropertyChanged(nameof(RestoreViewProcessStateType));
            }
        }
    }

    public DataSelectionPage RestoreSelectStateViewType
    {
        get { return restoreSelectState; }
        set
        {
            if (restoreSelectState != value)
            {
                // Loading turns off both next buttons. RestoreDataSelect turns back on only
                // IsEnabledNextStepBtn, so DiskPartRestoreNextBtnIsEnabled stays off until set
                // elsewhere. Other values change only the stored page.
                switch (value)
                {
                    case DataSelectionPage.BackUpDataLoading:
                        PipeClient.GetInstance().IsExcuting = true;
                        IsNotBackupParsing = false;
                        IsEnabledNextStepBtn = false;
                        DiskPartRestoreNextBtnIsEnabled = false;
                        break;
                    case DataSelectionPage.RestoreDataSelect:
                        PipeClient.GetInstance().IsExcuting = false;
                        IsNotBackupParsing = true;
                        IsEnabledNextStepBtn = true;
                        break;
                }
                restoreSelectState = value;
                RaisePropertyChanged(nameof(RestoreSelectStateViewType));
            }
        }
    }

    /// <summary>
    /// 当前备份类型
    /// </summary>
    public BackupType CurrentTaskBackupType
    {
        get { return currentBackupType; }
        set
        {
            if (currentBackupType != value)
            {
                currentBackupType = value;
                RaisePropertyChanged(nameof(CurrentTaskBackupType));
            }
        }
    }


    private bool isImportRestoreProcess = false;

    public bool IsImportRestoreProccess
    {
        get { return isImportRestoreProcess; }
        set
        {
            if (isImportRestoreProcess != value)
            {
                isImportRestoreProcess = value;
                RaisePropertyChanged(nameof(IsImportRestoreProccess));
            }
        }
    }

    private bool restoreToSituDisabled = false;

    public bool IsNotEnableRestoreToSitu
    {
        get { return restoreToSituDisabled; }
        set
        {
            if (restoreToSituDisabled != value)
            {
                restoreToSituDisabled = value;
                RaisePropertyChanged(nameof(IsNotEnableRestoreToSitu));
            }
        }
    }

    private bool sysDiskDynamic = false;
    public bool SysDiskIsDynamic
    {
        get { return sysDiskDynamic; }
        set
        {
            if (sysDiskDynamic != value)
            {
                sysDiskDynamic = value;
                RaisePropertyChanged(nameof(SysDiskIsDynamic));
            }
        }
    }

    private bool backupParseActive = false;
    public bool IsNotBackupParsing
    {
        get { return backupParseActive; }
        set
        {
            if (backupParseActive != value)
            {
                backupParseActive = value;
                RaisePropertyChanged(nameof(IsNotBackupParsing));
            }
        }
    }


    private bool nextStepEnabled = false;
    public bool IsEnabledNextStepBtn
    {
        get { return nextStepEnabled; }
        set
        {
            if (nextStepEnabled != value)
            {
                nextStepEnabled = value;
                RaisePropertyChanged(nameof(IsEnabledNextStepBtn));
            }
        }
    }

    private List<SuccessDocument> successDocumentList = new List<SuccessDocument>();

    public List<SuccessDocument> BackupSuccessDocuments
    {
        get { return successDocumentList; }
        set
        {
            // Compared by reference, so changing the list in place raises no notification.
            if (successDocumentList != value)
            {
                successDocumentList = value;
                RaisePropertyChanged(nameof(BackupSuccessDocuments));
            }
        }
    }

    private long selectedSuccessDocumentId;


    public long SelectSuccessDocumentsID
    {
        get { return selectedSuccessDocumentId; }
        set
        {
            if (selectedSuccessDocumentId != value)
            {
                selectedSuccessDocumentId = value;
                RaisePropertyChanged(nameof(SelectSuccessDocumentsID));

                // The load runs on the thread pool and the setter returns at once. Each change
                // starts its own load, and nothing orders it against loads started earlier.
                Task.Run(() =>
                {
                    try
                    {
                        LoadSuccessDocumentsSync(value);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed, so the code that set the ID never
                        // learns the load failed.
                        Logger.Error(string.Format(ExecutionGuard.aup(249359689), ex.Message, ex.StackTrace));
                    }
                });
            }
        }
    }

    private ObservableCollection<PreviewPartitionInfoItem> systemPartitionItems = new ObservableCollection<PreviewPartitionInfoItem>();

    public ObservableCollection<PreviewPartitionInfoItem> SystemBackUpDiskPartitionData
    {
        get { return systemPartitionItems; }
        set
        {
            if (systemPartitionItems != value)
            {
                systemPartitionItems = value;
                RaisePropertyChanged(nameof(SystemBackUpDiskPartitionData));
                // Runs only when a different collection is assigned. Adding to or removing from
                // the current collection does not refresh the restore-to-situ state.
                RefreshRestoreToSituState(value);
            }
        }
    }

    private string importBackUpFileName = string.Empty;
    public string ImportBackUpName
    {
        get { return importBackUpFileName; }
        set
        {
            if (importBackUpFileName != value)
            {
                importBackUpFileName = value;
                RaisePropertyChanged(nameof(ImportBackUpName));
            }
        }
    }

    private DateTime importBackUpTime;
    public DateTime ImportBackUpDateTime
    {
        get { return importBackUpTime; }
        set
        {
            if (importBackUpTime != value)
            {
                importBackUpTime = value;
                RaisePropertyChanged(nameof(ImportBackUpDateTime));
            }
        }
    }

    private ObservableCollection<DiskPartitionManagerItem> diskPartManagerItems = new ObservableCollection<DiskPartitionManagerItem>();

    public ObservableCollection<DiskPartitionManagerItem> DiskPartManagerItemCollection
    {
        get { return diskPartManagerItems; }
        set
        {
            // There is no equality check, so assigning the same collection again still raises a
            // change.
            diskPartManagerItems = value;
            RaisePropertyChanged(nameof(DiskPartManagerItemCollection));
        }
    }

    private ObservableCollection<DiskInfo> diskInfoItems = new ObservableCollection<DiskInfo>();

    public ObservableCollection<DiskInfo> DiskPartInfoItemCollection
    {
        get { return diskInfoItems; }
        set
        {
            // There is no equality check, so assigning the same collection again still raises a
            // change.
            diskInfoItems = value;
            RaisePropertyChanged(nameof(DiskPartInfoItemCollection));
        }
    }


    private long sourceItemBytes;

    public long SourceItemSize
    {
        get { return sourceItemBytes; }
        set
        {
            if (sourceItemBytes != value)
            {
                sourceItemBytes = value;
                RaisePropertyChanged(nameof(SourceItemSize));
            }
        }
    }

    private bool restoreToSituFlag;

    public bool IsRestoreToSitu
    {
        get { return restoreToSituFlag; }
        set
        {
            if (restoreToSituFlag != value)
            {
                restoreToSituFlag = value;
                RaisePropertyChanged(nameof(IsRestoreToSitu));
            }
        }
    }

    private bool diskPartNextEnabled;

    public bool DiskPartRestoreNextBtnIsEnabled
    {
        get { return diskPartNextEnabled; }
        set
        {
            if (diskPartNextEnabled != value)
            {
                diskPartNextEnabled = value;
                RaisePropertyChanged(nameof(DiskPartRestoreNextBtnIsEnabled));
            }
        }
    }

    private List<PreviewPartitionInfoItem> currentSystemPartitions = new List<PreviewPartitionInfoItem>();

    public List<PreviewPartitionInfoItem> CurrentSystemDiskPartitionData
    {
        get { return currentSystemPartitions; }
        set
        {
            if (currentSystemPartitions != value)
            {
                currentSystemPartitions = value;
                RaisePropertyChanged(nameof(CurrentSystemDiskPartitionData));
            }
        }
    }

    private List<PreviewPartitionInfoItem> restoreReturnSystemPartitions = new List<PreviewPartitionInfoItem>();

    public List<PreviewPartitionInfoItem> RestoreReturnSystemDiskPartitionData
    {
        get { return restoreReturnSystemPartitions; }
        set
        {
            if (restoreReturnSystemPartitions != value)
            {
                restoreReturnSystemPartitions = value;
                RaisePropertyChanged(nameof(RestoreReturnSystemDiskPartitionData));
            }
        }
    }
    private bool backHomeEnabled = true;
    public bool IsEnabledBackHomeBtn
    {
        get { return backHomeEnabled; }
        set
        {
            if (backHomeEnabled != value)
            {
                backHomeEnabled = value;
                RaisePropertyChanged(nameof(IsEnabledBackHomeBtn));
            }
        }
    }

    private string backupDocumentsText = string.Empty;

    public string BackUpDocumentsName
    {
        get { return backupDocumentsText; }
        set
        {
            if (backupDocumentsText != value)
            {
                backupDocumentsText = value;
                RaisePropertyChanged(nameof(BackUpDocumentsName));
            }
        }
    }

    private string currentRestoreLetter;


    public string CurrentRestoreLetterStr
    {
        get { return currentRestoreLetter; }
        set
        {
            if (currentRestoreLetter != value)
            {
                currentRestoreLetter = value;
                RaisePropertyChanged(nameof(CurrentRestoreLetterStr));
            }
        }
    }


    private string currentRestorePartName;

    public string CurrentRestorePartNameStr
    {
        get { return currentRestorePartName; }
        set
        {
            if (currentRestorePartName != value)
            {
                currentRestorePartName = value;
                RaisePropertyChanged(nameof(CurrentRestorePartNameStr));
            }
        }
    }

    private TimeSpan consumedDuration = TimeSpan.Zero;
    public TimeSpan ConsumedTime
    {
        get { return consumedDuration; }
        set
        {
            if (consumedDuration != value)
            {
                consumedDuration = value;
                RaisePropertyChanged(nameof(ConsumedTime));
            }
        }
    }
    private long needRestoreBytes;
    public long NeedRestoreTotalSize
    {
        get { return needRestoreBytes; }
        set
        {
            if (needRestoreBytes != value)
            {
                needRestoreBytes = value;
                RaisePropertyChanged(nameof(NeedRestoreTotalSize));
            }
        }
    }
    private long restoredBytes;
    public long HaveRestoredSize
    {
        get { return restoredBytes; }
        set
        {
            if (restoredBytes != value)
            {
                restoredBytes = value;
                RaisePropertyChanged(nameof(HaveRestoredSize));
            }
        }
    }
    private double restoreProgress;

    public double RestoreProgressValue
    {
        get { return restoreProgress; }
        set
        {
            // Zero is the only value that can move the bar back. Any other value is taken only if
            // it is above the current one and no more than 1. From 0.4, a set of 0.3 or 1.2 is
            // dropped and raises nothing, while 0.5 is stored and raised.
            if (value == 0)
            {
                restoreProgress = value;
                RaisePropertyChanged(nameof(RestoreProgressValue));
            }
            else if ((restoreProgress < value) && (value <= 1))
            {
                restoreProgress = value;
                RaisePropertyChanged(nameof(RestoreProgressValue));
            }
        }
    }

    private bool systemPeProcess = false;
    public bool IsSystemRestorePEPreccess
    {
        get { return systemPeProcess; }
        set
        {
            if (systemPeProcess != value)
            {
                systemPeProcess = value;
                RaisePropertyChanged(nameof(IsSystemRestorePEPreccess));
            }
        }
    }

    private bool cancelRestoreEnabled = true;
    public bool CancelRestoreBtnIsEnabled
    {
        get { return cancelRestoreEnabled; }
        set
        {
            if (cancelRestoreEnabled != value)
            {
                cancelRestoreEnabled = value;
                RaisePropertyChanged(nameof(CancelRestoreBtnIsEnabled));
            }
        }
    }

    private ErrorCode lastErrorCode = ErrorCode.Failed_Unkonow;

    public ErrorCode RestoreErrorCode
    {
        get { return lastErrorCode; }
        set
        {
            if (lastErrorCode != value)
            {
                lastErrorCode = value;
                RaisePropertyChanged(nameof(RestoreErrorCode));
            }
        }
    }

    /// <summary>
    /// Each read of a command property builds a new command instance. Nothing is cached between
    /// reads.
    /// </summary>
    public DelegateCommand ExecuteCreateNewBackupCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                RequestCreateBackup();
            });
        }
    }

    public DelegateCommand ExecuteImportBackUpFileRestore
    {
        get
        {
            return new DelegateCommand(() =>
            {
                BrowseImportFile();
            });
        }
    }

    public DelegateCommand<object> ExecuteDiskPartitionSelectedCommand => new DelegateCommand<object>(RefreshPartitionSelection);

    public DelegateCommand ExecuteReturnSelectaArchiveCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                ResetViewState();
            });
        }
    }

    public DelegateCommand ExecuteNextStepCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                LoadPartitionPreview();
            });
        }
    }

    public DelegateCommand ExecuteStartRestoreOperateCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                StartRestore();
            });
        }
    }

    public DelegateCommand ExecuteBackToMainCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                GoBack();
            });
        }
    }

    public DelegateCommand ExecuteCancelRestoreOperateCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                CancelRestore();
            });
        }
    }

    public DelegateCommand ExecuteRestoreFailedRetryCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                RetryRestore();
            });
        }
    }

    public DelegateCommand ExecuteManualRefreshDiskCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                RequestDiskRefresh();
            });
        }
    }

    public DelegateCommand<object> ExecuteSourceDiskSelectAllCommand => new DelegateCommand<object>(item =>
                                                                                                     {
                                                                                                         ToggleDiskPartSelection(item);
                                                                                                     });

    public DelegateCommand<object> ExecuteSourceSelectPartItemCommand => new DelegateCommand<object>(item =>
                                                                                                      {
                                                                                                          TogglePartitionManagerItem(item);
                                                                                                      });

    public DelegateCommand<object> ExecuteTargetSelectAllCommand => new DelegateCommand<object>(item =>
                                                                                                 {
                                                                                                     ToggleDiskSelection(item);
                                                                                                 });

    public DelegateCommand<object> ExecuteTargetSelectPartItemCommand => new DelegateCommand<object>(item =>
                                                                                                          {
                                                                                                              TogglePartitionSelection(item);
                                                                                                          });


    public DelegateCommand ExcuteStartRestoreDiskPartBackupCommand => new DelegateCommand(() =>
                                                                                          {
                                                                                              ValidateAndRestore();
                                                                                          });

    public DelegateCommand ExecuteCancelDiskPartRestoreOperateCommand => new DelegateCommand(() =>
                                                                                              {
                                                                                                  SendDiskRestoreRequest();
                                                                                              });

    public DelegateCommand ExecuteDiskPartRestoreFailedRetryCommand => new DelegateCommand(() =>
                                                                                              {
                                                                                                  RefreshRestoreSelection();
                                                                                              });

    #endregion
}
