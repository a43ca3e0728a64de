/*
 * Holds the bindable state of a restore screen and exposes the commands its buttons bind to. Two
 * state properties drive the screen: RestoreViewProcessStateType and RestoreSelectStateViewType.
 * Their setters first set the PipeClient singleton's IsExcuting flag and the button-enable
 * properties, then store the new state and raise change notification. Selecting an archive goes
 * through ResolveArchiveId against BackupSuccessDocuments, so that list must be filled before
 * SelectSuccessDocumentsID is assigned, or the ID falls back to -1. Progress only moves forward
 * within the range 0 to 1, except for an explicit reset to 0.
 */
using CommonRegister;
using CommonRegister.Token;
using Newtonsoft.Json;
using RegisterAndLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TS.Common.FileSystem;
using TS.Language;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Threading;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;
using static RegisterAndLog.LogHelp;

/// <summary>
/// 文件还原模式的ViewModel
/// </summary>
public sealed partial class RestoreViewModel : ViewModelBase2
{
    private string backupFileName;
    private string backUpFilePath = string.Empty;
    private PreviewDiskInfo previewDisk;
    private DateTime restoreStartTime;
    private SystemRestoreInvokeType invokeType = SystemRestoreInvokeType.NullValueInvoke;
    private string logTag = nameof(RestoreViewModel);
    private DiskInfo selectedDisk;
    private bool hasPartitionMismatch;
    private bool isImportPending;
    private bool isCancelRequested;
    private DiskRestorePipeMsgSendInfo restoreSendInfo;
    private SystemDiskRestoreToSituData restoreSituData;
    private bool isReturningToMain;
    private bool isDiskPartRestoreRunning;
    private long restoreTotalBytes;
    private string pendingBackUpName = string.Empty;
    private bool isExternalDisk;

    /// <summary>
    /// Does no work of its own, so every field starts from its initializer: System backup type, an
    /// enabled back button, disabled next buttons and an error code of Failed_Unkonow.
    /// </summary>
    public RestoreViewModel()
    {           
    }

    /// <summary>
    /// Looks up the application resource under WorkSpace.NavigationID_FileRestore on every read;
    /// the as-cast plus null-conditional yields null when that resource is absent or is not a
    /// RestoreResources.
    /// </summary>
    public RestoreViewModel2 FileRestoreWorkspace => (Application.Current.Resources[WorkSpace.NavigationID_FileRestore] as RestoreResources)?.FileRestoreWorkspace;
                    
    
    /// <summary>
    /// 备份进度UI状态类型
    /// </summary>
    private RestoreViewProcessType restoreViewProcessType;
    /// <summary>
    /// Screen-level state; the setter does nothing unless the value changes, so assigning the
    /// current state again does not reapply its side effects.
    /// </summary>
    public RestoreViewProcessType RestoreViewProcessStateType
    {
        get
        {
            return restoreViewProcessType;
        }
        set
        {
            if (restoreViewProcessType != value)
            {
                // The side effects run before the field is stored, so handlers fired by
                // IsEnabledBackHomeBtn still read the previous state here.
                switch (value)
                {                    
                    // Selection, import and preview states clear IsExcuting and re-enable the back
                    // button.
                    case RestoreViewProcessType.BackUpIsNull:                        
                    case RestoreViewProcessType.SystemRestoreProcessReadAndSelect:
                    case RestoreViewProcessType.SystemRestoreProcessImportDataSelect:
                    case RestoreViewProcessType.SystemRestoreProcessResultPreview:
                    case RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect:
                    case RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect:
                        IsEnabledBackHomeBtn = true;
                        PipeClient.GetInstance().IsExcuting = false;
                        break;
                    // Restoring is the only group that disables the back button; IsExcuting is set
                    // to true.
                    case RestoreViewProcessType.SystemRestoreProcessRestoring:
                    case RestoreViewProcessType.DiskPartRestoreProcessRestoring:                            
                        PipeClient.GetInstance().IsExcuting = true;
                        IsEnabledBackHomeBtn = false;
                        break;
                    // Success and failure re-enable the back button but leave IsExcuting true. For
                    // example, going from SystemRestoreProcessRestoring to
                    // SystemRestoreProcessFailed changes only the button.
                    case RestoreViewProcessType.SystemRestoreProcessSuccess:
                    case RestoreViewProcessType.SystemRestoreProcessFailed:
                    case RestoreViewProcessType.DiskPartRestoreProcessSuccess:
                    case RestoreViewProcessType.DiskPartRestoreProcessFailed:                            
                        IsEnabledBackHomeBtn = true;
                        PipeClient.GetInstance().IsExcuting = true;
                        break;
                    // FileRestoreProcess behaves like the selection states.
                    case RestoreViewProcessType.FileRestoreProcess:
                        IsEnabledBackHomeBtn = true;
                        PipeClient.GetInstance().IsExcuting = false;
                        break;
                    // Any other value clears IsExcuting and leaves IsEnabledBackHomeBtn as it was.
                    default:
                        PipeClient.GetInstance().IsExcuting = false;
                        break;
                }

                restoreViewProcessType = value;
                RaisePropertyChanged(()=> RestoreViewProcessStateType);
            }
        }
    }        

    /// <summary>
    /// 还原选择状态显示类型
    /// </summary>
    private DataLoadingState restoreSelectStateViewType;
    /// <summary>
    /// Sub-state of the archive-selection view; like the screen state, its side effects apply only
    /// when the value changes.
    /// </summary>
    public DataLoadingState RestoreSelectStateViewType
    {
        get
        {
            return restoreSelectStateViewType;
        }
        set
        {
            if (restoreSelectStateViewType != value)
            {
                switch (value)
                {
                    // While a backup is being loaded, IsExcuting is set to true,
                    // IsNotBackupParsing to false, and both next buttons are disabled.
                    case DataLoadingState.BackUpDataLoading:
                        PipeClient.GetInstance().IsExcuting = true;
                        IsNotBackupParsing = false;                            
                        IsEnabledNextStepBtn = false;
                        DiskPartRestoreNextBtnIsEnabled = false;
                        break;
                    // Leaving the loading state re-enables only IsEnabledNextStepBtn;
                    // DiskPartRestoreNextBtnIsEnabled stays false until it is set elsewhere.
                    case DataLoadingState.RestoreDataSelect:
                        PipeClient.GetInstance().IsExcuting = false;
                        IsNotBackupParsing = true;
                        IsEnabledNextStepBtn = true;
                        break;
                    // Other states change only the stored value and touch no flags.
                    default:
                        break;
                }

                restoreSelectStateViewType = value;
                RaisePropertyChanged(() => RestoreSelectStateViewType);
            }
        }
    }

    /// <summary>
    /// 当前任务备份类型
    /// </summary>
    private BackupType currentTaskBackupType = BackupType.System;
    /// <summary>
    /// Starts as BackupType.System; notifies only on change.
    /// </summary>
    public BackupType CurrentTaskBackupType
    {
        get
        {
            return currentTaskBackupType;
        }
        set
        {
            if (currentTaskBackupType != value)
            {
                currentTaskBackupType = value;
                RaisePropertyChanged(()=> CurrentTaskBackupType);
            }
        }
    }               

    /// <summary>
    /// 是否导入文件还原流程
    /// </summary>
    private bool isImportRestoreProcess = false;
    /// <summary>
    /// Notifies only when the flag flips.
    /// </summary>
    public bool IsImportRestoreProccess
    {
        get 
        {
            return isImportRestoreProcess;
        }
        set 
        {
            if (isImportRestoreProcess != value)
            {
                isImportRestoreProcess = value;
                RaisePropertyChanged(()=> IsImportRestoreProccess);
            }
        }
    }

    /// <summary>
    /// 不允许系统还原原位还原
    /// </summary>
    private bool isNotEnableRestoreToSitu = false;
    public bool IsNotEnableRestoreToSitu
    {
        get
        {
            return isNotEnableRestoreToSitu;
        }
        set
        {
            if (isNotEnableRestoreToSitu != value)
            {
                isNotEnableRestoreToSitu = value;
                RaisePropertyChanged(()=> IsNotEnableRestoreToSitu);
            }
        }
    }

    /// <summary>
    /// 系统盘是否为动态磁盘
    /// </summary>
    private bool sysDiskIsDynamic = false;
    public bool SysDiskIsDynamic
    {
        get
        {
            return sysDiskIsDynamic;
        }
        set
        {
            if (sysDiskIsDynamic != value)
            {
                sysDiskIsDynamic = value;
                RaisePropertyChanged(()=> SysDiskIsDynamic);
            }
        }
    }

    /// <summary>
    /// 非备份解析
    /// </summary>
    private bool isNotBackupParsing = false;
    /// <summary>
    /// Written by the RestoreSelectStateViewType setter. It starts false, so it reads false until
    /// RestoreDataSelect is entered.
    /// </summary>
    public bool IsNotBackupParsing
    {
        get
        {
            return isNotBackupParsing;
        }
        set
        {
            if (isNotBackupParsing != value)
            {
                isNotBackupParsing = value;
                RaisePropertyChanged(()=> IsNotBackupParsing);
            }
        }
    }

    /// <summary>
    /// 下一步按钮启用
    /// </summary>
    private bool isEnabledNextStepBtn = false;
    /// <summary>
    /// Starts false. The RestoreSelectStateViewType setter sets it to false when loading begins and
    /// to true when data selection begins.
    /// </summary>
    public bool IsEnabledNextStepBtn
    {
        get
        {
            return isEnabledNextStepBtn;
        }
        set
        {
            if (isEnabledNextStepBtn != value)
            {
                isEnabledNextStepBtn = value;
                RaisePropertyChanged(()=> IsEnabledNextStepBtn);
            }
        }
    }

    /// <summary>
    /// 历史备份完成备份归档记录
    /// </summary>
    private List<SuccessDocument> backupSuccessDocuments = new List<SuccessDocument>();
    /// <summary>
    /// Swapping the list raises notification, but it does not re-resolve SelectSuccessDocumentsID.
    /// Because this is a plain List, adding or removing items in place raises nothing.
    /// </summary>
    public List<SuccessDocument> BackupSuccessDocuments
    {
        get
        {
            return backupSuccessDocuments;
        }
        set
        {
            if (backupSuccessDocuments != value)
            {
                backupSuccessDocuments = value;
                RaisePropertyChanged(()=> BackupSuccessDocuments);
            }
        }
    }

    /// <summary>
    /// 当前选择系统备份记录ID
    /// </summary>
    private long selectSuccessDocumentsId;
    /// <summary>
    /// The assigned value is not stored as given: ResolveArchiveId may replace it. For example,
    /// with archives 3 (disabled) and 5 (enabled), assigning 3 stores 5; with an empty list, any
    /// value stores -1.
    /// </summary>
    public long SelectSuccessDocumentsID
    {
        get
        {
            return selectSuccessDocumentsId;
        }
        set
        {                
            var newArchive_id = ResolveArchiveId(value);

            // The comparison uses the resolved ID. Assigning a disabled ID while the fallback is
            // already selected raises no notification.
            if (selectSuccessDocumentsId != newArchive_id)
            {          
                selectSuccessDocumentsId = newArchive_id;                
                RaisePropertyChanged(()=> SelectSuccessDocumentsID);

                // An ID of 0 or more counts as a real archive, so only -1 skips the refresh.
                if (newArchive_id >= 0)
                {
                    //如果是系统还原 选中备份还原归档ID之后加载系统备份分区数据源
                    DispatcherHelper.AsyncRunOnUI(() =>
                    {
                        // The refresh is queued on the UI dispatcher, so it runs after this setter
                        // returns and after the change notification has gone out.
                        ModuleViewBridge.Instance.UpdateViewData(null);
                    });
                }
            }
        }
    }

    /// <summary>
    /// 传入的Archive_id 对应的归档存在且可用时返回该 archive_id，否则返回第一个可用归档的 archive_id，没有则返回 -1
    /// </summary>
    /// <param name="archive_id"></param>
    /// <returns></returns>
    private long ResolveArchiveId(long archive_id)
    {
        // When BackupSuccessDocuments is null, this lookup and the fallback below both yield null,
        // so the result is -1. With duplicate IDs, the first match wins.
        var tempArchive = BackupSuccessDocuments?.FirstOrDefault(p => p.Archive_Id == archive_id);

        // A matching archive that is disabled is treated the same as no match.
        if(tempArchive != null && tempArchive.IsEnabled)
        {
            return tempArchive.Archive_Id;
        }
        else
        {
            // The fallback is the first enabled archive in list order, not the one nearest the
            // requested ID.
            return BackupSuccessDocuments?.FirstOrDefault(p => p.IsEnabled)?.Archive_Id ?? -1;
        }
    }

    /// <summary>
    /// 还原系统备份记录 磁盘分区数据
    /// </summary>
    private ObservableCollection<PreviewPartitionInfoItem> systemBackUpDiskPartitionData = new ObservableCollection<PreviewPartitionInfoItem>();
    /// <summary>
    /// Swapping in a new collection notifies and then recomputes the in-place restore state from
    /// it. Adding or removing items in the existing collection does neither.
    /// </summary>
    public ObservableCollection<PreviewPartitionInfoItem> SystemBackUpDiskPartitionData
    {
        get
        {
            return systemBackUpDiskPartitionData;
        }
        set
        {
            if (systemBackUpDiskPartitionData != value)
            {
                systemBackUpDiskPartitionData = value;
                RaisePropertyChanged(()=> SystemBackUpDiskPartitionData);
                // Called after RaisePropertyChanged and only when the reference changes, so it
                // sees the collection that is already stored.
                UpdateRestoreToSituState(value);
            }
        }
    }

    /// <summary>
    /// 导入备份任务记录 名称
    /// </summary>
    private string importBackUpName = string.Empty;
    public string ImportBackUpName
    {
        get
        {
            return importBackUpName;
        }
        set
        {
            if (importBackUpName != value)
            {
                importBackUpName = value;
                RaisePropertyChanged(()=> ImportBackUpName);
            }
        }
    }

    /// <summary>
    /// 导入备份任务记录 时间
    /// </summary>        
    private DateTime importBackUpDateTime;
    public DateTime ImportBackUpDateTime
    {
        get
        {
            return importBackUpDateTime;
        }
        set
        {
            if (importBackUpDateTime != value)
            {
                importBackUpDateTime = value;
                RaisePropertyChanged(()=> ImportBackUpDateTime);
            }
        }
    }

    /// <summary>
    /// 硬盘管理 磁盘分区映射模板
    /// </summary>
    private ObservableCollection<DiskPartitionManagerItem> diskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>();
    /// <summary>
    /// Unlike most setters here there is no equality check, so assigning the same instance still
    /// raises notification.
    /// </summary>
    public ObservableCollection<DiskPartitionManagerItem> DiskPartManagerItemCollection
    {
        get
        {
            return diskPartManagerItemCollection;
        }
        set
        {
            diskPartManagerItemCollection = value;
            RaisePropertyChanged(() => DiskPartManagerItemCollection);
        }
    }


    /// <summary>
    /// 硬盘管理 硬盘映射模板
    /// </summary>
    private ObservableCollection<DiskInfo> diskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
    /// <summary>
    /// Also has no equality check, so every assignment, even of the same instance, raises
    /// notification.
    /// </summary>
    public ObservableCollection<DiskInfo> DiskPartInfoItemCollection 
    {
        get
        {
            return diskPartInfoItemCollection;
        }
        set
        {
            diskPartInfoItemCollection = value;
            RaisePropertyChanged(() => DiskPartInfoItemCollection);
        }
    }


    /// <summary>
    /// 当前备份数据大小
    /// </summary>
    private long sourceItemSize;
    public long SourceItemSize
    {
        get
        {
            return sourceItemSize;
        }
        set
        {
            if (sourceItemSize != value)
            {
                sourceItemSize = value;
                RaisePropertyChanged(()=> SourceItemSize);
            }
        }
    }
    
    /// <summary>
    /// 是否原位还原
    /// </summary>
    private bool isRestoreToSitu;
    public bool IsRestoreToSitu
    {
        get
        {
            return isRestoreToSitu;
        }
        set
        {
            if (isRestoreToSitu != value)
            {
                isRestoreToSitu = value;
                RaisePropertyChanged(()=> IsRestoreToSitu);
            }
        }
    }

    /// <summary>
    /// 磁盘分区还原 数据下一步按钮是否启用
    /// </summary>
    private bool diskPartRestoreNextBtnIsEnabled = false;
    /// <summary>
    /// Cleared when RestoreSelectStateViewType enters BackUpDataLoading, but not set back when it
    /// enters RestoreDataSelect.
    /// </summary>
    public bool DiskPartRestoreNextBtnIsEnabled
    {
        get
        {
            return diskPartRestoreNextBtnIsEnabled;
        }
        set
        {
            if(diskPartRestoreNextBtnIsEnabled != value)
            {
                diskPartRestoreNextBtnIsEnabled = value;
                RaisePropertyChanged(()=> DiskPartRestoreNextBtnIsEnabled);
            }
        }
    }

    /// <summary>
    /// 硬盘管理 用于显示的磁盘分区数据
    /// </summary>
    private List<PreviewPartitionInfoItem> currentSystemDiskPartitionData = new List<PreviewPartitionInfoItem>();
    /// <summary>
    /// A plain List: only replacing the reference notifies the view, so in-place edits stay
    /// invisible to bindings.
    /// </summary>
    public List<PreviewPartitionInfoItem> CurrentSystemDiskPartitionData
    {
        get
        {
            return currentSystemDiskPartitionData;
        }
        set
        {
            if (currentSystemDiskPartitionData != value)
            {
                currentSystemDiskPartitionData = value;
                RaisePropertyChanged(() => CurrentSystemDiskPartitionData);
            }
        }
    }
    /// <summary>
    /// 硬盘管理 用于还原的磁盘分区数据
    /// </summary>
    private List<PreviewPartitionInfoItem> restoreReturnSystemDiskPartitionData = new List<PreviewPartitionInfoItem>();
    /// <summary>
    /// As above, only reassigning the reference raises notification.
    /// </summary>
    public List<PreviewPartitionInfoItem> RestoreReturnSystemDiskPartitionData 
    { 
        get
        {
            return restoreReturnSystemDiskPartitionData;
        }
        set 
        {
            if(restoreReturnSystemDiskPartitionData != value)
            {
                restoreReturnSystemDiskPartitionData = value;
                RaisePropertyChanged(() => RestoreReturnSystemDiskPartitionData);
            }
        }
    }

    /// <summary>
    /// 返回按钮启用
    /// </summary>
    private bool isEnabledBackHomeBtn = true;
    /// <summary>
    /// Starts true. The RestoreViewProcessStateType setter sets it to false only in the Restoring
    /// states.
    /// </summary>
    public bool IsEnabledBackHomeBtn
    {
        get
        {
            return isEnabledBackHomeBtn;
        }
        set
        {
            if (isEnabledBackHomeBtn != value)
            {
                isEnabledBackHomeBtn = value;
                RaisePropertyChanged(()=> IsEnabledBackHomeBtn);
            }
        }
    }

    /// <summary>
    /// 备份文档名字
    /// </summary>
    private string backUpDocumentsName = string.Empty;
    public string BackUpDocumentsName 
    { 
        get
        {
            return backUpDocumentsName;
        }
        set 
        {
            if(backUpDocumentsName != value)
            {
                backUpDocumentsName = value;
                RaisePropertyChanged(()=> BackUpDocumentsName);
            }
        }
    }

    /// <summary>
    /// 正在还原   数据备份分区的 盘符值
    /// </summary>
    private string currentRestoreLetterStr;
    public string CurrentRestoreLetterStr
    {
        get
        {
            return currentRestoreLetterStr;
        }
        set
        {
            if (currentRestoreLetterStr != value)
            {
                currentRestoreLetterStr = value;
                RaisePropertyChanged(() => CurrentRestoreLetterStr);
            }
        }
    }

    /// <summary>
    /// 正在还原   数据备份分区的 卷标名字
    /// </summary>
    private string currentRestorePartNameStr;
    public string CurrentRestorePartNameStr
    {
        get
        {
            return currentRestorePartNameStr;
        }
        set
        {
            if (currentRestorePartNameStr != value)
            {
                currentRestorePartNameStr = value;
                RaisePropertyChanged(() => CurrentRestorePartNameStr);
            }
        }
    }

    /// <summary>
    /// 还原耗时
    /// </summary>
    private TimeSpan consumedTime = TimeSpan.Zero;
    /// <summary>
    /// Starts at TimeSpan.Zero and is stored only when it changes.
    /// </summary>
    public TimeSpan ConsumedTime
    {
        get
        {
            return consumedTime;
        }
        set
        {
            if (consumedTime != value)
            {
                consumedTime = value;
                RaisePropertyChanged(() => ConsumedTime);
            }
        }
    }


    /// <summary>
    /// 需要还原的总大小
    /// </summary>
    private long needRestoreTotalSize = 0;
    /// <summary>
    /// Stored on its own; neither HaveRestoredSize nor RestoreProgressValue is derived from it
    /// here.
    /// </summary>
    public long NeedRestoreTotalSize
    {
        get
        {
            return needRestoreTotalSize;
        }
        set
        {
            if (needRestoreTotalSize != value)
            {
                needRestoreTotalSize = value;
                RaisePropertyChanged(() => NeedRestoreTotalSize);
            }
        }
    }

    /// <summary>
    /// 当前已还原数据大小
    /// </summary>
    private long haveRestoredSize = 0;
    /// <summary>
    /// Stored independently of NeedRestoreTotalSize, with no bound check in this setter.
    /// </summary>
    public long HaveRestoredSize
    {
        get
        {
            return haveRestoredSize;
        }
        set
        {
            if (haveRestoredSize != value)
            {
                haveRestoredSize = value;         
                RaisePropertyChanged(() => HaveRestoredSize);
            }
        }
    }

    /// <summary>
    /// 还原进度值
    /// </summary>
    private double restoreProgressValue = 0;
    /// <summary>
    /// Fraction of the restore completed, kept within 0 to 1. Between resets it can only increase.
    /// </summary>
    public double RestoreProgressValue
    {
        get
        {
            return restoreProgressValue;
        }
        set
        {
            // Zero is always accepted and always notifies, even when already zero; this is the
            // only way to move the value backwards.
            if (value == 0)
            {
                restoreProgressValue = value;                    
                RaisePropertyChanged(()=> RestoreProgressValue);
            }
            else
            {
                // From 0.4, assigning 0.3 is ignored, 0.6 is stored, and 1.2 is ignored. Negative
                // values are ignored because the current value is never below 0.
                if (restoreProgressValue < value && value <= 1)
                {
                    restoreProgressValue = value;
                    RaisePropertyChanged(()=> RestoreProgressValue);
                }
            }
        }
    }

    /// <summary>
    /// 是否还原引导分区环境准备完成
    /// </summary>
    private bool isSystemRestorePEPreccess = false;
    public bool IsSystemRestorePEPreccess
    {
        get
        {
            return isSystemRestorePEPreccess;
        }
        set
        {
            if(isSystemRestorePEPreccess != value)
            {
                isSystemRestorePEPreccess = value;
                RaisePropertyChanged(() => IsSystemRestorePEPreccess);
            }
        }
    }
    
    /// <summary>
    /// 取消还原按钮可用性
    /// </summary>
    private bool cancelRestoreBtnIsEnabled = true;
    public bool CancelRestoreBtnIsEnabled
    {
        get
        {
            return cancelRestoreBtnIsEnabled;
        }
        set
        {
            if (cancelRestoreBtnIsEnabled != value)
            {
                cancelRestoreBtnIsEnabled = value;
                RaisePropertyChanged(() => CancelRestoreBtnIsEnabled);
            }
        }
    }

    /// <summary>
    /// 错误码
    /// </summary>
    private ErrorCode restoreErrorCode = ErrorCode.Failed_Unkonow;
    /// <summary>
    /// Until a failure sets it, the code reads as Failed_Unkonow.
    /// </summary>
    public ErrorCode RestoreErrorCode
    {
        get
        {
            return restoreErrorCode;
        }
        set
        {
            if (restoreErrorCode != value)
            {
                restoreErrorCode = value;
                RaisePropertyChanged(() => RestoreErrorCode);
            }
        }
    }

    /// <summary>
    /// 选择备份归档文件还原UI 命令
    /// </summary>
    public DelegateCommand ExecuteCreateNewBackupCommand
    {
        get
        {
            // Every read of a command property builds a new DelegateCommand, so two reads never
            // return the same instance. This one routes to SendCreateBackupMessage.
            return new DelegateCommand(SendCreateBackupMessage);
        }
    }
    
    /// <summary>
    /// 导入备份任务文件 还原
    /// </summary>
    public DelegateCommand ExecuteImportBackUpFileRestore
    {
        get
        {
            // Routes to SelectBackUpFile.
            return new DelegateCommand(SelectBackUpFile);
        }
    }

    /// <summary>
    /// 磁盘分区还原失败后重试
    /// </summary>
    public DelegateCommand ExecuteDiskPartRestoreFailedRetryCommand
    {
        get
        {
            return new DelegateCommand(ReloadRestoreState);
        }
    }
                    
    /// <summary>
    /// 点击磁盘分区项 命令
    /// </summary>
    public DelegateCommand<object> ExecuteDiskPartitionSelectedCommand
    {
        get 
        {
            // The command parameter arrives untyped as object and is passed straight to
            // SelectPartitionItem.
            return new DelegateCommand<object>(SelectPartitionItem);
        }
    }

    /// <summary>
    /// 返回还原选择主页按钮归档数据
    /// </summary>
    public DelegateCommand ExecuteReturnSelectaArchiveCommand
    {
        get
        {
            // Routes to ResetSystemRestoreView.
            return new DelegateCommand(ResetSystemRestoreView);
        }
    }

    /// <summary>
    /// 选择还原归档记录 下一步
    /// </summary>
    public DelegateCommand ExecuteNextStepCommand
    {
        get
        {
            // Routes to LoadSystemDiskPartitions.
            return new DelegateCommand(LoadSystemDiskPartitions);
        }
    }

    /// <summary>
    /// 系统备份归档UI下一步
    /// </summary>
    public DelegateCommand ExecuteStartRestoreOperateCommand
    {
        get
        {
            // Routes to StartRestore, while the retry command further down routes to
            // BeginSystemRestore instead.
            return new DelegateCommand(StartRestore);
        }
    }

    /// <summary>
    /// 返回主菜单命令
    /// </summary>
    public DelegateCommand ExecuteBackToMainCommand
    {
        get
        {
            // Routes to GoBackToMainPage.
            return new DelegateCommand(GoBackToMainPage);
        }
    }

    /// <summary>
    /// 取消还原命令
    /// </summary>
    public DelegateCommand ExecuteCancelRestoreOperateCommand
    {
        get
        {
            // Cancels the system restore through CancelRestore; the partition flow has its own
            // cancel command, which routes to RequestStopRestore.
            return new DelegateCommand(CancelRestore);
        }
    }        

    /// <summary>
    /// 开始还原失败返回命令
    /// </summary>
    public DelegateCommand ExecuteRestoreFailedRetryCommand
    {
        get
        {
            // Retry after a failure enters through BeginSystemRestore, not through StartRestore.
            return new DelegateCommand(BeginSystemRestore);
        }
    }


    /// <summary>
    /// 手动刷新硬盘
    /// </summary>
    public DelegateCommand ExecuteManualRefreshDiskCommand
    {
        get 
        {
            // Routes to RefreshDiskList.
            return new DelegateCommand(RefreshDiskList);
        }
    }


    /// <summary>
    /// 选择源磁盘全部命令
    /// </summary>
    public DelegateCommand<object> ExecuteSourceDiskSelectAllCommand
    {
        get
        {
            // The select-all toggle for source items passes its object parameter to
            // ToggleDiskPartManagerItemCheck.
            return new DelegateCommand<object>(ToggleDiskPartManagerItemCheck);
        }
    }

    /// <summary>
    /// 点击源磁盘区域 命令
    /// </summary>
    public DelegateCommand<object> ExecuteSourceSelectPartItemCommand
    {
        get
        { 
            // Routes to RefreshDiskPartManagerSelection with the untyped command parameter.
            return new DelegateCommand<object>(RefreshDiskPartManagerSelection);
        }            
    }

    /// <summary>
    /// 选择目标磁盘全部命令
    /// </summary>
    public DelegateCommand<object> ExecuteTargetSelectAllCommand
    {
        get
        {
            // The select-all toggle for target disks goes to ToggleDiskInfoCheck.
            return new DelegateCommand<object>(ToggleDiskInfoCheck);
        }
    }

    /// <summary>
    /// 点击目标磁盘区域 命令
    /// </summary>
    public DelegateCommand<object> ExecuteTargetSelectPartItemCommand
    {
        get
        {
            // Routes to OnPartitionInfoSelected with the command parameter.
            return new DelegateCommand<object>(OnPartitionInfoSelected);
        }
    }


    /// <summary>
    /// 开始分区备份还原
    /// </summary>
    public DelegateCommand ExcuteStartRestoreDiskPartBackupCommand
    {
        get
        {
            // Starts the partition restore through ValidateAndStartRestore rather than through
            // StartRestore.
            return new DelegateCommand(ValidateAndStartRestore);
        }
    }

    /// <summary>
    /// 分区取消还原命令
    /// </summary>
    public DelegateCommand ExecuteCancelDiskPartRestoreOperateCommand
    {
        get
        {
            // Routes to RequestStopRestore.
            return new DelegateCommand(RequestStopRestore);
        }
    }
}
