/*
 * Drives the system-backup screen. The disk and partition tick handlers keep each disk's
 * three-state tick (true, false, or null for partly ticked) in step with its partitions, and every
 * change recomputes DiskEstimatedSize. SelectBackupFolder sets the destination. StartSystemBackup
 * then runs a chain of guards: destination set, user confirmation, registration, path and space
 * checks. Any guard failure returns before anything is written. Only after all pass does it build
 * the engine request, store the task and its system details, and send the new task id to the task
 * list. The isLoaded flag is shared by these handlers so that only the first user action logs the
 * first-operation event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonRegister.Helpers;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    /// <summary>
    /// 创建系统备份
    /// </summary>
    private void StartSystemBackup()
    {
        // The outer handler only logs. Exceptions thrown after the guards are caught by the inner
        // handler below, which also shows them to the user.
        try
        {
            if (isLoaded)
            {
                AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.FirstOperation, StringResources.eco(1379940852));
                isLoaded = false;
            }
            AppLogger3.LogInfo(StringResources.eco(1379940842));
            BackupEventLogger.LogBackupPlan(!string.IsNullOrEmpty(BackupName), SystemDiskInfo, pendingBackupName, DiskbackupStorageLocation);

            // With no storage location the method stops here with a warning, before any
            // confirmation is asked or logged.
            if (string.IsNullOrEmpty(BackupStorageLocation))
            {
                DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379939818)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                return;
            }
            // A false result means the user declined: the decline is logged and nothing is
            // created.
            if (!DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379940749)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Warning))
            {
                AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.ConfirmBackup, StringResources.eco(1380031773));
                return;
            }
            AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.ConfirmBackup, StringResources.eco(1380023432));
            // The prompt text is a resource format string filled with ActionSource.Create.
            if (!CheckRegistration(string.Format(StringResources.eco(1380007575), ActionSource.Create)))
            {
                AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.RegisterCheck, StringResources.eco(1379993568));
                return;
            }
            AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.RegisterCheck, StringResources.eco(1379993581));
            // Registration must pass before the path and free-space checks run; each of these
            // simply returns on failure, with no further logging here.
            if (!ValidateDestinationPath(DiskbackupStorageLocation))
            {
                return;
            }

            // EstimatedSize is checked against BackupStorageLocation, the same base folder the
            // task is stored under below.
            if (!CheckDiskSpace(EstimatedSize, BackupStorageLocation)) 
            {
                return;
            }
            AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.RegisterCheck, StringResources.eco(1379993581));

            try
            {
                // An empty BackupName falls back to the generated default. For example, "" gives
                // defaultName, while "Weekly" stays "Weekly".
                string defaultName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.System, BackupName);
                string backupName = string.IsNullOrEmpty(BackupName) ? defaultName : BackupName;
                // With base folder B and unique folder name F, storageAddress is B\F and
                // totalStorageAddress is B\F\F followed by a fixed resource suffix. So one is the
                // task folder and the other a path inside it.
                string backupFolderName = GenerateUniqueFolderName(backupName, BackupStorageLocation);
                string storageAddress = Path.Combine(BackupStorageLocation, backupFolderName);
                string totalStorageAddress = Path.Combine(storageAddress, backupFolderName + StringResources.eco(1380054734));

                // If the FileEnumeration.IsValidFilePath check on the full path fails, a warning is shown and
                // nothing is recorded.
                if (!FileEnumeration.IsValidFilePath(totalStorageAddress))
                {
                    DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379940688)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                    return;
                }
                if (!Directory.Exists(storageAddress))
                {
                    Directory.CreateDirectory(storageAddress);
                    AppLogger3.LogInfo(StringResources.eco(1379934975) + storageAddress);
                }

                // Two fresh GUIDs are made on every start and go into the engine request. The
                // returned JSON string is stored as BackupMsgSendInfo below.
                var guid = Guid.NewGuid().ToString();
                var subTaskId = Guid.NewGuid().ToString();
                var msg = BuildDiskBackupMessage(SystemDiskInfo, totalStorageAddress, subTaskId, guid);

                // The row starts with status, last success time and deleted flag all zero.
                // FileSavePath keeps the base location, while the task subfolder is stored as
                // TargetDirPath in the system info.
                var backupTask = new BackupTask
                {
                    TaskName = string.IsNullOrEmpty(BackupName) ? defaultName : BackupName,
                    TaskType = BackupType.System,
                    TaskStatus = 0,
                    FileSavePath = BackupStorageLocation,
                    LastSuccessTime = 0L,
                    CreateTime = TimeConverter.GetNow(),
                    IsDeleted = 0
                };
                // The async calls are blocked on with GetAwaiter().GetResult(), so they run in
                // order on this thread. The taskId is therefore known before the system info is
                // built, and a failure surfaces as the original exception rather than an
                // AggregateException.
                long taskId = BackupDataAccessHelper.Instance.CreateBackupTaskAsync(backupTask).GetAwaiter().GetResult();
                // TotalSelectCount counts partitions ticked true, and IsOnlyCheckSystem is 1 only
                // when no partition is ticked false. Example: ticks true, true, null give a count
                // of 2 and a flag of 1, because null is neither true nor false.
                var systemTaskInfo = new BackupSystemTaskInfo
                {
                    TaskId = taskId,
                    TotalItemSize = EstimatedSize,
                    TotalSelectCount = SystemDiskInfo.Partitions.Count(item => item.IsSelectedCheck == true),
                    TargetDirPath = storageAddress,
                    WindowsVersion = SystemInfo.GetWindowsVersionName(),
                    IsOnlyCheckSystem = SystemDiskInfo.Partitions.Any(item => item.IsSelectedCheck == false) ? 0 : 1,
                    BackupMsgSendInfo = msg
                };
                BackupDataAccessHelper.Instance.CreateOrUpdateSystemTaskInfoAsync(systemTaskInfo).GetAwaiter().GetResult();
                AppLogger3.LogInfo(string.Format(StringResources.eco(1379940727), taskId));
                // Plan settings are saved only when pendingBackupName is set. This runs on a
                // thread-pool task that is not awaited, so the method continues at once and the
                // catch below never sees its exceptions.
                if (!string.IsNullOrEmpty(pendingBackupName))
                {
                    Task.Run(() => SavePlanSettings(taskId));
                }

                BackupLogManager.Instance.AddCreateBackupLog(taskId, totalStorageAddress, (long)EstimatedSize);
                BackupSystemParamer parameters = new BackupSystemParamer
                {
                    InvokeType = BackupSystemInvokeType.FromCreateBackup,
                    Task_ID = taskId
                };
                // The new id goes out with invoke type FromCreateBackup under the BackupTaskList
                // token, only after the task and its system info are stored.
                Messenger.Default.Send(parameters, MsgType.BackupTaskList);
                BackupEventLogger.LogDiskInfo(BackupName, SystemDiskInfo);
            }
            catch (Exception ex)
            {
                // The task row may already exist here if the failure came after
                // CreateBackupTaskAsync. The exception message is appended to the dialog text.
                AppLogger3.LogError(StringResources.eco(1379940636) + ex.Message);
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380056258)) + StringResources.eco(1380052337) + ex.Message, Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1379940636) + ex.Message);
        }
    }

    /// <summary>
    /// 检查注册程序是否完好
    /// </summary>
    private bool CheckRegistration(string checkStr)
    {
        try
        {
            // Registration state is read again after ShowPromptDialog returns, so registering
            // inside the prompt lets the backup go on. Already registered returns true at once,
            // and any exception counts as not registered.
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                AppLogger3.LogInfo(StringResources.eco(1379940671));
                DialogService.ShowPromptDialog(checkStr);
                if (!NewRegisterBuyHelper.IsRegisted)
                {
                    AppLogger3.LogInfo(StringResources.eco(1379941111));
                    return false;
                }
                AppLogger3.LogInfo(StringResources.eco(1379941007));
            }
            else
            {
                AppLogger3.LogInfo(StringResources.eco(1379941036));
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1379940979) + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Queues RefreshDiskPartitionInfo on the UI thread without waiting, so it can be called from
    /// any thread.
    /// </summary>
    protected void ScheduleUiRefresh()
    {
        DispatcherHelper.AsyncRunOnUI(RefreshDiskPartitionInfo);
    }
    #region 磁盘备份数据填充
    /// <summary>
    /// 同步系统盘数据
    /// </summary>
    private DiskInfo MergeDiskInfo(DiskInfo sysDiskInfo, List<DiskInfo> diskInfos)
    {
        DiskInfo resSysDiskInfo;
        // The earlier entry is matched by Device_id. sysDiskInfo is changed in place and returned,
        // so the caller's object carries the merged ticks.
        var sysDiskInfoTmp = diskInfos.FirstOrDefault(i => i.Device_id == sysDiskInfo.Device_id);

        if (sysDiskInfoTmp != null)
        {
            Logger.Debug(string.Format(StringResources.eco(1379940866), sysDiskInfo.Device_id, sysDiskInfoTmp.IsSelectedCheck));
            sysDiskInfo.IsSelectedCheck = sysDiskInfoTmp.IsSelectedCheck;
            sysDiskInfo.Partitions = MergePartitions(sysDiskInfo.Partitions, sysDiskInfoTmp.Partitions);

            // Order matters: a null partition overrides the first two lines. Ticks true, false
            // match none of the three, so the disk keeps the state copied from the earlier entry.
            // With no partitions, both All calls are true, so the disk ends false.
            if (sysDiskInfo.Partitions.All(item => item.IsSelectedCheck == true)) sysDiskInfo.IsSelectedCheck = true;
            if (sysDiskInfo.Partitions.All(item => item.IsSelectedCheck == false)) sysDiskInfo.IsSelectedCheck = false;
            if (sysDiskInfo.Partitions.Any(item => item.IsSelectedCheck == null)) sysDiskInfo.IsSelectedCheck = null;

            resSysDiskInfo = sysDiskInfo;
        }
        else
        {
            Logger.Debug(StringResources.eco(1379941331) + sysDiskInfo.Device_id + StringResources.eco(1379941315));
            sysDiskInfo.IsSelectedCheck = false;
            // With no earlier entry, the disk and all its partitions start unticked, and ReFS
            // partitions are dropped just as in MergePartitions.
            sysDiskInfo.Partitions = new ObservableCollection<PartitionInfo>(sysDiskInfo.Partitions.Where(item => item.System_type != FileSystemType.REFS).Select(i =>
            {
                i.IsSelectedCheck = false;
                return i;
            }));
            resSysDiskInfo = sysDiskInfo;
        }

        return resSysDiskInfo;
    }

    /// <summary>
    /// 同步系统盘分区数据
    /// </summary>
    private ObservableCollection<PartitionInfo> MergePartitions(ObservableCollection<PartitionInfo> sysParitionInfos, ObservableCollection<PartitionInfo> diskParitionInfos) => new ObservableCollection<PartitionInfo>(sysParitionInfos.Where(item => item.System_type != FileSystemType.REFS).Select(i =>
    {
        // A partition whose Mount_point appears in the earlier list takes that entry's tick; any other
        // is set to false. The original objects are modified and reused, not copied.
        if (diskParitionInfos.Any(item => item.Mount_point == i.Mount_point))
        {
            i.IsSelectedCheck = diskParitionInfos.First(item => item.Mount_point == i.Mount_point).IsSelectedCheck;
            return i;
        }
        i.IsSelectedCheck = false;
        return i;
    }));

    /// <summary>
    /// 选中一个磁盘中的分区不需选中的状态信息，包括选中磁盘框UI数据同步
    /// </summary>
    private void OnDiskChecked(object parameter)
    {
        // A disk click cycles the tick: true becomes false, while false or null becomes true.
        // Every partition of the matching disk is set to the new value, so clicking a partly
        // ticked disk ticks everything.
        if (!(parameter is DiskInfo disk))
            return;
        if (isLoaded)
        {
            AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.FirstOperation, StringResources.eco(1379939226));
            isLoaded = false;
        }

        Logger.Info(string.Format(StringResources.eco(1379941372)
            , disk.Device_id, disk.IsSelectedCheck));
        // The disk is looked up again by Device_id. If it is not found, nothing changes, but the
        // estimate is still recomputed.
        var dickTemp = DiskPartitionInfoCollection.FirstOrDefault(i => i.Device_id == disk.Device_id);
        if (dickTemp != null)
        {
            if (disk.IsSelectedCheck == true)
            {
                Logger.Info(StringResources.eco(1379941262) + disk.Device_id);
                disk.IsSelectedCheck = false;
                foreach (var dickTempPartitionInfo in dickTemp.Partitions)
                {
                    dickTempPartitionInfo.IsSelectedCheck = false;
                }
            }
            else if (disk.IsSelectedCheck == null)
            {
                Logger.Info(StringResources.eco(1379941204) + disk.Device_id + StringResources.eco(1379941244));
                disk.IsSelectedCheck = true;
                foreach (var dickTempPartitionInfo in dickTemp.Partitions)
                {
                    dickTempPartitionInfo.IsSelectedCheck = true;
                }
            }
            else if (disk.IsSelectedCheck == false)
            {
                Logger.Info(StringResources.eco(1379941204) + disk.Device_id);
                disk.IsSelectedCheck = true;
                foreach (var dickTempPartitionInfo in dickTemp.Partitions)
                {
                    dickTempPartitionInfo.IsSelectedCheck = true;
                }
            }
        }

        UpdateEstimatedSize();
    }

    /// <summary>
    /// 选中磁盘中的某一个分区所需的数据同步
    /// </summary>
    private void OnDiskUnchecked(object parameter)
    {
        // Runs after a partition tick changes and recomputes the disk's state from its partitions.
        // The result is written to the collection entry, not to the passed object.
        if (!(parameter is DiskInfo disk))
            return;
        if (isLoaded)
        {
            AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.FirstOperation, StringResources.eco(1379939226));
            isLoaded = false;
        }

        Logger.Info(StringResources.eco(1379941136) + disk.Device_id);
        var dickTemp = DiskPartitionInfoCollection.FirstOrDefault(i => i.Device_id == disk.Device_id);
        if (dickTemp != null)
        {
            var dickTempCount = dickTemp.Partitions.Count();
            var dickTempCheckCount = dickTemp.Partitions.Count(i => i.IsSelectedCheck == true);
            Logger.Info(string.Format(StringResources.eco(1379941155), disk.Device_id, dickTempCount, dickTempCheckCount));
            // Example with 3 partitions: 0 ticked gives false, 3 gives true, and 1 or 2 give null.
            // A disk with no partitions takes the first branch and becomes false.
            if (dickTempCheckCount == 0)
            {
                Logger.Info(StringResources.eco(1379941619) + disk.Device_id + StringResources.eco(1379941525));
                dickTemp.IsSelectedCheck = false;
            }
            else if (dickTempCount == dickTempCheckCount)
            {
                Logger.Info(StringResources.eco(1379941564) + disk.Device_id + StringResources.eco(1379941445));
                dickTemp.IsSelectedCheck = true;
            }
            else
            {
                Logger.Info(StringResources.eco(1379941486) + disk.Device_id + StringResources.eco(1379941430));
                dickTemp.IsSelectedCheck = null;
            }
        }

        UpdateEstimatedSize();
    }

    /// <summary>
    /// 计算备份任务的大小
    /// </summary>
    private void UpdateEstimatedSize()
    {
        var size = true;
        Logger.Info(StringResources.eco(1379941829));
        long diskEstimatedSize = 0;
        int count = 0;
        foreach (var diskTemp in DiskPartitionInfoCollection)
        {
            foreach (var PartitionInfo in diskTemp.Partitions)
            {
                // size is true, so only partitions ticked true count; null-ticked partitions add
                // nothing.
                if (PartitionInfo.IsSelectedCheck == size)
                {
                    count++;
                    // NTFS or exFAT partitions that are unencrypted, or unlocked and not
                    // Is_used_disk_id, add only Used_size. All others add Total_size. Example: an
                    // unencrypted NTFS partition with 40 GB used of 100 GB adds 40 GB, while a
                    // locked one adds 100 GB.
                    if (PartitionInfo.System_type == FileSystemType.NTFS || PartitionInfo.System_type == FileSystemType.exFAT)
                    {
                        if (PartitionInfo.Bitlocker_status == BitLockerStatus.NotEncrypted || (PartitionInfo.Bitlocker_status == BitLockerStatus.Unlock && !PartitionInfo.Is_used_disk_id))
                        {
                            diskEstimatedSize += (long)PartitionInfo.Used_size;
                            Logger.Debug(StringResources.eco(1379938715) + PartitionInfo.Mount_point + StringResources.eco(1379941870) + UnitFormatter.FormatSize((long)PartitionInfo.Used_size, 0, SizeUnit.Byte, true));
                            continue;
                        }
                    }
                    diskEstimatedSize += (long)PartitionInfo.Total_size;
                    Logger.Debug(string.Format(StringResources.eco(1379941815), PartitionInfo.Mount_point, PartitionInfo.System_type, UnitFormatter.FormatSize((long)PartitionInfo.Total_size, 0, SizeUnit.Byte, true)));
                }
            }
        }

        Logger.Info(string.Format(StringResources.eco(1379941702), count, UnitFormatter.FormatSize(diskEstimatedSize, 0, SizeUnit.Byte, true)));
        // The sum is assigned once at the end, so the property only ever sees the finished total.
        DiskEstimatedSize = diskEstimatedSize;
    }

    /// <summary>
    /// 磁盘备份-选择备份路径
    /// </summary>
    private void SelectBackupFolder()
    {
        try
        {
            if (isLoaded)
            {
                AppLogger2.LogEvent(UsageEventType.BackupCreate, UiEventType.FirstOperation, StringResources.eco(1379939795));
                isLoaded = false;
            }
            AppLogger3.LogInfo(StringResources.eco(1379941641));
            // The using block disposes the dialog whether or not a folder is chosen.
            using (var btrfbd = new FolderBrowserDialog())
            {
                btrfbd.Description = Localizer.Translate(StringResources.eco(1379939818));
                btrfbd.ShowNewFolderButton = true;
                if (btrfbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var selectPath = btrfbd.SelectedPath;
                    AppLogger3.LogInfo(StringResources.eco(1379942111) + selectPath);
                    // An invalid path returns here, leaving the previous destination unchanged.
                    if (!ValidateDestinationPath(selectPath))
                    {
                        AppLogger3.LogWarn(StringResources.eco(1379942115) + selectPath);
                        return;
                    }

                    // A destination on one of the disks being backed up is kept only if the user
                    // confirms the warning.
                    if (!IsDestinationOutsideSourceDisks(DiskPartitionInfoCollection, selectPath))
                    {
                        AppLogger3.LogWarn(StringResources.eco(1379939744) + selectPath);
                        if (!DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379939656)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Warning))
                        {
                            AppLogger3.LogInfo(StringResources.eco(1379942045));
                            return;
                        }
                    }

                    DiskBackupBaseFolder = selectPath;
                    // The storage location is the chosen folder plus DiskBackupName, or a
                    // generated default when that name is empty. For example, folder P and name
                    // "Sys" give P\Sys.
                    string folder = System.IO.Path.Combine(DiskBackupBaseFolder, string.IsNullOrEmpty(DiskBackupName) ? BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName) : DiskBackupName);
                    DiskbackupStorageLocation = folder;
                    AppLogger3.LogInfo(StringResources.eco(1379941971) + DiskbackupStorageLocation);
                }
                else
                {
                    AppLogger3.LogInfo(StringResources.eco(1379941987));
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; no dialog is shown.
            AppLogger3.LogError(StringResources.eco(1379941951) + ex.Message);
        }
    }

    /// <summary>
    /// 填充输出
    /// </summary>
    /// <param name="diskInfos">磁盘基础信息</param>
    /// <param name="storageAddress">备份存储位置</param>
    /// <param name="guid">会话guid</param>
    /// <param name="subTaskGuid">子任务guid</param>
    private string BuildDiskBackupMessage(ObservableCollection<DiskInfo> diskInfos, string storageAddress, string guid, string subTaskGuid)
    {
        // Null or empty input returns an empty string instead of a message.
        if (diskInfos == null || diskInfos.Any() != true) return string.Empty;
        // 填充备份的磁盘信息
        var PipeMsgSendInfo = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>()
        {
            Request_cmd = 1,
            Control_cmd = ControlCommand.Start,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true
        };

        // 填充备份信息
        var DiskBackUpPipeMsgSendInfo = new DiskBackUpPipeMsgSendInfo()
        {
            Backup_type = BackupType.Disk,
            Backup_attr = BackUpAttr.FullBackUp,
            Backup_time = 0,
            Compress_level = 4,
            Base_backup_file_path = string.Empty,
            Backup_file_path = storageAddress,
            Session_guid = guid,
            Backup_guid = subTaskGuid,
            File_spilt_size = (long)Math.Min(GetFileSplitSize(storageAddress), long.MaxValue)
        };

        // Disks ticked true or partly ticked (null) are included and only false ones are left out.
        // Each is mapped by CreateBackDiskInfo.
        DiskBackUpPipeMsgSendInfo.Disk_infos = diskInfos.Where(item => item.IsSelectedCheck != false).Select(CreateBackDiskInfo).ToList();

        // Data_size is the UTF-8 byte count of the payload serialized on its own; the envelope is
        // then serialized with the payload nested inside it. Example: a 1,200-character ASCII
        // payload gives a Data_size of 1200.
        var jsonData = SerializableHelper.SerializeJsonCaseName(DiskBackUpPipeMsgSendInfo);
        PipeMsgSendInfo.Data_size = Encoding.UTF8.GetByteCount(jsonData);
        PipeMsgSendInfo.Data = DiskBackUpPipeMsgSendInfo;
        return SerializableHelper.SerializeJsonCaseName(PipeMsgSendInfo);
    }
    #endregion
}
