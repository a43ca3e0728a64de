/*
 * Holds the state behind the backup setup screen, with ViewType choosing which of three modes
 * (System, Disk, Files) is active. Each mode keeps its own name, base folder and storage location,
 * and setting a mode's name recomputes that mode's location through GetBackupTargetPath. Most
 * setters follow one pattern: compare, log, store, then raise a change notification, and the
 * isLoaded flag lets only the first qualifying edit send a usage event. In Files mode, sources
 * arrive from dialogs or drag and drop into one observable collection, and a backup can start only
 * when that collection is non-empty and the storage drive is ready.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    /// <summary>
    /// Created once and never replaced, so bindings to FileBackupSources stay attached, and
    /// HasFileBackupSources and CanStartFileBackup read its Count on every call.
    /// </summary>
    private readonly ObservableCollection<FileBackupSource> fileBackupSources = new ObservableCollection<FileBackupSource>();
    private readonly List<CopyErrorKind> addErrors = new List<CopyErrorKind>();
    private readonly object sourcesLock = new object();
    private readonly List<FileBackupSource> selectedSources = new List<FileBackupSource>();
    /// <summary>
    /// Cleared to empty on every ViewType change.
    /// </summary>
    private string pendingBackupName = string.Empty;

    /// <summary>
    /// Starts false; while it is true, the first run of the ViewType setter or of either name
    /// setter sends one usage event and clears it, so later edits send none.
    /// </summary>
    private bool isLoaded;

    /// <summary>
    /// The screen opens in System mode unless ViewType is assigned.
    /// </summary>
    private BackupType viewType = BackupType.System;

    private string windowsVersion = SystemInfo.GetWindowsVersionName();

    private string estimatedTime;

    private string backupBaseFolder = string.Empty;

    private string backupStorageLocation = string.Empty;

    private string backupName;

    /// <summary>
    /// Filled when the view model is constructed, so the partition list exists before OnLoaded
    /// runs.
    /// </summary>
    private ObservableCollection<DiskInfo> diskPartitionInfos =
        new ObservableCollection<DiskInfo>(PipeClient.GetInstance().CloneDisks() ?? new List<DiskInfo>());

    private double diskEstimatedSize;

    private string diskBackupBaseFolder = string.Empty;

    private string diskBackupStorageLocation = string.Empty;

    private string diskBackupName;

    private int pendingCount;

    private int failureCount;

    private int progressPercent;

    private bool isDiskSelected;

    private string fileBackupBaseFolder = string.Empty;

    private string fileBackupStorageLocation = string.Empty;

    private string fileBackupName = string.Empty;

    private FileBackupPlanType fileBackupPlanType = FileBackupPlanType.Timing;

    /// <summary>
    /// The timing value is kept as text, and the unit starts at 1; neither is parsed or
    /// range-checked in this class.
    /// </summary>
    private string fileBackupPlanTimingValue = StringResources.eco(1379936030);

    private int fileBackupPlanTimingUnit = 1;

    private string fileBackupPlanBehaviorCount = string.Empty;

    private string fileBackupPlanCleanRetainCount = string.Empty;

    private bool autoCleanEnabled;

    private bool isDropActive;

    private string fileBackupSourceSummary = Localizer.Translate(StringResources.eco(1379936005));

    private string diskSourceLabel = StringResources.eco(1380017763);

    private bool isInitialized = true;

    private double estimatedSize;

    private DiskInfo systemDiskInfo;

    public BackupCreationViewModel()
    {
    }

    public BackupType ViewType
    {
        get => viewType;
        set
        {
            if (viewType != value)
            {
                // Runs while viewType still holds the old mode, so the statistics report covers
                // the Files session being left.
                if (viewType == BackupType.Files && value != BackupType.Files)
                {
                    ReportFileBackupStatistics();
                }

                if (isLoaded)
                {
                    AppLogger2.LogEvent(UsageEventType.options, UiEventType.info,
                        StringResources.eco(1379936034));
                    isLoaded = false;
                }

                // Logged before the assignment so the entry shows both the old and the new mode.
                AppLogger3.LogInfo(string.Format(StringResources.eco(1379936465), viewType, value));
                pendingBackupName = string.Empty;
                viewType = value;
                // The drop highlight has meaning only in Files mode, so switching away turns it
                // off rather than leaving it lit.
                if (viewType != BackupType.Files)
                {
                    IsFileBackupDropActive = false;
                }

                // Entering Files mode fills a default location only when none is set; a location
                // the user already chose is kept.
                if (viewType == BackupType.Files && string.IsNullOrWhiteSpace(FileBackupStorageLocation))
                {
                    FileBackupStorageLocation = GetBackupTargetPath(BackupType.Files);
                }

                // Raised last, after the dependent values above have been updated.
                RaisePropertyChanged(StringResources.eco(1380053241));
            }
        }
    }

    public DiskInfo SystemDiskInfo
    {
        get => systemDiskInfo;
        set
        {
            if (systemDiskInfo != value)
            {
                // A null disk is logged using a placeholder resource string instead of a name,
                // which avoids dereferencing null.
                AppLogger3.LogInfo(StringResources.eco(1379936505) + (value == null ? StringResources.eco(1379936408) : value.Name));
                systemDiskInfo = value;
                RaisePropertyChanged(StringResources.eco(1379936389));
            }
        }
    }

    public string WindowsVersion
    {
        get => windowsVersion;
        set
        {
            if (windowsVersion != value)
            {
                AppLogger3.LogInfo(
                    StringResources.eco(1379936440) + windowsVersion + StringResources.eco(1379936348) + (value ?? StringResources.eco(1379936408)));
                windowsVersion = value;
                RaisePropertyChanged(StringResources.eco(1380038154));
            }
        }
    }

    public double EstimatedSize
    {
        get => estimatedSize;
        set
        {
            // Exact double comparison, so any change, however small, is logged and notified.
            if (estimatedSize != value)
            {
                AppLogger3.LogInfo(string.Format(StringResources.eco(1379936329), value));
                estimatedSize = value;
                RaisePropertyChanged(StringResources.eco(1379936273));
            }
        }
    }

    public string EstimatedTime
    {
        get => estimatedTime;
        set
        {
            if (estimatedTime != value)
            {
                AppLogger3.LogInfo(StringResources.eco(1379936261) + estimatedTime + StringResources.eco(1379936348) + (value ?? StringResources.eco(1379936408)));
                estimatedTime = value;
                RaisePropertyChanged(StringResources.eco(1379936298));
            }
        }
    }

    public string BackupBaseFolder
    {
        get => backupBaseFolder;
        set
        {
            if (backupBaseFolder != value)
            {
                AppLogger3.LogInfo(StringResources.eco(1379936734) + (value ?? StringResources.eco(1379936408)));
                backupBaseFolder = value;
                RaisePropertyChanged(StringResources.eco(1379936739));
            }
        }
    }

    public string BackupStorageLocation
    {
        get => backupStorageLocation;
        set
        {
            if (backupStorageLocation != value)
            {
                AppLogger3.LogInfo(StringResources.eco(1379936660) + (value ?? StringResources.eco(1379936408)));
                backupStorageLocation = value;
                RaisePropertyChanged(StringResources.eco(1379936700));
            }
        }
    }

    /// <summary>
    /// There is no equality check, so every assignment, even of the same text, recomputes
    /// BackupStorageLocation.
    /// </summary>
    public string BackupName
    {
        get => backupName;
        set
        {
            // Any exception thrown inside is logged and swallowed, so the binding never sees it
            // and backupName may keep its earlier value.
            try
            {
                if (isLoaded)
                {
                    AppLogger2.LogEvent(UsageEventType.options, UiEventType.info,
                        StringResources.eco(1379936600));
                    isLoaded = false;
                }

                // A blank or whitespace name is stored as an empty string, never null, and it is
                // accepted without the FileNameValidator.IsValidFileName check.
                if (string.IsNullOrWhiteSpace(value))
                {
                    AppLogger3.LogInfo(StringResources.eco(1379936580));
                    backupName = string.Empty;
                    RaisePropertyChanged(StringResources.eco(1379995234));
                    // The location is recomputed only after the new name is stored, so the
                    // computation sees the new value.
                    BackupStorageLocation = GetBackupTargetPath(BackupType.System);
                    return;
                }

                // A non-blank name is accepted only when FileNameValidator.IsValidFileName returns true; otherwise
                // a warning is logged and both the name and the location stay as they were.
                if (FileNameValidator.IsValidFileName(value))
                {
                    AppLogger3.LogInfo(StringResources.eco(1379936537) + value);
                    backupName = value;
                    RaisePropertyChanged(StringResources.eco(1379995234));
                    BackupStorageLocation = GetBackupTargetPath(BackupType.System);
                }
                else
                {
                    AppLogger3.LogWarn(StringResources.eco(1379936570) + value);
                }
            }
            catch (Exception e)
            {
                AppLogger3.LogError(StringResources.eco(1379936991) + e.Message);
            }
        }
    }

    public ObservableCollection<DiskInfo> DiskPartitionInfoCollection
    {
        get => diskPartitionInfos;
        set
        {
            if (diskPartitionInfos != value)
            {
                // A null collection counts as 0, so replacing a 4-item list with null logs 4 and
                // 0.
                var l1 = diskPartitionInfos == null ? 0 : diskPartitionInfos.Count;
                var l2 = value == null ? 0 : value.Count;
                AppLogger3.LogInfo(string.Format(StringResources.eco(1379937006), l1, l2));
                diskPartitionInfos = value;
                RaisePropertyChanged(StringResources.eco(1379936942));
            }
        }
    }

    public double DiskEstimatedSize
    {
        get => diskEstimatedSize;
        set
        {
            if (diskEstimatedSize != value)
            {
                AppLogger3.LogInfo(string.Format(StringResources.eco(1379936844), value));
                diskEstimatedSize = value;
                RaisePropertyChanged(StringResources.eco(1379936799));
            }
        }
    }

    public string DiskBackupBaseFolder
    {
        get => diskBackupBaseFolder;
        set
        {
            if (diskBackupBaseFolder != value)
            {
                AppLogger3.LogInfo(StringResources.eco(1379936823) + (value ?? StringResources.eco(1379936408)));
                diskBackupBaseFolder = value;
                RaisePropertyChanged(StringResources.eco(1379937247));
            }
        }
    }

    public string DiskbackupStorageLocation
    {
        get => diskBackupStorageLocation;
        set
        {
            if (diskBackupStorageLocation != value)
            {
                AppLogger3.LogInfo(StringResources.eco(1379937268) + (value ?? StringResources.eco(1379936408)));
                diskBackupStorageLocation = value;
                RaisePropertyChanged(StringResources.eco(1379937159));
            }
        }
    }

    /// <summary>
    /// Follows the same steps as BackupName, but uses Disk mode and writes
    /// DiskbackupStorageLocation.
    /// </summary>
    public string DiskBackupName
    {
        get => diskBackupName;
        set
        {
            try
            {
                if (isLoaded)
                {
                    AppLogger2.LogEvent(UsageEventType.options, UiEventType.info,
                        StringResources.eco(1379936600));
                    isLoaded = false;
                }

                if (string.IsNullOrWhiteSpace(value))
                {
                    AppLogger3.LogInfo(StringResources.eco(1379937191));
                    diskBackupName = string.Empty;
                    RaisePropertyChanged(StringResources.eco(1379937151));
                    // As in BackupName, the location is recomputed after the name is stored so
                    // that it reflects the new value.
                    DiskbackupStorageLocation = GetBackupTargetPath(BackupType.Disk);
                    return;
                }

                if (FileNameValidator.IsValidFileName(value))
                {
                    AppLogger3.LogInfo(StringResources.eco(1379937042) + value);
                    diskBackupName = value;
                    RaisePropertyChanged(StringResources.eco(1379937151));
                    DiskbackupStorageLocation = GetBackupTargetPath(BackupType.Disk);
                }
                else
                {
                    AppLogger3.LogWarn(StringResources.eco(1379937078) + value);
                }
            }
            catch (Exception e)
            {
                AppLogger3.LogError(StringResources.eco(1379937502) + e.Message);
            }
        }
    }

    /// <summary>
    /// Read-only, so callers change the contents and not the instance.
    /// </summary>
    public ObservableCollection<FileBackupSource> FileBackupSources => fileBackupSources;

    /// <summary>
    /// Unlike the System and Disk path setters, the Files path setters do not log.
    /// </summary>
    public string FileBackupBaseFolder
    {
        get => fileBackupBaseFolder;
        set
        {
            if (fileBackupBaseFolder != value)
            {
                fileBackupBaseFolder = value;
                RaisePropertyChanged(StringResources.eco(1379937424));
            }
        }
    }

    public string FileBackupStorageLocation
    {
        get => fileBackupStorageLocation;
        set
        {
            if (fileBackupStorageLocation != value)
            {
                fileBackupStorageLocation = value;
                RaisePropertyChanged(StringResources.eco(1379937421));
                // A second change notification goes out as well, so a binding that depends on this
                // location refreshes with it; OnLoaded raises the same name.
                RaisePropertyChanged(StringResources.eco(1379937453));
            }
        }
    }

    /// <summary>
    /// Unlike the other name setters, this one checks equality first, and it accepts blank values,
    /// storing null as an empty string.
    /// </summary>
    public string FileBackupName
    {
        get => fileBackupName;
        set
        {
            if (fileBackupName != value)
            {
                if (string.IsNullOrWhiteSpace(value) || FileNameValidator.IsValidFileName(value))
                {
                    fileBackupName = value ?? string.Empty;
                    // The one-time usage log is written only when the Files view is active and the
                    // new name is non-blank.
                    if (ViewType == BackupType.Files)
                    {
                        if (!string.IsNullOrWhiteSpace(fileBackupName))
                        {
                            LogOnce(StringResources.eco(1379936600));
                        }
                    }

                    RaisePropertyChanged(StringResources.eco(1379937348));
                    // While no base folder is set, the location is left unchanged rather than
                    // rebuilt from an empty base.
                    if (!string.IsNullOrWhiteSpace(FileBackupBaseFolder))
                    {
                        FileBackupStorageLocation = GetBackupTargetPath(BackupType.Files);
                    }
                }
                else
                {
                    AppLogger3.LogWarn(StringResources.eco(1379937407) + value);
                }
            }
        }
    }

    public FileBackupPlanType FileBackupPlanType
    {
        get => fileBackupPlanType;
        set
        {
            if (fileBackupPlanType != value)
            {
                fileBackupPlanType = value;
                RaisePropertyChanged(StringResources.eco(1379937287));
            }
        }
    }

    public string FileBackupPlanTimingValue
    {
        get => fileBackupPlanTimingValue;
        set
        {
            if (fileBackupPlanTimingValue != value)
            {
                fileBackupPlanTimingValue = value;
                RaisePropertyChanged(StringResources.eco(1379937342));
            }
        }
    }

    public int FileBackupPlanTimingUnit
    {
        get => fileBackupPlanTimingUnit;
        set
        {
            if (fileBackupPlanTimingUnit != value)
            {
                fileBackupPlanTimingUnit = value;
                RaisePropertyChanged(StringResources.eco(1379937758));
            }
        }
    }

    /// <summary>
    /// The schedule count and the retain count are stored as raw text; any parsing happens wherever
    /// they are read.
    /// </summary>
    public string FileBackupPlanBehaviorCount
    {
        get => fileBackupPlanBehaviorCount;
        set
        {
            if (fileBackupPlanBehaviorCount != value)
            {
                fileBackupPlanBehaviorCount = value;
                RaisePropertyChanged(StringResources.eco(1379937791));
            }
        }
    }

    public bool FileBackupPlanAutoClean
    {
        get => autoCleanEnabled;
        set
        {
            if (autoCleanEnabled != value)
            {
                autoCleanEnabled = value;
                RaisePropertyChanged(StringResources.eco(1379937693));
            }
        }
    }

    public string FileBackupPlanCleanRetainCount
    {
        get => fileBackupPlanCleanRetainCount;
        set
        {
            if (fileBackupPlanCleanRetainCount != value)
            {
                fileBackupPlanCleanRetainCount = value;
                RaisePropertyChanged(StringResources.eco(1379937727));
            }
        }
    }

    public bool IsFileBackupDropActive
    {
        get => isDropActive;
        set
        {
            if (isDropActive != value)
            {
                isDropActive = value;
                RaisePropertyChanged(StringResources.eco(1379937602));
            }
        }
    }

    /// <summary>
    /// Each read of the property builds a new DelegateCommand around the same handler.
    /// </summary>
    public DelegateCommand<object> SetFileBackupDropActiveCommand =>
        new DelegateCommand<object>(UpdateFileDropActive);

    public DelegateCommand<object> DropFileBackupSourcesCommand =>
        new DelegateCommand<object>(HandleFileDrop);

    private void UpdateFileDropActive(object a)
    {
        // Only a boxed bool in Files mode can turn the highlight on; for example, true gives true,
        // while the string "true" or null gives false, and any other mode always gives false.
        IsFileBackupDropActive = ViewType == BackupType.Files && a is bool && (bool) a;
    }

    private void HandleFileDrop(object a)
    {
        // The payload must be an IEnumerable<string>, such as a string[] of paths. Any other
        // payload, or a drop outside Files mode, is ignored.
        var p = a as IEnumerable<string>;
        if (ViewType == BackupType.Files && p != null)
        {
            AddSources(p, LoadMode.Drop);
        }
    }

    public string FileBackupSourceSummary
    {
        get => fileBackupSourceSummary;
        // The private setter means only this class can update the summary text.
        private set
        {
            if (fileBackupSourceSummary != value)
            {
                fileBackupSourceSummary = value;
                RaisePropertyChanged(StringResources.eco(1379937661));
            }
        }
    }

    /// <summary>
    /// Computed on each read; no change notification is raised for it here.
    /// </summary>
    public bool HasFileBackupSources => FileBackupSources.Count > 0;

    /// <summary>
    /// Both conditions must hold: at least one source, and a storage location on a ready drive.
    /// </summary>
    public bool CanStartFileBackup
    {
        get
        {
            if (HasFileBackupSources)
            {
                return CanUseStorageLocation();
            }

            return false;
        }
    }

    /// <summary>
    /// For example, "D:\Backups" gives the root "D:\", and the result is that drive's IsReady. A
    /// relative "Backups" gives an empty root and returns false, and any exception also returns
    /// false.
    /// </summary>
    private bool CanUseStorageLocation()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(FileBackupStorageLocation))
            {
                return false;
            }

            var root = Path.GetPathRoot(FileBackupStorageLocation);
            // Roots that begin with a fixed resource prefix are rejected before any drive is
            // queried.
            if (string.IsNullOrWhiteSpace(root) || root.StartsWith(StringResources.eco(1379937567)))
            {
                return false;
            }

            // IsReady queries the drive itself, so a disconnected drive, or a removable drive with
            // no media, makes the start command unavailable.
            return new DriveInfo(root).IsReady;
        }
        catch
        {
            // Path.GetPathRoot and DriveInfo both throw on malformed input; every such case counts
            // as unusable rather than propagating.
            return false;
        }
    }

    public DelegateCommand ExcuteBackToMainCommand => new DelegateCommand(BackMainPage);

    public DelegateCommand SelectFolderCommand => new DelegateCommand(SelectBackupDestination);

    public DelegateCommand StartBackupCommand => new DelegateCommand(StartSystemBackup);

    /// <summary>
    /// Handlers are wired by delegate: ExecuteSelectAll runs OnDiskChecked, and
    /// ExecuteDiskPartitionSelected runs OnDiskUnchecked.
    /// </summary>
    public DelegateCommand<object> PartitionCheckChangeCommand => new DelegateCommand<object>(PartitionSelectionChanged);

    public DelegateCommand<object> ExecuteSelectAll => new DelegateCommand<object>(OnDiskChecked);

    public DelegateCommand<object> ExecuteDiskPartitionSelected => new DelegateCommand<object>(OnDiskUnchecked);

    public DelegateCommand SelectDiskFolderCommand => new DelegateCommand(SelectBackupFolder);

    public DelegateCommand DiskStartBackupCommand => new DelegateCommand(CreateDiskBackup);

    public DelegateCommand DiskOpenSettingCommand => new DelegateCommand(EditBackupPlan);

    /// <summary>
    /// The Files mode commands add, remove and sort entries in FileBackupSources, choose the
    /// storage folder, and start the file backup.
    /// </summary>
    public DelegateCommand SelectFileBackupFilesCommand => new DelegateCommand(AddFilesFromDialog);
    public DelegateCommand SelectFileBackupFolderCommand => new DelegateCommand(AddFolderFromDialog);
    public DelegateCommand SelectFileBackupStorageFolderCommand => new DelegateCommand(SelectFileBackupFolder);
    public DelegateCommand<object> RemoveFileBackupSourceCommand => new DelegateCommand<object>(RemoveSource);
    public DelegateCommand<string> SortFileBackupSourcesCommand => new DelegateCommand<string>(SortSources);
    public DelegateCommand FileStartBackupCommand => new DelegateCommand(CreateFileBackup);

    protected override void OnLoaded()
    {
        // The base class runs first, then backup info is refreshed, before a UI refresh is
        // scheduled.
        base.OnLoaded();
        LoadPartitionList();
        ScheduleUiRefresh();
        // Re-raises the same dependent notification as FileBackupStorageLocation, so bindings that
        // read the location re-evaluate after loading even if the location never changed.
        RaisePropertyChanged(StringResources.eco(1379937453));
    }
}
