using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonRegister.Helpers;
using TS.Language.mLib;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed class BackupViewModel : DiskViewModel
{
    #region --对象--
    private bool isSaveLog = false;
    private BackupType viewType = BackupType.System;
    private DiskInfo systemDiskInfo = null;
    private string windowsVersion = SystemInfo.GetWindowsVersionName();
    private double estimatedSize = 0;
    private string estimatedTime;
    private string backupBaseFolder = string.Empty;
    private string backupStorageLocation = string.Empty;
    private string backupName;
    private string taskExecutePlanInfo = string.Empty;
    private ObservableCollection<DiskInfo> diskPartitionInfoCollection = new ObservableCollection<DiskInfo>(PipeClient.GetInstance().CloneDisks() ?? new List<DiskInfo>());
    private double diskEstimatedSize = 0;
    private string diskBackupBaseFolder = string.Empty;
    private string diskbackupStorageLocation = string.Empty;
    private string diskBackupName;
    #endregion

    #region --属性--
    public BackupType ViewType
    {
        get { return viewType; }
        set
        {
            if (viewType != value)
            {
                if (isSaveLog)
                {
                    AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                    isSaveLog = false;
                }

                AppLogger3.LogInfo($@"BackupType Value changed from:{viewType} to new Value :{value}");
                //2025/7/20 如果更换备份类型则重新初始化
                taskExecutePlanInfo = string.Empty;
                viewType = value;

                RaisePropertyChanged("ViewType");
            }
        }
    }

    public DiskInfo SystemDiskInfo
    {
        get { return systemDiskInfo; }
        set
        {
            if (systemDiskInfo != value)
            {
                AppLogger3.LogInfo($"SystemDiskInfo changed to {value?.Name ?? string.Empty}");
                systemDiskInfo = value;
                RaisePropertyChanged("SystemDiskInfo");
            }
        }
    }

    public string WindowsVersion
    {
        get { return windowsVersion; }
        set
        {
            if (windowsVersion != value)
            {
                AppLogger3.LogInfo($"WindowsVersion changed from {windowsVersion} to {value ?? string.Empty}");
                windowsVersion = value;
                RaisePropertyChanged("WindowsVersion");
            }
        }
    }

    public double EstimatedSize
    {
        get { return estimatedSize; }
        set
        {
            if (estimatedSize != value)
            {
                AppLogger3.LogInfo($"EstimatedSize changed to {value}");
                estimatedSize = value;
                RaisePropertyChanged("EstimatedSize");
            }
        }
    }

    public string EstimatedTime
    {
        get { return estimatedTime; }
        set
        {
            if (estimatedTime != value)
            {
                AppLogger3.LogInfo($"EstimatedTime changed from {estimatedTime} to {value ?? string.Empty}");
                estimatedTime = value;
                RaisePropertyChanged("EstimatedTime");
            }
        }
    }

    public string BackupBaseFolder
    {
        get { return backupBaseFolder; }
        set
        {
            if (backupBaseFolder != value)
            {
                AppLogger3.LogInfo($"BackupBaseFolder changed to {value ?? string.Empty}");
                backupBaseFolder = value;
                RaisePropertyChanged("BackupBaseFolder");
            }
        }
    }

    public string BackupStorageLocation
    {
        get { return backupStorageLocation; }
        set
        {
            if (backupStorageLocation != value)
            {
                AppLogger3.LogInfo($"BackupStorageLocation changed to {value ?? string.Empty}");
                backupStorageLocation = value;
                RaisePropertyChanged("BackupStorageLocation");
            }
        }
    }

    public string BackupName
    {
        get { return backupName; }
        set
        {
            try
            {
                // isSaveLog is set at the end of OnLoaded, so the first user action after a load
                // sends one "BackupType Display" report and then clears the flag. Every action
                // handler repeats this check.
                if (isSaveLog)
                {
                    AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                    isSaveLog = false;
                }

                // Empty or whitespace input is stored as string.Empty, and the location is rebuilt
                // so it follows the default name.
                if (string.IsNullOrWhiteSpace(value))
                {
                    AppLogger3.LogInfo("Attempted to set empty backup name");
                    backupName = string.Empty;
                    RaisePropertyChanged("BackupName");
                    //2025/7/14 按下label中的创建备份，在没有输入备份名称情况下，备份名称要刷新。
                    BackupStorageLocation = BuildBackupTargetPath(BackupType.System);
                    return;
                }

                // An invalid name is only logged. The backing field and the location keep their
                // previous values, and no change is raised.
                if (FileNameValidator.IsValidFileName(value))
                {
                    AppLogger3.LogInfo($"BackupName changed to {value}");
                    backupName = value;
                    RaisePropertyChanged("BackupName");
                    //2025/7/14 按下label中的创建备份，在没有输入备份名称情况下，备份名称要刷新。
                    BackupStorageLocation = BuildBackupTargetPath(BackupType.System);
                }
                else
                {
                    AppLogger3.LogWarn($"Invalid backup name rejected: {value}");
                }
            }
            catch (Exception ex)
            {
                AppLogger3.LogError($"Error setting backup name: {ex.Message}");
            }
        }
    }

    public ObservableCollection<DiskInfo> DiskPartitionInfoCollection
    {
        get { return diskPartitionInfoCollection; }
        set
        {
            if (diskPartitionInfoCollection != value)
            {
                int oldCount = diskPartitionInfoCollection?.Count ?? 0;
                int newCount = value?.Count ?? 0;
                AppLogger3.LogInfo($"DiskPartitionInfoCollection changed from {oldCount} to {newCount} disks");
                diskPartitionInfoCollection = value;
                RaisePropertyChanged("DiskPartitionInfoCollection");
            }
        }
    }

    public double DiskEstimatedSize
    {
        get { return diskEstimatedSize; }
        set
        {
            if (diskEstimatedSize != value)
            {
                AppLogger3.LogInfo($"DiskEstimatedSize changed to {value}");
                diskEstimatedSize = value;
                RaisePropertyChanged("DiskEstimatedSize");
            }
        }
    }

    public string DiskBackupBaseFolder
    {
        get { return diskBackupBaseFolder; }
        set
        {
            if (diskBackupBaseFolder != value)
            {
                AppLogger3.LogInfo($"DiskBackupBaseFolder changed to {value ?? string.Empty}");
                diskBackupBaseFolder = value;
                RaisePropertyChanged("DiskBackupBaseFolder");
            }
        }
    }

    public string DiskbackupStorageLocation
    {
        get { return diskbackupStorageLocation; }
        set
        {
            if (diskbackupStorageLocation != value)
            {
                AppLogger3.LogInfo($"DiskbackupStorageLocation changed to {value ?? string.Empty}");
                diskbackupStorageLocation = value;
                RaisePropertyChanged("DiskbackupStorageLocation");
            }
        }
    }

    public string DiskBackupName
    {
        get { return diskBackupName; }
        set
        {
            try
            {
                if (isSaveLog)
                {
                    AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                    isSaveLog = false;
                }

                if (string.IsNullOrWhiteSpace(value))
                {
                    AppLogger3.LogInfo("Attempted to set empty disk backup name");
                    diskBackupName = string.Empty;
                    RaisePropertyChanged("DiskBackupName");
                    //2025/7/14 按下label中的创建备份，在没有输入备份名称情况下，备份名称要刷新。
                    DiskbackupStorageLocation = BuildBackupTargetPath(BackupType.Disk);
                    return;
                }

                if (FileNameValidator.IsValidFileName(value))
                {
                    AppLogger3.LogInfo($"DiskBackupName changed to {value}");
                    diskBackupName = value;
                    RaisePropertyChanged("DiskBackupName");
                    //2025/7/14 按下label中的创建备份，在没有输入备份名称情况下，备份名称要刷新。
                    DiskbackupStorageLocation = BuildBackupTargetPath(BackupType.Disk);
                }
                else
                {
                    AppLogger3.LogWarn($"Invalid disk backup name rejected: {value}");
                }
            }
            catch (Exception ex)
            {
                AppLogger3.LogError($"Error setting disk backup name: {ex.Message}");
            }
        }
    }
    #endregion

    #region --命令--
    /// <summary>
    /// Each get creates a new command. Bindings read it once, so this costs nothing per click.
    /// </summary>
    public DelegateCommand ExcuteBackToMainCommand
    {
        get
        {
            return new DelegateCommand(ExecuteBackToMain);
        }
    }

    public DelegateCommand SelectFolderCommand
    {
        get
        {
            return new DelegateCommand(ExecuteSelectFolder);
        }
    }

    public DelegateCommand StartBackupCommand
    {
        get
        {
            return new DelegateCommand(ExecuteStartBackup);
        }
    }

    public DelegateCommand<object> PartitionCheckChangeCommand
    {
        get
        {
            return new DelegateCommand<object>(ExecutePartitionCheckChange);
        }
    }

    public DelegateCommand<object> ExecuteSelectAll
    {
        get
        {
            return new DelegateCommand<object>(ExecuteSelectAllChanged);
        }
    }

    public DelegateCommand<object> ExecuteDiskPartitionSelected
    {
        get
        {
            return new DelegateCommand<object>(ExecuteDiskPartitionCheck);
        }
    }

    public DelegateCommand SelectDiskFolderCommand
    {
        get
        {
            return new DelegateCommand(ExecuteSelectDiskFolder);
        }
    }

    public DelegateCommand DiskStartBackupCommand
    {
        get
        {
            return new DelegateCommand(ExecuteDiskStartBackup);
        }
    }

    public DelegateCommand DiskOpenSettingCommand
    {
        get
        {
            return new DelegateCommand(ExecuteDiskOpenSetting);
        }
    }
    #endregion

    #region --接口实现--
    protected override void UpdateDiskAndPartAsync()
    {
        base.UpdateDiskAndPartAsync();
        // The system disk is refreshed synchronously. The disk list is rebuilt later on the UI
        // dispatcher because it replaces a bound collection.
        RefreshSystemDiskPartitions();
        RefreshDiskListAsync();
    }

    public override void OnLoaded(object parameter)
    {
        try
        {
            AppLogger3.LogInfo("OnLoaded called, clearing previous backup settings");
            // Clearing is not a plain reset. BackupName = "" runs the name setter, which calls
            // BuildBackupTargetPath. Because BackupBaseFolder was emptied just before, that call
            // fills it again from the best partition. So BackupStorageLocation is usually not
            // empty afterwards. The same applies to the disk fields.
            ClearBackupSettings();

            // 获取所有磁盘，专门用于磁盘备份
            List<DiskInfo> diskInfos = PipeClient.GetInstance().CloneDisks();
            if (diskInfos != null)
            {
                SystemDiskInfo = diskInfos.FirstOrDefault(x => x.Is_system_disk);
                if (SystemDiskInfo != null)
                {
                    AppLogger3.LogInfo($"Found system disk: {SystemDiskInfo.Name}");
                    // Null entries are dropped, and the collection is replaced so that every later
                    // loop can dereference its items.
                    List<PartitionInfo> partitions = SystemDiskInfo.Partitions?.Where(x => x != null).ToList();
                    if (partitions != null)
                    {
                        SystemDiskInfo.Partitions = new ObservableCollection<PartitionInfo>(partitions);
                        AppLogger3.LogInfo($"SystemDiskInfo.Partitions {partitions.Count}");
                        foreach (var item in SystemDiskInfo.Partitions)
                        {
                            // On first load, partitions with Boot_indicator set are also checked,
                            // in addition to the system partition, ESP and MSR.
                            item.IsChecked = item.Is_system_partition || item.Partition_type == PartitionType.ESP || item.Partition_type == PartitionType.MSR || item.Boot_indicator;
                            AppLogger3.LogDebug($"Partition {item.Mount_point} IsChecked: {item.IsChecked}");
                        }
                    }
                    else
                    {
                        AppLogger3.LogWarn("System disk has no partitions");
                    }
                }
                else
                {
                    AppLogger3.LogError("System disk not found");
                }

                // 筛选掉系统盘
                var otherDisks = diskInfos.Where(x => !x.Is_system_disk).ToList();
                // The system disk is shown only in the system view. Disk backup lists every other
                // disk.
                DiskPartitionInfoCollection = new ObservableCollection<DiskInfo>(otherDisks);
                AppLogger3.LogInfo($"Loaded {otherDisks.Count} disks for disk backup");
                BackupReports.ReportDiskUsage(string.Format("{0}", parameter));
            }
            else
            {
                AppLogger3.LogError("No disk information available");
            }

            base.OnLoaded(parameter);
            AppLogger3.LogInfo("OnLoaded completed");
            isSaveLog = true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Exception in OnLoaded: {ex.Message}");
        }
    }

    public void ClearBackupSettings()
    {
        try
        {
            AppLogger3.LogInfo("Clearing backup data");
            EstimatedSize = 0;
            EstimatedTime = string.Empty;
            BackupBaseFolder = string.Empty;
            BackupStorageLocation = string.Empty;
            // Keep this after BackupBaseFolder is emptied. The setter rebuilds
            // BackupStorageLocation from whichever base folder is set at that moment.
            BackupName = string.Empty;
            DiskEstimatedSize = 0;
            DiskBackupBaseFolder = string.Empty;
            DiskbackupStorageLocation = string.Empty;
            DiskBackupName = string.Empty;
            taskExecutePlanInfo = string.Empty;
            AppLogger3.LogInfo("Backup data cleared successfully");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error clearing backup data: {ex.Message}");
        }
    }

    protected override void OnPageUnloaded()
    {
        try
        {
            AppLogger3.LogInfo("Backup page unloaded");
            base.OnPageUnloaded();
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error while unloading backup page: {ex.Message}");
        }
    }

    protected override void OnRefreshDisk()
    {
        try
        {
            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RefreshDisk, "Disk Check");
            AppLogger3.LogInfo("Refreshing disk information");
            base.OnRefreshDisk();
            // The message type is also used as the token, so only receivers registered for
            // MsgType.RefreshDisk get it.
            Messenger.Default.Send<MsgType>(MsgType.RefreshDisk, MsgType.RefreshDisk);
            AppLogger3.LogInfo("Disk refresh message sent");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error refreshing disk information: {ex.Message}");
        }
    }
    #endregion

    #region --业务方法--
    /// <summary>
    /// 重新读取系统盘分区，并保留原有的选中状态
    /// </summary>
    private void RefreshSystemDiskPartitions()
    {
        try
        {
            AppLogger3.LogInfo("Refreshing system disk partitions");
            Dictionary<long, bool> checkedStates = new Dictionary<long, bool>();
            Dictionary<long, string> mountPoints = new Dictionary<long, string>();

            if (SystemDiskInfo?.Partitions != null)
            {
                foreach (var partition in SystemDiskInfo.Partitions)
                {
                    // Keyed by Disk_offset. If two partitions report the same offset, the last one
                    // overwrites the first.
                    checkedStates[partition.Disk_offset] = partition.IsChecked;
                    mountPoints[partition.Disk_offset] = partition.Mount_point ?? string.Empty;
                }

                AppLogger3.LogDebug($"Saved check states of {checkedStates.Count} partitions");
            }

            DiskInfo systemDisk = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(x => x.Is_system_disk);
            if (systemDisk == null)
            {
                AppLogger3.LogError("System disk not found");
                return;
            }

            AppLogger3.LogInfo($"Found system disk: {systemDisk.Name}");
            List<PartitionInfo> partitions = systemDisk.Partitions?.Where(x => x != null).ToList();
            if (partitions != null)
            {
                systemDisk.Partitions = new ObservableCollection<PartitionInfo>(partitions);
                AppLogger3.LogInfo($"System disk has {partitions.Count} partitions");

                int restoredCount = 0;
                foreach (var partition in systemDisk.Partitions)
                {
                    if (checkedStates.ContainsKey(partition.Disk_offset))
                    {
                        bool wasChecked = checkedStates[partition.Disk_offset];
                        string oldMountPoint = mountPoints[partition.Disk_offset];
                        string newMountPoint = partition.Mount_point ?? string.Empty;
                        // If a checked partition now reports a different mount point at the same
                        // offset, it is unchecked instead of being restored, and the user has to
                        // select it again. An unchecked partition keeps its state.
                        if (wasChecked && oldMountPoint != newMountPoint)
                        {
                            partition.IsChecked = false;
                            AppLogger3.LogDebug($"Partition {partition.Mount_point} mount point changed from {oldMountPoint} to {newMountPoint}");
                        }
                        else
                        {
                            partition.IsChecked = wasChecked;
                            AppLogger3.LogDebug($"Partition {partition.Mount_point} restored IsChecked: {wasChecked}");
                        }

                        restoredCount++;
                    }
                    else
                    {
                        // Partitions not seen before default to ESP, MSR and the system partition.
                        // OnLoaded also checks Boot_indicator partitions, so a refresh can give a
                        // different default from a fresh load.
                        partition.IsChecked = partition.Partition_type == PartitionType.ESP || partition.Partition_type == PartitionType.MSR || partition.Is_system_partition;
                        AppLogger3.LogDebug($"Partition {partition.Mount_point} default IsChecked: {partition.IsChecked}");
                    }

                    // ESP, MSR and the system partition are locked in the UI, so their checked
                    // state above cannot be changed by the user.
                    partition.IsEnabled = partition.Partition_type != PartitionType.ESP && partition.Partition_type != PartitionType.MSR && !partition.Is_system_partition;
                }

                AppLogger3.LogInfo($"Restored check states of {restoredCount} of {systemDisk.Partitions.Count} partitions");
            }

            // The fresh clone replaces the old SystemDiskInfo, so size and time must be
            // recalculated after this assignment, not before.
            SystemDiskInfo = systemDisk;
            GetEstimatedSize();
            EstimatedTime = GetEstimatedTimeText();
            AppLogger3.LogInfo("System disk partitions refreshed");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error refreshing system disk partitions: {ex.Message}");
        }
    }

    public string BuildBackupTargetPath(BackupType type)
    {
        try
        {
            List<DiskInfo> diskInfos = PipeClient.GetInstance().CloneDisks();
            if (diskInfos == null || !CollectionHelpers.HasItems(diskInfos))
            {
                AppLogger3.LogWarn("No valid task data found");
                return string.Empty;
            }

            PartitionInfo partition = GetBackupPartition(diskInfos);

            if (partition == null)
            {
                AppLogger3.LogWarn("No valid partition found for generating backup path");
                return string.Empty;
            }

            string currentName = string.Empty;
            // Types other than Disk and System leave both the name and the path empty, so the
            // method returns "".
            switch (type)
            {
                case BackupType.Disk:
                    currentName = DiskBackupName;
                    break;
                case BackupType.System:
                    currentName = BackupName;
                    break;
            }

            // The default task name is built from the current name. An empty name gets a generated
            // default.
            string defaultTaskgName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(type, currentName);
            string storagePath = string.Empty;

            switch (type)
            {
                case BackupType.Disk:
                    if (string.IsNullOrEmpty(DiskBackupBaseFolder))
                    {
                        // The base folder is filled only when it is empty, so a folder the user
                        // picked is kept, and only the task name part is regenerated.
                        DiskBackupBaseFolder = partition.Mount_point + "\\";
                    }

                    storagePath = Path.Combine(DiskBackupBaseFolder, defaultTaskgName);
                    break;
                case BackupType.System:
                    if (string.IsNullOrEmpty(BackupBaseFolder))
                    {
                        BackupBaseFolder = partition.Mount_point + "\\";
                    }

                    storagePath = Path.Combine(BackupBaseFolder, defaultTaskgName);
                    break;
            }

            AppLogger3.LogInfo($"The storage path generated for the most suitable partition is : {storagePath}");

            return storagePath;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while get task's StorageLocation, exception message :{ex.Message}");
            return string.Empty;
        }
    }

    private PartitionInfo GetBackupPartition(IEnumerable<DiskInfo> diskInfos)
    {
        try
        {
            var collectionResult = diskInfos.Where(disk => disk.Partitions != null)
                .SelectMany(disk => disk.Partitions.Select(partition => new
                {
                    CurPartitionInfo = partition,
                    DiskInfo = disk,
                    IsBuiltInValid = partition.Partition_type != PartitionType.ESP && partition.Partition_type != PartitionType.MSR && partition.Can_read && partition.Usb_disk_type != UsbDiskType.USB_DISK_MOBILE_HARDDISK,
                    IsSelectedCheck = disk.IsSelectedCheck == true
                }))
                .Where(t => !string.IsNullOrEmpty(t.CurPartitionInfo.Mount_point)).ToList();

            if (!CollectionHelpers.HasItems(collectionResult))
            {
                AppLogger3.LogWarn("No partition is available as backup target");
                return null;
            }

            // Partitions are chosen in three tiers, and each tier picks the one with the most
            // Free_size. Tier one needs a readable partition that is not ESP or MSR, not on a
            // mobile hard disk, and on a disk not fully selected for disk backup. Tier two drops
            // the disk-selection condition. Tier three takes any partition that has a mount point.
            var firstChoices = collectionResult.Where(t => t.IsBuiltInValid && !t.IsSelectedCheck).ToList();
            if (CollectionHelpers.HasItems(firstChoices))
            {
                PartitionInfo first = firstChoices.OrderByDescending(t => t.CurPartitionInfo.Free_size).First().CurPartitionInfo;
                AppLogger3.LogInfo($"select partition first choice is :{first.Mount_point}, free size : {FormatFileSize(first.Free_size)}");
                return first;
            }

            var secondChoices = collectionResult.Where(t => t.IsBuiltInValid).ToList();
            if (CollectionHelpers.HasItems(secondChoices))
            {
                PartitionInfo second = secondChoices.OrderByDescending(t => t.CurPartitionInfo.Free_size).First().CurPartitionInfo;
                AppLogger3.LogInfo($"select partition second choice is :{second.Mount_point}, free size : {FormatFileSize(second.Free_size)}");
                return second;
            }

            PartitionInfo result = collectionResult.OrderByDescending(t => t.CurPartitionInfo.Free_size).First().CurPartitionInfo;
            AppLogger3.LogWarn($"select partition last choice is :{result.Mount_point}, free size : {FormatFileSize(result.Free_size)}");

            return result;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Ooh，An error occurred while get backupPartition, exception msg:{ex.Message}");
            return null;
        }
    }

    private string FormatFileSize(double size)
    {
        // Binary units: 1099511627776 is 2^40. For example, 1610612736 bytes gives "1.50 GB".
        // Values under 1024 are shown as plain bytes.
        if (size >= 1099511627776d)
        {
            return string.Format("{0:F2} TB", size / 1099511627776d);
        }

        if (size >= 1073741824d)
        {
            return string.Format("{0:F2} GB", size / 1073741824d);
        }

        if (size >= 1048576d)
        {
            return string.Format("{0:F2} MB", size / 1048576d);
        }

        if (size >= 1024d)
        {
            return string.Format("{0:F2} KB", size / 1024d);
        }

        return string.Format("{0} B", size);
    }

    public string CreateUniqueBackupName(string name, string folder)
    {
        string defaultName = LanguageManager.Translate("NewTask");

        try
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name gets the translated default plus the local time to the second
                // before it is cleaned, so it never reaches the loop empty.
                name = string.Format("{0}_{1:yyyyMMddHHmmss}", defaultName, DateTime.Now);
            }

            name = GenerateValidFileName(name);

            // A suffix is always appended, even when the bare name is free. It starts at _1 and
            // keeps counting while either a folder or a task file of that name exists. For
            // example, "Backup" becomes "Backup_1", or "Backup_2" if "Backup_1" is taken.
            int count = 1;
            string newDefaultName = string.Format("{0}_{1}", name, count);
            while (Directory.Exists(Path.Combine(folder, newDefaultName)) || File.Exists(Path.Combine(folder, newDefaultName + AppHelper.ScopeTaskFileExtPublish)))
            {
                newDefaultName = string.Format("{0}_{1}", name, ++count);
            }

            AppLogger3.LogInfo($"Generate New Task Name is :{newDefaultName}");

            return newDefaultName;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"When generating a new task name, an error occurred ,exception message:{ex.Message}");
            // On failure this returns a timestamped name with no suffix and no existence check,
            // such as NewTask_20240101093000 in yyyyMMddHHmmss form.
            return string.Format("{0}_{1:yyyyMMddHHmmss}", defaultName, DateTime.Now);
        }
    }

    private string GenerateValidFileName(string name)
    {
        string defaultName = LanguageManager.Translate("NewTask");

        // 检查并清理名称
        if (string.IsNullOrEmpty(name))
        {
            return defaultName;
        }

        // 移除文件名中的非法字符
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            // Each invalid character becomes '_'. Spaces are trimmed before dots, so " name. "
            // ends as "name". A name that is left empty falls back to the translated default.
            name = name.Replace(c, '_');
        }

        // 移除首尾的点号和空格
        name = name.Trim().Trim('.');

        // 如果处理后的字符串为空，使用默认名称
        if (string.IsNullOrEmpty(name))
        {
            name = defaultName;
        }

        return name;
    }

    public string SerializeSystemBackupRequest(DiskInfo diskInfo, string fullFileName, string sessionGuid, string backupGuid)
    {
        // A disk with no partitions produces an empty string instead of a request, and the empty
        // string is then stored as BackupMsgSendInfo.
        if (diskInfo?.Partitions != null && diskInfo.Partitions.Any())
        {
            // 默认分区参数
            BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> data = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>()
            {
                Request_cmd = 1,
                Control_cmd = ControlCommand.CONTROL_CMD_BACKUP_CREATE,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
            };

            DiskBackUpPipeMsgSendInfo backupInfo = new DiskBackUpPipeMsgSendInfo()
            {
                Trigger_control = 1,
                Backup_type = BackupType.System,
                Backup_attr = BackUpAttr.FullBackUp,
            };
            var backupTime = DateTime.UtcNow;
            // Stored as UTC ticks, which are 100 ns steps since 0001-01-01.
            backupInfo.Backup_time = backupTime.Ticks;
            backupInfo.Compress_level = 4;
            // Base_backup_file_path is always the folder that holds the task file named by
            // Backup_file_path.
            backupInfo.Base_backup_file_path = Path.GetDirectoryName(fullFileName);
            backupInfo.Backup_file_path = fullFileName;
            backupInfo.Session_guid = sessionGuid;
            backupInfo.Backup_guid = backupGuid;
            backupInfo.File_spilt_size = GetMaximumFatPartitionCapacity(fullFileName);
            //磁盘信息
            backupInfo.Disk_infos = new List<BackDiskInfo>
            {
                GetBackDiskInfo(diskInfo, BackupType.System),
            };

            string json = SerializableHelper.SerializeJsonCaseName(backupInfo);
            // Data_size is the byte count of the inner payload alone in the system ANSI code page
            // (Encoding.Default), not of the envelope returned below.
            data.Data_size = Encoding.Default.GetByteCount(json);
            data.Data = backupInfo;

            return SerializableHelper.SerializeJsonCaseName(data);
        }

        return string.Empty;
    }

    /// <summary>
    /// 获取目标路径所在分区允许的最大单文件大小
    /// </summary>
    /// <param name="path">要检查的文件路径或目录路径</param>
    /// <returns>最大文件大小</returns>
    private long GetMaximumFatPartitionCapacity(string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return long.MaxValue; // 没有目标路径时，长度不限制
            }

            string root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
            {
                // A relative path has no root until it is resolved against the current directory.
                path = Path.GetFullPath(path);
                root = Path.GetPathRoot(path);
            }

            if (string.IsNullOrEmpty(root))
            {
                return long.MaxValue; // 没有目标路径时，长度不限制
            }

            // 获取驱动器信息
            DriveInfo driveInfo = new DriveInfo(root);
            string fileSystem = driveInfo.DriveFormat;

            // 检查是否为FAT32，避免4G文件写大文件
            if (!string.IsNullOrEmpty(fileSystem) && fileSystem.Equals("FAT32", StringComparison.OrdinalIgnoreCase))
            {
                // This is one byte under 4 GiB (4294967295), the largest single file FAT32 can
                // hold. It is passed as File_spilt_size so no part of the backup grows past that.
                // Every other file system, and any failure, gives long.MaxValue.
                return (uint.MaxValue);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"检查FAT分区容量失败: {ex.Message}");
        }

        // 其他文件系统不限制大小
        return long.MaxValue;
    }

    private BackDiskInfo GetBackDiskInfo(DiskInfo diskinfo, BackupType backType)
    {
        BackDiskInfo backDiskInfo = new BackDiskInfo()
        {
            Disk_path = diskinfo.Device_id,
            Sector_size = (int)diskinfo.Sector_size,
            Total_bytes = diskinfo.Total_size,
            Dpt_type = diskinfo.Dpt_type,
            Disk_name = diskinfo.Name,
            Vendor = diskinfo.Vendor_name,
            Serial_number = diskinfo.Serial_number,
            Model = diskinfo.Product_name,
            Uuid = diskinfo.Uuid,
            Signature = diskinfo.Signature,
            Part_infos = new List<BackPartitionInfo>(),
        };

        List<PartitionInfo> MBR_GPT_data_disklist = new List<PartitionInfo>();
        switch (backType)
        {
            case BackupType.Disk:
                // Disk backups follow IsSelectedCheck and system backups follow IsChecked, which
                // are two independent selections on the same PartitionInfo. BackupType.Files gives
                // an empty Part_infos.
                MBR_GPT_data_disklist = diskinfo.Partitions.Where(t => t.IsSelectedCheck == true).ToList();
                break;
            case BackupType.System:
                MBR_GPT_data_disklist = diskinfo.Partitions.Where(t => t.IsChecked == true).ToList();
                break;
            case BackupType.Files:
                break;
        }

        foreach (var c in MBR_GPT_data_disklist)
        {
            BackPartitionInfo curBackPartInfo = new BackPartitionInfo()
            {
                Is_sector_backup = (c.System_type == FileSystemType.NTFS || c.System_type == FileSystemType.exFAT) ? (c.Bitlocker_status != BitLockerStatus.None && (c.Bitlocker_status != BitLockerStatus.Unlock || c.Is_used_disk_id)) : true,
                Volume_path = (c.Is_used_disk_id || (!c.Can_read) || (c.Bitlocker_status == BitLockerStatus.Lock)) ? string.Empty : c.Device_id,
                Letter = c.Mount_point.TrimEnd(':'),
                Filesys_type = c.System_type,
                Bitlocker_status = c.Bitlocker_status,
                Offset = c.Disk_offset,
                Used_size = (long)(c.Used_size),
                Total_size = (long)(c.Total_size),
                Volume_name = c.Name,
            };

            // Only the system partition gets a Windows_version. Versions not listed leave it
            // unset.
            if (c.Is_system_partition)
            {
                switch (SystemInfo.GetWindowsVersionCode())
                {
                    case global::WindowsVersion.Vista:
                        curBackPartInfo.Windows_version = "WindowsVista";
                        break;
                    case global::WindowsVersion.Win7:
                        curBackPartInfo.Windows_version = "Win7";
                        break;
                    case global::WindowsVersion.Win8:
                        curBackPartInfo.Windows_version = "Win8";
                        break;
                    case global::WindowsVersion.Win10:
                        curBackPartInfo.Windows_version = "Win10";
                        break;
                    case global::WindowsVersion.Win11:
                        curBackPartInfo.Windows_version = "Win11";
                        break;
                    default:
                        break;
                }
            }

            //判断分区标识
            int partitionFlag = 0;
            if (diskinfo.Dpt_type == PartitionTableType.GPT)
            {
                if (c.Partition_type == PartitionType.ESP && (diskinfo.Is_system_disk))
                {
                    //Recover系统EFI分区
                    partitionFlag = 1;
                }
                else if (c.Is_system_partition)
                {
                    //系统恢复分区
                    partitionFlag = 2;
                }
            }
            else if (diskinfo.Dpt_type == PartitionTableType.MBR)
            {
                // The four branches cover every combination of the two flags, so exactly one of
                // them assigns partitionFlag.
                if (!c.Boot_indicator && !c.Is_system_partition)
                {
                    partitionFlag = 0;
                }
                else if (c.Boot_indicator && !c.Is_system_partition)
                {
                    partitionFlag = 1;
                }
                else if (!(c.Boot_indicator) && (c.Is_system_partition))
                {
                    partitionFlag = 2;
                }
                else if (c.Boot_indicator && c.Is_system_partition)
                {
                    partitionFlag = 3;
                }
            }

            curBackPartInfo.Boot_type = partitionFlag;

            backDiskInfo.Part_infos.Add(curBackPartInfo);
        }

        return backDiskInfo;
    }
    #endregion

    #region --主要方法--
    private void ExecuteStartBackup()
    {
        try
        {
            if (isSaveLog)
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                isSaveLog = false;
            }

            AppLogger3.LogInfo("Starting backup process");
            BackupReports.ReportTaskPlan(!string.IsNullOrEmpty(BackupName), SystemDiskInfo, taskExecutePlanInfo, DiskbackupStorageLocation);

            // An empty location is rejected before the confirmation dialog, so the user is never
            // asked to confirm a backup with no target.
            if (string.IsNullOrEmpty(BackupStorageLocation))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_SELECTED_A_FILE), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return;
            }

            // The order is confirm, then registration, then folder, then free space. Each step can
            // end the command on its own.
            if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxSYSTEM_BACKUP_TIPS), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), LanguageManager.Translate(ResAutoHelper.MsgBoxCANCEL), MessageLevel.Warning))
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.ConfirmBackup, "Cancel");
                return;
            }

            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.ConfirmBackup, "Confirm");

            // The dialog target tells the registration window where to return. The system backup
            // and the disk backup use different values.
            if (!CheckRegistration(string.Format("{0}", NavigationTarget.Create)))
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RegisterCheck, "Unregistered");
                return;
            }

            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RegisterCheck, "Registered");

            if (!CheckSelectFolder(BackupStorageLocation))
            {
                return;
            }

            // 检查磁盘空间
            if (!CheckDiskSpace(EstimatedSize, BackupStorageLocation))
            {
                return;
            }

            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RegisterCheck, "Registered");

            try
            {
                // 获取或生成备份名称
                string defaultName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.System, BackupName);
                string backupFileName = CreateUniqueBackupName(string.IsNullOrEmpty(BackupName) ? defaultName : BackupName, BackupStorageLocation);

                // The stored TaskName keeps the plain name, while the folder and file get the
                // numbered name. For example, task "MyBackup" is written to
                // <location>\MyBackup_1\MyBackup_1 plus the task file extension.
                string backupStorageLocation = Path.Combine(BackupStorageLocation, backupFileName);
                string fullFileName = Path.Combine(backupStorageLocation, backupFileName + AppHelper.ScopeTaskFileExtPublish);

                // The path is checked only after the unique name is chosen, because the suffix
                // lengthens it.
                if (!FileSearch.IsValidPath(fullFileName))
                {
                    DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxBLACKUP_TASK_TIPS_04), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                    return;
                }

                // 确保目标目录存在
                if (!Directory.Exists(backupStorageLocation))
                {
                    Directory.CreateDirectory(backupStorageLocation);
                    AppLogger3.LogInfo($"The target directory is ensured: {backupStorageLocation}");
                }

                // 创建备份任务
                string sessionId = Guid.NewGuid().ToString();
                string taskGuid = Guid.NewGuid().ToString();

                string communicationMsg = SerializeSystemBackupRequest(SystemDiskInfo, fullFileName, sessionId, taskGuid);

                // 创建备份记录
                BackupTask backupTask = new BackupTask()
                {
                    TaskName = string.IsNullOrEmpty(BackupName) ? defaultName : BackupName,
                    TaskType = BackupType.System,
                    TaskStatus = 0,
                    FileSavePath = BackupStorageLocation,
                    LastSuccessTime = 0,
                    CreateTime = FileNameValidator.UnixTimeNow(),
                    IsDeleted = 0,// 新建备份记录时，默认设置为0（未删除）
                };

                // The task row has to exist first, because its id is the key for the system task
                // info, the plan, the log and the message below. The call blocks the UI thread
                // until it completes.
                var backup_task_id = BackupDataAccessHelper.Instance.CreateBackupTaskAsync(backupTask).GetAwaiter().GetResult();

                BackupSystemTaskInfo backupSystemTaskInfo = new BackupSystemTaskInfo()
                {
                    TaskId = backup_task_id,
                    TotalItemSize = EstimatedSize,
                    TotalSelectCount = SystemDiskInfo.Partitions.Count(t => t.IsChecked == true),
                    TargetDirPath = backupStorageLocation,
                    WindowsVersion = SystemInfo.GetWindowsVersionName(),
                    IsOnlyCheckSystem = SystemDiskInfo.Partitions.Any(t => t.IsChecked == true && t.Is_system_partition == false) ? 0 : 1,
                    BackupMsgSendInfo = communicationMsg,
                };

                // 创建备份系统任务
                BackupDataAccessHelper.Instance.CreateOrUpdateSystemTaskInfoAsync(backupSystemTaskInfo).GetAwaiter().GetResult();
                AppLogger3.LogInfo($"Backup task created,backup_task_id: {backup_task_id}");

                //执行时间计划Json写入Backup_Task
                if (!string.IsNullOrEmpty(taskExecutePlanInfo))
                {
                    // The plan is written on a thread-pool task and is not awaited, so the page
                    // notification below can arrive before it is saved. A plan that fails to parse
                    // is dropped.
                    Task.Run(async () =>
                    {
                        TaskExecutePlanInfo task_planJson = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(taskExecutePlanInfo);
                        if (task_planJson != null)
                        {
                            task_planJson.TaskId = backup_task_id;
                            await BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(task_planJson);
                        }
                    });
                }

                // 添加备份日志
                BackupLogManager.Instance.AddCreateBackupLog(backup_task_id, fullFileName, (long)EstimatedSize);

                // 发送消息通知任务创建
                BackupSystemParamer backupSystemParamer = new BackupSystemParamer()
                {
                    InvokeType = BackupSystemInvokeType.FromCreateBackup,
                    Task_ID = backup_task_id,
                };
                Messenger.Default.Send(backupSystemParamer, MsgType.BackupTaskList);

                BackupReports.ReportDiskPartitionCount(BackupName, SystemDiskInfo);
            }
            catch (Exception ex)
            {
                AppLogger3.LogError($"Backup creation failed: {ex.Message}");
                DialogService.StartAsyncDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxCISSUE_NO) + "，原因是：" + ex.Message, LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Backup creation failed: {ex.Message}");
        }
    }

    /// <summary>
    /// 检查注册状态，未注册时弹出注册窗口
    /// </summary>
    private bool CheckRegistration(string target)
    {
        try
        {
            // IsRegisted is read again after the modal dialog, so registering inside the dialog
            // lets the backup carry on. Any exception counts as unregistered.
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                AppLogger3.LogInfo("Not registered, showing register dialog");
                DialogService.ShowSingleInstanceDialog(target);
                if (!NewRegisterBuyHelper.IsRegisted)
                {
                    AppLogger3.LogInfo("no register ，cancel");
                    return false;
                }

                AppLogger3.LogInfo("Registered after showing register dialog");
            }
            else
            {
                AppLogger3.LogInfo("Already registered");
            }

            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"check registration ,exception message is : {ex.Message}");
            return false;
        }
    }

    private void ExecuteBackToMain()
    {
        try
        {
            AppLogger3.LogInfo("Back to main page");
            Messenger.Default.Send(string.Empty, MsgType.BackMainPage);
        }
        catch (Exception ex)
        {
            string exceptionMsg = $"ExecuteBackToMain while an error occurred: {ex.Message}";
            AppLogger3.LogError(exceptionMsg);
        }
    }

    private void ExecutePartitionCheckChange(object element)
    {
        try
        {
            PartitionInfo curPartition = element as PartitionInfo;

            if (curPartition == null)
            {
                return;
            }

            if (isSaveLog)
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                isSaveLog = false;
            }

            AppLogger3.LogDebug($"Partition {curPartition.Mount_point} check changed to: {curPartition.IsChecked}");

            // 重新计算预计大小和时间
            GetEstimatedSize();
            EstimatedTime = GetEstimatedTimeText();

            AppLogger3.LogDebug($"Updated estimated size: {EstimatedSize}, time: {EstimatedTime}");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error handling partition check change: {ex.Message}");
        }
    }

    /// <summary>
    /// 获取估计大小
    /// </summary>
    private void GetEstimatedSize()
    {
        try
        {
            double totalSize = 0;
            int totalCount = 0;

            // 计算选中分区的总大小
            if (SystemDiskInfo?.Partitions != null)
            {
                foreach (var partition in SystemDiskInfo.Partitions.Where(t => t.IsChecked == true))
                {
                    // This must match the Is_sector_backup rule in GetBackDiskInfo. A sector copy
                    // is counted at full Total_size and a file copy at Used_size. For example, an
                    // unlocked NTFS "C:" with 80 GB used of 200 GB adds 80 GB, while a locked one
                    // adds 200 GB.
                    bool useTotalSize = partition.System_type != FileSystemType.NTFS && partition.System_type != FileSystemType.exFAT ||
                                        partition.Bitlocker_status != BitLockerStatus.None &&
                                        (partition.Bitlocker_status != BitLockerStatus.Unlock || partition.Is_used_disk_id);

                    double partitionSize = useTotalSize ? partition.Total_size : partition.Used_size;
                    totalSize += partitionSize;
                    totalCount++;

                    AppLogger3.LogDebug($"Partition {partition.Mount_point}, counted by {(useTotalSize ? "total size" : "used size")} : {FormatFileSize(partitionSize)}");
                }

                AppLogger3.LogInfo($"Total do system partition IsChecked {totalCount} param,file estimated size: {FormatFileSize(totalSize)} ");
            }
            else
            {
                AppLogger3.LogWarn("No selected partitions of system disk to backup!");
            }

            EstimatedSize = totalSize;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"GetEstimatedSize exception: {ex.Message}");
        }
    }

    /// <summary>
    /// 计算预计备份时间
    /// </summary>
    public string GetEstimatedTimeText()
    {
        double totalBytes = 0;
        string defaultValue = "--:--";

        try
        {
            if (SystemDiskInfo == null)
            {
                return defaultValue;
            }

            totalBytes = EstimatedSize;

            // A size of zero, meaning nothing is checked, shows the placeholder instead of a time.
            if (totalBytes <= 0)
            {
                return defaultValue;
            }

            // The rate comes from the media type of the source system disk in MB/s and is turned
            // into bytes per second. The target disk is not used.
            double avgBytesPerSecond = (GetAverageDiskWriteRate(SystemDiskInfo)) * 1024 * 1024;

            // 计算预计秒数
            double estimatedSeconds = totalBytes / avgBytesPerSecond;

            // 转换为HH:MM格式
            return FormatSecondsToHHMM(estimatedSeconds);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error calculating backup time: {ex.Message}");
            return LanguageManager.Translate(ResAutoHelper.LBLSTR_CALCULATING_);
        }
    }

    private double GetAverageDiskWriteRate(DiskInfo diskinfo)
    {
        // 10 MB/s is also the rate used for HDD, FILE and any media type not listed.
        if (diskinfo == null)
        {
            return 10;
        }

        switch (diskinfo.Disk_type)
        {
            case DiskMediaType.SSD:
                return 50;
            case DiskMediaType.HDD:
                return 10;
            case DiskMediaType.FLASH:
                return 15;
            case DiskMediaType.SCM:
                return 100;
            case DiskMediaType.FILE:
                return 10;
        }

        return 10;
    }

    private string FormatSecondsToHHMM(double seconds)
    {
        if (seconds < 0)
        {
            return "--:--";
        }

        // Minutes are rounded down. Hours are not capped, so D2 only pads: 360000 s becomes
        // "100:00".
        int hours = (int)(seconds / 3600);
        int mins = (int)((seconds % 3600) / 60);

        if (hours == 0)
        {
            // Any positive time under a minute shows as "00:01", never "00:00".
            if (mins == 0 && seconds > 0)
            {
                mins = 1;
            }
        }

        return string.Format("{0:D2}:{1:D2}", hours, mins);
    }

    /// <summary>
    /// 执行选择文件夹命令
    /// </summary>
    private void ExecuteSelectFolder()
    {
        try
        {
            if (isSaveLog)
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                isSaveLog = false;
            }

            AppLogger3.LogInfo("Executing folder selection");

            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = LanguageManager.Translate(ResAutoHelper.LBLSTR_SELECTED_A_FILE);
                dialog.ShowNewFolderButton = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = dialog.SelectedPath;
                    AppLogger3.LogInfo($"User selected folder: {selectedPath}");

                    if (!CheckSelectFolder(selectedPath))
                    {
                        return;
                    }

                    // 检查目标路径是否和系统盘位于同一个分区，如果是则提示用户
                    if (IsSamePartitionAsCurrentDisk(selectedPath))
                    {
                        AppLogger3.LogWarn($"The target path is the same as the currently selected disk！{selectedPath}");
                        if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_THE_SELECTED_PATH), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), LanguageManager.Translate(ResAutoHelper.MsgBoxCANCEL), MessageLevel.Warning))
                        {
                            AppLogger3.LogInfo("User cancelled after warning about same partition");
                            return;
                        }
                    }

                    BackupBaseFolder = selectedPath;

                    // An empty BackupName uses the generated default name as the last segment. The
                    // final unique suffix is added only when the backup starts.
                    string backupPath = Path.Combine(BackupBaseFolder, string.IsNullOrEmpty(BackupName) ? BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.System, BackupName) : BackupName);
                    BackupStorageLocation = backupPath;
                    AppLogger3.LogInfo($"Backup path set to: {BackupStorageLocation}");
                }
                else
                {
                    AppLogger3.LogInfo("Folder selection canceled by user");
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error executing folder selection: {ex.Message}");
        }
    }

    /// <summary>
    /// 检查目录是否位于当前已选择磁盘同一个分区
    /// </summary>
    /// <param name="selectedPath">用户选择的路径</param>
    /// <returns>是否位于同一分区</returns>
    private bool IsSamePartitionAsCurrentDisk(string selectedPath)
    {
        try
        {
            if (string.IsNullOrEmpty(selectedPath) || SystemDiskInfo?.Partitions == null)
            {
                return false;
            }

            // 获取选择路径的盘符
            string selectedDrive = Path.GetPathRoot(selectedPath);
            if (string.IsNullOrEmpty(selectedDrive))
            {
                return false;
            }

            // 清理盘符格式
            selectedDrive = selectedDrive.TrimEnd('\\').ToUpper();
            if (!selectedDrive.EndsWith(":"))
            {
                selectedDrive += ":";
            }

            // 检查选择的路径是否位于当前磁盘的任一分区上
            foreach (var partition in SystemDiskInfo.Partitions)
            {
                if (!string.IsNullOrEmpty(partition.Mount_point))
                {
                    // Both sides are normalized to an upper-case "X:" form, so "c:\" and "C" both
                    // compare as "C:".
                    string partitionDrive = partition.Mount_point.TrimEnd('\\').ToUpper();
                    if (!partitionDrive.EndsWith(":"))
                    {
                        partitionDrive += ":";
                    }

                    if (selectedDrive == partitionDrive)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while checking partitions on the same disk: {ex.Message}");
            return false; // 出错时默认允许继续
        }
    }

    /// <summary>
    /// 检查备份目录是否符合条件
    /// </summary>
    /// <param name="selectedPath">选择的目录</param>
    /// <returns>是否符合条件</returns>
    private bool CheckSelectFolder(string selectedPath)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(selectedPath))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            // 检查是否是有效的本地路径
            if (!Path.IsPathRooted(selectedPath))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            // 检查路径是否包含非法字符
            char[] invalidChars = Path.GetInvalidPathChars();
            if (selectedPath.Any(c => invalidChars.Contains(c)))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            // 检查磁盘是否可用
            string root = Path.GetPathRoot(selectedPath);
            if (string.IsNullOrEmpty(root))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            // 不支持网络路径
            if (root.StartsWith("\\"))
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            // 检查驱动器信息
            try
            {
                DriveInfo drive = new DriveInfo(root);
                // IsReady is false for an empty removable drive or a drive that is offline, and
                // other DriveInfo properties would throw on it.
                if (!drive.IsReady)
                {
                    DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_DRIVE_OFFLINE), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger3.LogError($"An error occurred while checking the drive information ：{ex.Message}");
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxPLEASE_SELECT), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while checking the backup directory ：{ex.Message}");
            DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_ERROR_MESSAGE01), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
            return false;
        }
    }

    /// <summary>
    /// 检查磁盘空间是否足够
    /// </summary>
    /// <param name="backupSize">备份大小</param>
    /// <returns>是否有足够空间</returns>
    private bool CheckDiskSpace(double backupSize, string selectPath)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(selectPath))
            {
                AppLogger3.LogError("Backup path is empty or whitespace");
                return false;
            }

            // 获取磁盘信息
            string root = Path.GetPathRoot(selectPath);
            if (string.IsNullOrEmpty(root))
            {
                AppLogger3.LogError($"Cannot get drive information for path: {selectPath}");
                return false;
            }

            // 获取磁盘可用空间
            DriveInfo drive = new DriveInfo(root);
            if (!drive.IsReady)
            {
                AppLogger3.LogWarn($"Drive is not ready: {root}");
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_DRIVE_OFFLINE), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return false;
            }

            long availableFreeSpace = drive.AvailableFreeSpace;
            // The cast drops fractional bytes of the estimate. AvailableFreeSpace respects the
            // user's disk quota.
            long requiredSize = (long)backupSize;
            // 10 GiB (10737418240 bytes) of headroom is always required. For example, an estimate
            // of 40 GiB needs at least 50 GiB free on the target drive.
            long bufferSize = (long)10 * 1024 * 1024 * 1024; // 添加10GB缓冲

            AppLogger3.LogInfo($"Disk space check: Available space={FormatFileSize(availableFreeSpace)}, Required space={FormatFileSize(requiredSize)},Buffer space={FormatFileSize(bufferSize)}");

            // An exact match passes. A 0-byte estimate still needs the full 10 GiB buffer.
            bool result = requiredSize + bufferSize <= availableFreeSpace;

            if (!result)
            {
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_TARGET_DISK), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                AppLogger3.LogWarn($"There is not enough space on the target disk: {selectPath} Required space: {FormatFileSize(requiredSize)}, available: {FormatFileSize(availableFreeSpace)}");
            }

            return result;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while checking disk space: {ex.Message}");
            DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_ERROR_MESSAGE01), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
            return false;
        }
    }

    /// <summary>
    /// 选择磁盘备份目录
    /// </summary>
    private void SelectDiskBackupFolder()
    {
        try
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = LanguageManager.Translate(ResAutoHelper.LBLSTR_SELECTED_A_FILE);
                dialog.ShowNewFolderButton = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = dialog.SelectedPath;
                    AppLogger3.LogInfo($"Disk backup: User selected folder: {selectedPath}");

                    if (!CheckSelectFolder(selectedPath))
                    {
                        AppLogger3.LogWarn($"Disk backup: the selected folder is not valid: {selectedPath}");
                        return;
                    }

                    // 检查目标路径是否在所选磁盘的分区上
                    if (!CheckDiskBackupDestSameAsSource(selectedPath, DiskPartitionInfoCollection))
                    {
                        // 如果在同一磁盘上显示警告
                        AppLogger3.LogWarn($"The target path is the same as the currently selected disk！{selectedPath}");
                        if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_THE_SELECTED_PATH), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), LanguageManager.Translate(ResAutoHelper.MsgBoxCANCEL), MessageLevel.Warning))
                        {
                            AppLogger3.LogInfo("Disk backup: User canceled after warning about selecting the source disk");
                            return;
                        }
                    }

                    DiskBackupBaseFolder = selectedPath;
                    // Same rule as the system folder: the location is <chosen folder>\<name or
                    // default>.
                    string backupPath = Path.Combine(DiskBackupBaseFolder, string.IsNullOrEmpty(DiskBackupName) ? BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName) : DiskBackupName);
                    DiskbackupStorageLocation = backupPath;
                    AppLogger3.LogInfo($"The target path is validated and upload to interface : {DiskbackupStorageLocation}");
                }
                else
                {
                    AppLogger3.LogInfo("Disk backup : no selected path quit ");
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Error while selecting backup folder: {ex.Message}");
        }
    }

    /// <summary>
    /// 检查磁盘备份目标路径是否在所选磁盘的分区上
    /// </summary>
    /// <param name="selectedPath">用户选择的路径</param>
    /// <param name="diskInfos">用户选择的磁盘</param>
    /// <returns>目标路径是否不在任一所选磁盘的分区上</returns>
    private bool CheckDiskBackupDestSameAsSource(string selectedPath, ObservableCollection<DiskInfo> diskInfos)
    {
        if (diskInfos != null && diskInfos.Any() && !string.IsNullOrEmpty(selectedPath))
        {
            char[] separators = new char[] { ':', '\\' };

            // Both sides are reduced to the bare letter, so "D:\Backups" gives "D" and a
            // Mount_point of "D:" gives "D".
            string selectedDrive = Path.GetPathRoot(selectedPath).TrimEnd(separators);
            foreach (var disk in diskInfos.Where(c => c.IsSelectedCheck != false))
            {
                // Disk.Partitions must not be null here. A null collection throws, and the
                // exception reaches the caller's catch.
                foreach (var item in disk.Partitions.Where(c => c.IsSelectedCheck == true))
                {
                    if (!string.IsNullOrEmpty(item.Mount_point) &&
                        AppHelper.ScopeTaskFileSystemTypePublish != item.Mount_point &&
                        item.Mount_point.TrimEnd(':') == selectedDrive)
                    {
                        // Returns false when the target drive letter matches a checked partition
                        // of a disk that is not fully unselected. Callers warn when this method
                        // returns false.
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 生成磁盘备份的分区数据
    /// </summary>
    private string BuildBackupPartData(ObservableCollection<DiskInfo> diskInfos)
    {
        try
        {
            if (diskInfos == null || !diskInfos.Any())
            {
                return string.Empty;
            }

            List<BackupContentDiskInfo> contentDisks = new List<BackupContentDiskInfo>();
            foreach (var disk in diskInfos.Where(d => d.IsSelectedCheck != false))
            {
                BackupContentDiskInfo contentDisk = new BackupContentDiskInfo()
                {
                    Device_ID = disk.Device_id,
                    Dpt_Type = disk.Dpt_type,
                    Name = disk.Name,
                    Total_Size = disk.Total_size,
                };

                List<BackupContentPartitionInfo> contentPartitions = new List<BackupContentPartitionInfo>();
                foreach (var partition in disk.Partitions.Where(p => p.IsSelectedCheck == true))
                {
                    BackupContentPartitionInfo contentPartition = new BackupContentPartitionInfo()
                    {
                        Index = partition.Index,
                        Mount_Point = partition.Mount_point,
                        Name = partition.Name,
                        Used_Size = partition.Used_size,
                        Part_Offset = partition.Disk_offset,
                        Total_Size = partition.Total_size,
                    };
                    contentPartitions.Add(contentPartition);
                }

                contentDisk.Partition_Info = contentPartitions;
                contentDisks.Add(contentDisk);
            }

            return SerializableHelper.SerializeJson(contentDisks);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while building the backup partition data: {ex.Message}");
            return string.Empty;
        }
    }

    /// <summary>
    /// 处理选中状态变化
    /// </summary>
    private void ExecuteDiskPartitionCheck(object element)
    {
        DiskInfo curDiskinfo = element as DiskInfo;
        if (curDiskinfo == null)
        {
            return;
        }

        if (isSaveLog)
        {
            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
            isSaveLog = false;
        }

        Logger.Info($"Selection changed for disk {curDiskinfo.Device_id}");
        DiskInfo diskInfoUI = DiskPartitionInfoCollection.FirstOrDefault(x => x.Device_id == curDiskinfo.Device_id);

        if (diskInfoUI != null)
        {
            // selectCount is the total number of partitions on the disk, whether checked or not.
            var selectCount = diskInfoUI.Partitions.Count();
            var checkedCount = diskInfoUI.Partitions.Count(t => t.IsSelectedCheck == true);

            Logger.Info($"Disk {curDiskinfo.Device_id} has {selectCount} selectCount {checkedCount} checkedCount");

            // A disk with zero partitions also ends here as unselected, because checkedCount and
            // selectCount are both 0 and this branch runs first.
            if (checkedCount == 0)
            {
                // 没有选中任何分区
                Logger.Info($"Disk {curDiskinfo.Device_id} marks as unselected because no partitions are selected");
                diskInfoUI.IsSelectedCheck = false;
            }
            else if (checkedCount == selectCount)
            {
                // 选中了所有分区
                Logger.Info($"Disk {curDiskinfo.Device_id} marks as selected because all partitions are selected");
                diskInfoUI.IsSelectedCheck = true;
            }
            else
            {
                // 选中了部分分区
                Logger.Info($"Disk {curDiskinfo.Device_id} marks as partially selected");
                diskInfoUI.IsSelectedCheck = null;
            }
        }

        // 重新计算分区选择统计
        RecalculateDiskSelectedPartitionSize();
    }

    /// <summary>
    /// 重新计算磁盘已选分区统计
    /// </summary>
    private void RecalculateDiskSelectedPartitionSize()
    {
        // Only exactly true counts. Partitions in a null state are not added.
        bool isSelected = true;

        Logger.Info("The selected partition size is being recalculated");

        long totalSize = 0;
        int selectedCount = 0;
        foreach (var disk in DiskPartitionInfoCollection)
        {
            foreach (var curPartition in disk.Partitions)
            {
                // Comparing with true on purpose, so a null partition state is not counted.
                if (curPartition.IsSelectedCheck == isSelected)
                {
                    selectedCount++;
                    // Same size rule as GetEstimatedSize, written the other way round. Only NTFS
                    // or exFAT volumes that have no BitLocker, or are unlocked and not reached by
                    // disk id, are counted by Used_size. Every other selected partition falls
                    // through to Total_size.
                    if (curPartition.System_type == FileSystemType.NTFS || curPartition.System_type == FileSystemType.exFAT)
                    {
                        if (curPartition.Bitlocker_status == BitLockerStatus.None || curPartition.Bitlocker_status == BitLockerStatus.Unlock && !curPartition.Is_used_disk_id)
                        {
                            totalSize += (long)curPartition.Used_size;

                            Logger.Debug($"Partition {curPartition.Mount_point},已选盘符备份的路径计算:按照已用计算 ，分区大小：{SizeFormatter.FormatAdaptive((long)curPartition.Used_size, 0, FormatFlags.None, true)}");
                            continue;
                        }
                    }

                    totalSize += (long)curPartition.Total_size;

                    Logger.Debug($"{curPartition.Mount_point},{curPartition.System_type},已选盘符备份的路径计算:按照总的计算 ，分区大小：{SizeFormatter.FormatAdaptive((long)curPartition.Total_size, 0, FormatFlags.None, true)}");
                }
            }
        }

        Logger.Info($"{selectedCount} partitions selected, total size : {SizeFormatter.FormatAdaptive(totalSize, 0, FormatFlags.None, true)}");

        // DiskEstimatedSize is in bytes. Used_size and Total_size are truncated to long before
        // they are added.
        DiskEstimatedSize = totalSize;
    }

    /// <summary>
    /// 多磁盘时间处理
    /// </summary>
    private void ExecuteSelectAllChanged(object element)
    {
        DiskInfo curDiskinfo = element as DiskInfo;
        if (curDiskinfo == null)
        {
            return;
        }

        if (isSaveLog)
        {
            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
            isSaveLog = false;
        }

        Logger.Info($"Selection changed for disk {curDiskinfo.Device_id}, now {curDiskinfo.IsSelectedCheck}");

        // 获取UI中对应的磁盘信息对象
        DiskInfo diskInfoUI = DiskPartitionInfoCollection.FirstOrDefault(x => x.Device_id == curDiskinfo.Device_id);

        if (diskInfoUI != null)
        {
            // 磁盘全选状态处理逻辑
            if (curDiskinfo.IsSelectedCheck == true)
            {
                // 情况1：从选中变为未选中 - 取消该磁盘所有分区的选择
                Logger.Info($"Disk {curDiskinfo.Device_id} checkbox changed from True to False, unselecting all partitions");
                // The new state is written to the command argument, while the partitions are
                // updated on the matching item in DiskPartitionInfoCollection.
                curDiskinfo.IsSelectedCheck = false;
                foreach (var partition in diskInfoUI.Partitions)
                {
                    partition.IsSelectedCheck = false;
                }
            }
            else if (curDiskinfo.IsSelectedCheck == null)
            {
                // 情况2：从半选中变为选中 - 选择该磁盘所有分区
                Logger.Info($"Disk {curDiskinfo.Device_id} checkbox changed from Indeterminate to True, selecting all partitions");

                curDiskinfo.IsSelectedCheck = true;

                foreach (var partition in diskInfoUI.Partitions)
                {
                    partition.IsSelectedCheck = true;
                }
            }
            else if (curDiskinfo.IsSelectedCheck == false)
            {
                // 情况3：从未选中变为选中 - 选择该磁盘所有分区
                Logger.Info($"Disk {curDiskinfo.Device_id} checkbox changed from False to True, selecting all partitions");

                curDiskinfo.IsSelectedCheck = true;

                foreach (var partition in diskInfoUI.Partitions)
                {
                    partition.IsSelectedCheck = true;
                }
            }
        }

        // 重新计算已选分区大小
        RecalculateDiskSelectedPartitionSize();
    }

    private void ExecuteDiskOpenSetting()
    {
        try
        {
            AppLogger3.LogInfo("Opening task plan setting dialog");

            // -1 is passed as the task id because no task exists yet. A cancelled dialog keeps the
            // plan chosen earlier.
            CommonDialogResult result = DialogService.ShowCommonDialog(-1L, true);
            if (result.DialogResult)
            {
                // The result is kept as text and parsed only when a backup is created.
                taskExecutePlanInfo = string.Format("{0}", result.ResultData);
                AppLogger3.LogInfo("Task plan setting updated");
            }
            else
            {
                AppLogger3.LogInfo("Task plan setting canceled");
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while opening the task plan setting: {ex.Message}");
        }
    }

    private void ExecuteSelectDiskFolder()
    {
        try
        {
            if (isSaveLog)
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                isSaveLog = false;
            }

            AppLogger3.LogInfo("Executing disk backup folder selection");

            SelectDiskBackupFolder();
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"An error occurred while executing disk backup folder selection: {ex.Message}");
        }
    }

    private string CreateCommunicationDiskMsg(ObservableCollection<DiskInfo> diskInfos, string fullFileName, string sessionGuid, string backupGuid)
    {
        // An empty or null collection gives an empty message.
        if (diskInfos != null && diskInfos.Any())
        {
            BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> data = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>()
            {
                Request_cmd = 1,
                Control_cmd = ControlCommand.CONTROL_CMD_BACKUP_CREATE,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
            };

            DiskBackUpPipeMsgSendInfo backupInfo = new DiskBackUpPipeMsgSendInfo()
            {
                Trigger_control = 1,
                Backup_type = BackupType.Disk,
                Backup_attr = BackUpAttr.FullBackUp,
            };
            var backupTime = DateTime.UtcNow;
            backupInfo.Backup_time = backupTime.Ticks;
            backupInfo.Compress_level = 4;
            backupInfo.Base_backup_file_path = Path.GetDirectoryName(fullFileName);
            backupInfo.Backup_file_path = fullFileName;
            backupInfo.Session_guid = sessionGuid;
            backupInfo.Backup_guid = backupGuid;
            backupInfo.File_spilt_size = GetMaximumFatPartitionCapacity(fullFileName);
            //磁盘信息
            backupInfo.Disk_infos = diskInfos.Where(d => d.IsSelectedCheck != false).Select(d => GetBackDiskInfo(d, BackupType.Disk)).ToList();

            string json = SerializableHelper.SerializeJsonCaseName(backupInfo);
            data.Data_size = Encoding.Default.GetByteCount(json);
            data.Data = backupInfo;

            return SerializableHelper.SerializeJsonCaseName(data);
        }

        return string.Empty;
    }

    private void ExecuteDiskStartBackup()
    {
        try
        {
            if (isSaveLog)
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.CreateBackup, "BackupType Display");
                isSaveLog = false;
            }

            BackupReports.ReportDiskTaskPlan(!string.IsNullOrEmpty(DiskBackupName), DiskPartitionInfoCollection, taskExecutePlanInfo);
            AppLogger3.LogInfo("The disk backup process starts");

            if (string.IsNullOrEmpty(DiskbackupStorageLocation))
            {
                AppLogger3.LogError("The target save path is empty");
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_SELECTED_A_FILE), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return;
            }

            // A disk in the null state counts as selected, so this check passes as long as one
            // disk has at least one checked partition.
            if (DiskPartitionInfoCollection == null || DiskPartitionInfoCollection.All(d => d.IsSelectedCheck == false))
            {
                AppLogger3.LogError("No disk is selected for disk backup");
                DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.LBLSTR_SELECTED_A_FILE), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                return;
            }

            string tipsFormat = LanguageManager.Translate(ResAutoHelper.MsgBoxDISK_BACKUP_TIPS);
            int backupDirCount = DiskPartitionInfoCollection.SelectMany(c => c.Partitions).Count(c => c.IsSelectedCheck == true);
            // The placeholders are filled in order: the number of checked partitions, the target
            // location, and the default task name.
            if (!DialogService.ShowSyncBoolDialog(string.Format(tipsFormat, backupDirCount, DiskbackupStorageLocation, BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName)), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), LanguageManager.Translate(ResAutoHelper.MsgBoxCANCEL), MessageLevel.Warning))
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.ConfirmDiskBackup, "Cancel");
                return;
            }

            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.ConfirmDiskBackup, "Confirm");

            if (!CheckRegistration(string.Format("{0}", NavigationTarget.CreateDisk)))
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RegisterCheck, "Unregistered");
                return;
            }

            AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.RegisterCheck, "Registered");

            if (!CheckSelectFolder(DiskbackupStorageLocation))
            {
                AppInfo.SendReport(TrackingEvent.BackupAndRestore, PageEvent.DiskPathCheck, "Disk Check");
                return;
            }

            // DiskEstimatedSize comes from the last RecalculateDiskSelectedPartitionSize call, so
            // it is stale if the selection changed without a command.
            if (!CheckDiskSpace(DiskEstimatedSize, DiskbackupStorageLocation))
            {
                return;
            }

            try
            {
                // 获取或生成备份名称
                string defaultName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName);
                string backupFileName = CreateUniqueBackupName(string.IsNullOrEmpty(DiskBackupName) ? defaultName : DiskBackupName, DiskbackupStorageLocation);

                // 构建完整备份文件路径
                string backupStorageLocation = Path.Combine(DiskbackupStorageLocation, backupFileName);
                string fullFileName = Path.Combine(backupStorageLocation, backupFileName + AppHelper.ScopeTaskFileExtPublish);

                if (!FileSearch.IsValidPath(fullFileName))
                {
                    DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxBLACKUP_TASK_TIPS_04), LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
                    return;
                }

                // 确保目标目录存在
                if (!Directory.Exists(backupStorageLocation))
                {
                    Directory.CreateDirectory(backupStorageLocation);
                    AppLogger3.LogInfo($"The target directory is ensured: {backupStorageLocation}");
                }

                // 创建备份任务
                string sessionId = Guid.NewGuid().ToString();
                string taskGuid = Guid.NewGuid().ToString();
                string communicationMsg = CreateCommunicationDiskMsg(DiskPartitionInfoCollection, fullFileName, sessionId, taskGuid);

                // 创建备份记录
                BackupTask backupTask = new BackupTask()
                {
                    TaskName = string.IsNullOrEmpty(DiskBackupName) ? defaultName : DiskBackupName,
                    TaskType = BackupType.Disk,
                    TaskStatus = 0,
                    FileSavePath = DiskbackupStorageLocation,
                    LastSuccessTime = 0,
                    BackupDiskPartData = BuildBackupPartData(DiskPartitionInfoCollection),
                    CreateTime = FileNameValidator.UnixTimeNow(),
                    IsDeleted = 0,// 新建备份记录时，默认设置为0（未删除）
                };

                var backup_task_id = BackupDataAccessHelper.Instance.CreateBackupTaskAsync(backupTask).GetAwaiter().GetResult();

                // 创建备份磁盘或者分区任务
                BackupDiskOrPartInfo backupDiskOrPartInfo = new BackupDiskOrPartInfo()
                {
                    TaskId = backup_task_id,
                    TotalItemSize = DiskEstimatedSize,
                    TotalSelectCount = DiskPartitionInfoCollection.SelectMany(c => c.Partitions).Count(c => c.IsSelectedCheck == true),
                    TargetDirPath = backupStorageLocation,
                    BackupMsgSendInfo = communicationMsg,
                };

                BackupDataAccessHelper.Instance.CreateOrUpdateDiskTaskInfoAsync(backupDiskOrPartInfo).GetAwaiter().GetResult();
                AppLogger3.LogInfo($"Backup task created,backup_task_id: {backup_task_id}");

                // 添加备份日志
                BackupLogManager.Instance.AddCreateBackupLog(backup_task_id, fullFileName, (long)DiskEstimatedSize);

                // Unlike the system path, the plan is saved synchronously before the task list is
                // notified.
                if (!string.IsNullOrEmpty(taskExecutePlanInfo))
                {
                    TaskExecutePlanInfo task_planJson = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(taskExecutePlanInfo);
                    if (task_planJson != null)
                    {
                        task_planJson.TaskId = backup_task_id;
                        BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(task_planJson).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }

                // 发送消息通知任务创建
                BackupSystemParamer backupSystemParamer = new BackupSystemParamer()
                {
                    InvokeType = BackupSystemInvokeType.FromCreateBackup,
                    Task_ID = backup_task_id,
                };
                Messenger.Default.Send(backupSystemParamer, MsgType.BackupTaskList);

                BackupReports.ReportPartitionTotals(DiskBackupName, DiskPartitionInfoCollection);
            }
            catch (Exception ex)
            {
                AppLogger3.LogError($"Backup creation failed: {ex.Message}");
                DialogService.StartAsyncDialog(LanguageManager.Translate(ResAutoHelper.MsgBoxCISSUE_NO) + "，原因是：" + ex.Message, LanguageManager.Translate(ResAutoHelper.MsgBoxINFORMATION), null, MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"Backup creation failed: {ex.Message}");
        }
    }
    #endregion

    #region --磁盘列表刷新--
    protected void RefreshDiskListAsync()
    {
        // Queued on the UI thread, so callers return before DiskPartitionInfoCollection is
        // replaced.
        DispatcherHelper.AsyncRunOnUI(RefreshDiskList);
    }

    /// <summary>
    /// 重新读取磁盘列表，并保留原有的选中状态
    /// </summary>
    private void RefreshDiskList()
    {
        Logger.Info($"Refreshing disk list, current disk count : {PipeClient.GetInstance().CloneDisks()?.Count ?? 0}");

        // Disks whose state is false are left out on purpose. When they come back in
        // RestoreDiskSelection they are treated as new, so all their partitions are reset to
        // unchecked.
        List<DiskInfo> previousDisks = DiskPartitionInfoCollection?.Where(d => d.IsSelectedCheck != false).ToList() ?? new List<DiskInfo>();
        List<PartitionInfo> selectedPartitions = DiskPartitionInfoCollection?.SelectMany(d => d.Partitions).Where(p => p.IsSelectedCheck == true).ToList() ?? new List<PartitionInfo>();

        Logger.Info($"Previously selected disks : {previousDisks.Count}, selected partitions : {selectedPartitions.Count}");

        List<DiskInfo> currentDisks = PipeClient.GetInstance().CloneDisks() ?? new List<DiskInfo>();
        DiskPartitionInfoCollection = new ObservableCollection<DiskInfo>(currentDisks.Where(d => !d.Is_system_disk).Select(d => RestoreDiskSelection(d, previousDisks)));
        RecalculateDiskSelectedPartitionSize();
    }

    private DiskInfo RestoreDiskSelection(DiskInfo disk, List<DiskInfo> previousDisks)
    {
        // Disks are matched by Device_id and partitions by Disk_offset, so a state survives only
        // while those values stay the same across a rescan.
        DiskInfo previous = previousDisks.FirstOrDefault(d => d.Device_id == disk.Device_id);
        if (previous != null)
        {
            Logger.Debug($"Restoring selection of disk {disk.Device_id}, previous state : {previous.IsSelectedCheck}");
            disk.IsSelectedCheck = previous.IsSelectedCheck;
            disk.Partitions = RestorePartitionSelection(disk.Partitions, previous.Partitions);

            // With zero partitions both All checks are true, so the disk first becomes true and
            // then ends as false. Mixed states become null. Keep this order: the second check must
            // be able to override the first.
            if (disk.Partitions.All(p => p.IsSelectedCheck == true))
            {
                disk.IsSelectedCheck = true;
            }

            if (disk.Partitions.All(p => p.IsSelectedCheck != true))
            {
                disk.IsSelectedCheck = false;
            }
            else if (disk.Partitions.Any(p => p.IsSelectedCheck != true))
            {
                disk.IsSelectedCheck = null;
            }
        }
        else
        {
            Logger.Debug($"Disk {disk.Device_id} was not selected before, default to unselected");
            disk.IsSelectedCheck = false;
            disk.Partitions = new ObservableCollection<PartitionInfo>(disk.Partitions.Where(p => p != null).Select(p => { p.IsSelectedCheck = false; return p; }));
        }

        return disk;
    }

    private ObservableCollection<PartitionInfo> RestorePartitionSelection(ObservableCollection<PartitionInfo> partitions, ObservableCollection<PartitionInfo> previousPartitions)
    {
        // The ObservableCollection constructor enumerates the Select at once. The IsSelectedCheck
        // side effects therefore happen here, not later.
        return new ObservableCollection<PartitionInfo>(partitions.Where(p => p != null).Select(p =>
        {
            PartitionInfo previous = previousPartitions?.FirstOrDefault(x => x.Disk_offset == p.Disk_offset);
            // A partition with no match at the old offset starts unchecked.
            p.IsSelectedCheck = previous?.IsSelectedCheck ?? false;
            return p;
        }));
    }
    #endregion
}
