/*
 * Backs the file-backup setup screen's view model, turning the user's source list, destination
 * path and schedule fields into validated settings and engine requests. Sources are filtered and
 * de-duplicated before they go into a pipe message. Their sizes are computed in the background by
 * a context object that holds a snapshot of the list, and the summary text is rebuilt from those
 * sizes. The destination is checked in steps: path syntax and drive readiness, then free space
 * with a fixed reserve, then whether it sits on a listed disk. Pre-check counters are shared
 * fields that pile up until they are reported once and then cleared by the reset method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    /// <summary>
    /// Keeps list order and duplicates and drops only entries whose FullPath is null, empty or
    /// whitespace.
    /// </summary>
    internal List<FileBackupSource> GetValidBackupSources()
    {
        return FileBackupSources.Where((FileBackupSource item) => !string.IsNullOrWhiteSpace(item.FullPath)).ToList();
    }

    /// <summary>
    /// Builds the request for a single backup file. Both path lists drop blank paths and collapse
    /// case-insensitive duplicates in first-seen order, so "C:\A" and "c:\a" become one entry.
    /// </summary>
    private FileBackUpPipeMsgSendInfo CreateBackUpPipeMessage(string backupTargetFilePath, string backupTaskId, string sessionId)
    {
        return new FileBackUpPipeMsgSendInfo
        {
            Backup_guid = backupTaskId,
            Session_guid = sessionId,
            Backup_file_paths = new List<string> { backupTargetFilePath },
            Source_paths = new List<List<string>> { GetDistinctSourcePaths() },
            Selected_source_paths = FileBackupSources.Select((FileBackupSource item) => item.FullPath).Where((string item) => !string.IsNullOrWhiteSpace(item)).Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList(),
            Compression_level = 4,
            Use_multi_thread = true
        };
    }

    /// <summary>
    /// Gives the same result as the Selected_source_paths query: blanks are skipped and later
    /// case-insensitive repeats removed, with first-seen order kept.
    /// </summary>
    private List<string> GetDistinctSourcePaths()
    {
        List<string> list = new List<string>();
        foreach (FileBackupSource fileBackupSource in FileBackupSources)
        {
            string fullPath;
            if (!string.IsNullOrWhiteSpace(fullPath = fileBackupSource.FullPath))
            {
                list.Add(fullPath);
            }
        }
        return list.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Returns true only when SystemDiskInfo is present and one of its mounted partitions resolves
    /// to the same disk path as the root of FileBackupStorageLocation; a null disk info or
    /// partition list gives false.
    /// </summary>
    private bool IsStorageOffSystemDisk()
    {
        bool result = true;
        // GetPathRoot returns null for a null path, so the coalesce passes an empty string to the
        // comparison.
        string targetDrive = Path.GetPathRoot(FileBackupStorageLocation) ?? string.Empty;
        if (SystemDiskInfo == null)
        {
            return false;
        }
        ObservableCollection<PartitionInfo> partitions = SystemDiskInfo.Partitions;
        // Partitions with an empty mount point, or one equal to the excluded resource value, are
        // skipped before the disk-path comparison.
        if (partitions != null && partitions.Any((PartitionInfo p) => !string.IsNullOrEmpty(p.Mount_point) && p.Mount_point != StringResources.Get(1379995105) && CoreLoggerHelper.COM_IsSameDiskPath(targetDrive, p.Mount_point)))
        {
            return result;
        }
        return false;
    }

    /// <summary>
    /// Persists the schedule for the given task and blocks until the data-access call finishes.
    /// </summary>
    private void SavePlanSettings(long backupTaskId)
    {
        // Each numeric field falls back to 1 when it is blank or fails to parse; for example a
        // timing value of "abc" is saved as 1.
        long result = 1L;
        if (!string.IsNullOrWhiteSpace(FileBackupPlanTimingValue) && long.TryParse(FileBackupPlanTimingValue, out long parsedTiming))
        {
            result = parsedTiming;
        }
        int result2 = 1;
        if (!string.IsNullOrWhiteSpace(FileBackupPlanBehaviorCount) && int.TryParse(FileBackupPlanBehaviorCount, out int parsedBehavior))
        {
            result2 = parsedBehavior;
        }
        int result3 = 1;
        if (!string.IsNullOrWhiteSpace(FileBackupPlanCleanRetainCount) && int.TryParse(FileBackupPlanCleanRetainCount, out int parsedRetain))
        {
            result3 = parsedRetain;
        }
        TaskExecutePlanInfo taskExecutePlanInfo = new TaskExecutePlanInfo
        {
            TaskId = backupTaskId,
            PlanType = (int)FileBackupPlanType,
            CreateTime = TimeConverter.GetNativeTimestampFromDateTime(DateTime.UtcNow),
            IsDeleted = false,
            IsOpenAutoClean = FileBackupPlanAutoClean,
            CleanRetainMaxCount = result3
        };
        // Only plan types 1 and 2 get extra fields; any other type is saved with just the common
        // fields set above.
        switch (taskExecutePlanInfo.PlanType)
        {
            case 1:
                taskExecutePlanInfo.TimedPlanTime = result;
                taskExecutePlanInfo.TimedTimeType = FileBackupPlanTimingUnit;
                break;
            case 2:
                taskExecutePlanInfo.BehavePlanCount = result2;
                // For behaviour plans the current registry reading is stored with the count as its
                // starting point.
                taskExecutePlanInfo.CreatedWindowsStartCount = RegistryReader.ReadVersionFromRegistry();
                break;
        }
        // ConfigureAwait(false) lets the awaited work continue off the calling thread while
        // GetResult blocks this one.
        BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(taskExecutePlanInfo).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
            .GetResult();
    }

    /// <summary>
    /// Checks the schedule type first, then the auto-clean retain count, and shows one warning
    /// dialog with whichever validator message was set last, or a default resource text if none was
    /// set.
    /// </summary>
    private bool ValidatePlanSettings()
    {
        string message = null;
        bool num;
        // A Timing plan whose value fails validation does not match the Behavior branch either, so
        // it ends in the final else and becomes false.
        if (FileBackupPlanType == FileBackupPlanType.NotAuto
            || (FileBackupPlanType == FileBackupPlanType.Timing && PlanValidator.TryValidate(FileBackupPlanTimingValue, FileBackupPlanTimingUnit, out long _, out message)))
        {
            num = true;
        }
        else if (FileBackupPlanType == FileBackupPlanType.Behavior)
        {
            num = PlanValidator.TryValidate(FileBackupPlanBehaviorCount, out int _, out message);
        }
        else
        {
            num = false;
        }
        // The retain-count check runs only when the schedule passed, so its message replaces the
        // schedule message only in that case.
        if (!num || !PlanValidator.TryValidate(FileBackupPlanAutoClean, FileBackupPlanCleanRetainCount, out int _, out message))
        {
            DialogService.ShowConfirmDialog(Localizer.GetLanguageStr(message ?? StringResources.Get(1379994500)), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each pre-check type bumps its own shared counter; types not listed here are ignored and
    /// change nothing.
    /// </summary>
    private void IncrementCounter(LoadMode preCheckType)
    {
        switch (preCheckType)
        {
            case LoadMode.RegisteredErrorType:
                pendingCount++;
                LogOnce(StringResources.Get(1379926140));
                break;
            case LoadMode.RegisteredWarningType:
                failureCount++;
                LogOnce(StringResources.Get(1379926126));
                break;
            case LoadMode.AutoIgnoredType:
                progressPercent++;
                LogOnce(StringResources.Get(1380023067));
                break;
        }
    }

    /// <summary>
    /// Logs only while isLoaded is true and then clears it, so among several counted events only
    /// the first one is sent to the usage log.
    /// </summary>
    private void LogOnce(string eventName)
    {
        if (!isLoaded)
        {
            return;
        }
        AppLogger2.LogEvent(UsageEventType.FileBackup, UiEventType.PreCheck, eventName);
        isLoaded = false;
    }

    /// <summary>
    /// Runs only for the Files view and only once until ResetStatistics clears isDiskSelected
    /// again.
    /// </summary>
    private void ReportFileBackupStatistics()
    {
        if (ViewType != BackupType.Files)
        {
            return;
        }
        if (isDiskSelected)
        {
            return;
        }
        // Total of the three counters; the item-count event is skipped when it is zero.
        int num = pendingCount + failureCount + progressPercent;
        if (StatusFormatter.AcceptAll(pendingCount, failureCount, progressPercent))
        {
            BackupEventLogger.LogThreeCounts(pendingCount, failureCount, progressPercent);
        }
        if (num > 0)
        {
            BackupEventLogger.LogItemCount(num, addErrors);
        }
        isDiskSelected = true;
    }

    /// <summary>
    /// Clears the counters, the collected errors and the once-only report guard, so the next report
    /// starts from zero.
    /// </summary>
    private void ResetStatistics()
    {
        pendingCount = 0;
        failureCount = 0;
        progressPercent = 0;
        addErrors.Clear();
        isDiskSelected = false;
    }

    /// <summary>
    /// While any source is still loading the summary says it is calculating; otherwise it shows the
    /// formatted sum of all sizes, or the empty-list text when there are no sources.
    /// </summary>
    private void UpdateSourceSummary()
    {
        if (FileBackupSources.Any((FileBackupSource p) => p.IsCalculating))
        {
            FileBackupSourceSummary = Localizer.GetLanguageStr("BACK_UP_CALCULATING");
        }
        else
        {
            FileBackupSourceSummary = ((FileBackupSources.Count != 0) ? string.Format(Localizer.GetLanguageStr("FILE_BACKUP_SOURCE_SEL"), FormatByteSize(FileBackupSources.Sum((FileBackupSource item) => item.SizeBytes))) : Localizer.GetLanguageStr("FILE_BACKUP_SOURCE_EMPTY"));
        }
        // Both properties are raised because the calculating flag is read from the same loading
        // state.
        RaisePropertyChanged("FileBackupSourceSummary");
        RaisePropertyChanged("IsFileBackupSourceCalculating");
    }

    /// <summary>
    /// Walks a directory tree with an explicit stack rather than recursion. Any cancellation check
    /// returns 0 instead of a partial total.
    /// </summary>
    private static long CalculateSizeInBytes(string fullPath, bool isDirectory, CancellationToken token)
    {
        try
        {
            if (token.IsCancellationRequested)
            {
                return 0L;
            }
            if (!isDirectory)
            {
                // A single file's size is its length; a missing or unreadable file falls through
                // to the outer catches and yields 0.
                return new FileInfo(fullPath).Length;
            }
            long num = 0L;
            Stack<string> stack = new Stack<string>();
            stack.Push(fullPath);
            while (stack.Count > 0)
            {
                if (token.IsCancellationRequested)
                {
                    return 0L;
                }
                string path = stack.Pop();
                // An IO or access error while listing one folder abandons that folder; its
                // subfolders are not pushed if the error came during file listing.
                try
                {
                    IEnumerable<string> files = Directory.EnumerateFiles(path);
                    foreach (string path2 in files)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return 0L;
                        }
                        try
                        {
                            // An unreadable file is skipped, so for example a folder holding a 4
                            // KB file and a locked file totals 4 KB.
                            num += new FileInfo(path2).Length;
                        }
                        catch (IOException)
                        {
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }
                    files = Directory.EnumerateDirectories(path);
                    foreach (string item in files)
                    {
                        stack.Push(item);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return num;
        }
        catch (OperationCanceledException)
        {
            return 0L;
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
    /// Snapshots the current sources so later list edits do not affect this run, then starts each
    /// source's size task before handing the set to a background worker.
    /// </summary>
    private void StartSizeCalculation(long version)
    {
        SizeCalculationContext context = new SizeCalculationContext();
        context.TaskId = version;
        context.Sources = FileBackupSources.ToArray();
        context.SizeTasks = context.Sources.Select((FileBackupSource item) => item.GetCalculationTask()).ToArray();
        // With no sources there is nothing to await, so no background work is queued.
        if (context.SizeTasks.Length == 0)
        {
            return;
        }
        Task.Run(new Func<Task>(context.UpdateTaskLogSizesAsync));
    }

    /// <summary>
    /// Paths longer than 20 characters keep their first and last 9 characters around "**", giving
    /// exactly 20; a 30-character path loses its middle 12.
    /// </summary>
    private static string ShortenPathForDisplay(string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath) || fullPath.Length <= 20)
        {
            return fullPath;
        }
        return fullPath.Substring(0, 9) + "**" + fullPath.Substring(fullPath.Length - 9);
    }

    /// <summary>
    /// Divides by 1024 until the value is below 1024 or the unit reaches TB, with at most two
    /// decimals: 1536 gives "1.5 KB", and 2048 TB stays "2048 TB".
    /// </summary>
    private static string FormatByteSize(long bytes)
    {
        if (bytes < 1024)
        {
            return bytes + " B";
        }
        string[] array = new string[4] { "KB", "MB", "GB", "TB" };
        double num = bytes;
        int num2 = -1;
        do
        {
            num /= 1024.0;
            num2++;
        }
        while (num >= 1024.0 && num2 < array.Length - 1);
        return $"{num:0.##} {array[num2]}";
    }

    /// <summary>
    /// Reads free space from the drive that holds sourcePath and requires the needed size plus a
    /// fixed reserve; every failure path shows a dialog or logs and returns false.
    /// </summary>
    private bool CheckDiskSpace(double requiredSize, string sourcePath)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                AppLogger3.LogError("检查备份可行性失败: 源路径为空");
                return false;
            }
            string pathRoot = Path.GetPathRoot(sourcePath);
            if (string.IsNullOrEmpty(pathRoot))
            {
                AppLogger3.LogError("检查备份可行性失败: 无法获取源路径根目录 - " + sourcePath);
                return false;
            }
            DriveInfo driveInfo = new DriveInfo(pathRoot);
            if (!driveInfo.IsReady)
            {
                AppLogger3.LogWarn("驱动器未就绪: " + pathRoot);
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_SPACE_PROMPT_SOURCEDRIVE_NOTREADY"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            long availableFreeSpace = driveInfo.AvailableFreeSpace;
            // The double size is truncated toward zero when cast to long.
            long requiredBytes = (long)requiredSize;
            // 10 GiB (10 × 1024³ bytes) kept free on top of the required size.
            long reserveBytes = 10737418240L;
            AppLogger3.LogInfo("存储空间检查 - 可用空间: " + FormatSize(availableFreeSpace) + ", 源文件大小: " + FormatSize(requiredBytes) + ", 预留空间: " + FormatSize(reserveBytes));
            // With 50 GiB free and 45 GiB required, 45 + 10 = 55 exceeds 50, so the check fails
            // and the space warning is shown.
            bool hasSpace = requiredBytes + reserveBytes <= availableFreeSpace;
            if (!hasSpace)
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_SPACE_PROMPT_NEW"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                AppLogger3.LogWarn("可用空间不足: 需要 " + sourcePath + ", 源文件大小: " + FormatSize(requiredBytes) + ", 可用 " + FormatSize(availableFreeSpace));
            }
            return hasSpace;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("检查备份可行性异常: " + ex.Message);
            DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_UNKNOWN_ERROR"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
            return false;
        }
    }

    /// <summary>
    /// Checks run in order: not blank, rooted, no invalid characters, drive-letter root, drive
    /// ready. The first failure shows its own dialog and returns false.
    /// </summary>
    private bool ValidateDestinationPath(string pathString)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(pathString))
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_SPACE_PROMPT_PATH"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            if (!Path.IsPathRooted(pathString))
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr(StringResources.Get(1379926863)), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            char[] invalidPathChars = Path.GetInvalidPathChars();
            bool flag = pathString.Any((char c) => invalidPathChars.Contains(c));
            if (flag)
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr(StringResources.Get(1379926894)), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            string pathRoot = Path.GetPathRoot(pathString);
            if (string.IsNullOrEmpty(pathRoot))
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("Storage_Driv_partition_Failed"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            // Roots starting with a backslash, such as UNC share roots, are rejected as
            // unsupported storage.
            if (pathRoot.StartsWith("\\"))
            {
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("Storage_Driv_Not_Supported"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            // DriveInfo can throw for a root it cannot map to a drive, so that case gets its own
            // "not matched" dialog instead of the general error.
            try
            {
                if (!new DriveInfo(pathRoot).IsReady)
                {
                    DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_SPACE_PROMPT_SOURCEDRIVE_NOTREADY"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger3.LogError("路径验证异常: " + ex.Message);
                DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("Storage_Driv_Not_Matched"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.Get(1379927205) + ex.Message);
            DialogService.ShowConfirmDialog(Localizer.GetLanguageStr("BACK_UP_UNKNOWN_ERROR"), Localizer.GetLanguageStr("PROMPT"), null, MessageLevel.Warning);
            return false;
        }
    }

    /// <summary>
    /// Returns false when the target's drive letter equals a mount point on any listed disk; a null
    /// or empty collection or an empty path gives true.
    /// </summary>
    private bool IsDestinationOutsideSourceDisks(ObservableCollection<DiskInfo> diskInfoCollection, string targetPath)
    {
        if (diskInfoCollection != null && diskInfoCollection.Any() && !string.IsNullOrEmpty(targetPath))
        {
            char[] trimChars = new char[2] { ':', '\\' };
            // Reduces "D:\backup" to "D" so it can be compared with a mount point like "D:" once
            // its colon is trimmed; the comparison is exact and case-sensitive.
            string targetDriveLabelWithoutColon = Path.GetPathRoot(targetPath).TrimEnd(trimChars);
            foreach (DiskInfo item in from d in diskInfoCollection
                                      where d != null
                                      select d)
            {
                foreach (PartitionInfo item2 in from p in item.Partitions
                                                where !string.IsNullOrEmpty(p.Mount_point) && p.Mount_point != StringResources.Get(1379995105)
                                                select p)
                {
                    if (!string.IsNullOrEmpty(item2.Mount_point) && item2.Mount_point != StringResources.Get(1379995105) && item2.Mount_point.TrimEnd(':') == targetDriveLabelWithoutColon)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Converts the disks and their mounted partitions into backup-content records and serializes
    /// them to JSON, returning an empty string for null or empty input or on any error.
    /// </summary>
    private string SerializeDiskSelection(ObservableCollection<DiskInfo> partitionInfoCollection)
    {
        try
        {
            if (partitionInfoCollection == null || !partitionInfoCollection.Any())
            {
                return string.Empty;
            }
            List<BackupContentDiskInfo> partitionInfo = new List<BackupContentDiskInfo>();
            IEnumerable<DiskInfo> enumerable = from d in partitionInfoCollection
                                               where d != null
                                               select d;
            foreach (DiskInfo item in enumerable)
            {
                BackupContentDiskInfo backupContentDiskInfo = new BackupContentDiskInfo
                {
                    Device_ID = item.Device_id,
                    Dpt_Type = item.Dpt_type,
                    Name = item.Name,
                    Total_Size = item.Total_size
                };
                List<BackupContentPartitionInfo> list = new List<BackupContentPartitionInfo>();
                // Only partitions with a usable mount point are recorded, so a disk may be written
                // with an empty partition list.
                IEnumerable<PartitionInfo> enumerable2 = from p in item.Partitions
                                                         where !string.IsNullOrEmpty(p.Mount_point) && p.Mount_point != StringResources.Get(1379995105)
                                                         select p;
                foreach (PartitionInfo item2 in enumerable2)
                {
                    BackupContentPartitionInfo item3 = new BackupContentPartitionInfo
                    {
                        Index = item2.Index,
                        Mount_Point = item2.Mount_point,
                        Name = item2.Name,
                        Used_Size = item2.Used_size,
                        Part_Offset = item2.Disk_offset,
                        Total_Size = item2.Total_size
                    };
                    list.Add(item3);
                }
                backupContentDiskInfo.Partition_Info = list;
                partitionInfo.Add(backupContentDiskInfo);
            }
            return SerializableHelper.SerializeJson(partitionInfo);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("序列化忽略路径JSON失败: " + ex.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the disk list from PipeClient, keeping the check state of disks not seen before
    /// and unchecking any disk whose Device_id matches a previous one, then recomputes the
    /// estimated size.
    /// </summary>
    private void RefreshDiskPartitionInfo()
    {
        Logger.Info(string.Format("开始更新磁盘分区信息，当前磁盘数: {0}", PipeClient.GetInstance().CloneDisks()?.Count ?? 0));
        ObservableCollection<DiskInfo> diskInfoCollection = DiskPartitionInfoCollection;
        // The previous disks and partitions are captured before the collection is replaced; the
        // partition snapshot is used only for the log line.
        List<DiskInfo> old_disks = diskInfoCollection?.Where((DiskInfo d) => d != null).ToList() ?? new List<DiskInfo>();
        ObservableCollection<DiskInfo> diskInfoCollection2 = DiskPartitionInfoCollection;
        List<PartitionInfo> old_partitions = diskInfoCollection2?.SelectMany((DiskInfo d) => d.Partitions).Where((PartitionInfo p) => !string.IsNullOrEmpty(p.Mount_point) && p.Mount_point != StringResources.Get(1379995105)).ToList() ?? new List<PartitionInfo>();
        Logger.Info($"保存旧状态 - 磁盘数: {old_disks.Count}, 分区数: {old_partitions.Count}");
        DiskPartitionInfoCollection = new ObservableCollection<DiskInfo>((from p in PipeClient.GetInstance().CloneDisks() ?? new List<DiskInfo>()
                                                                          where p != null
                                                                          select p).Select(delegate (DiskInfo disk)
                                                                          {
                                                                              // True when a previous disk has the same non-empty
                                                                              // Device_id, compared case-insensitively, so disks
                                                                              // already in the list are returned unchanged.
                                                                              if (!old_disks.All((DiskInfo m) => !StringComparer.OrdinalIgnoreCase.Equals(m.Device_id, disk.Device_id) || string.IsNullOrEmpty(m.Device_id)))
                                                                              {
                                                                                  Logger.Info("磁盘 " + (disk.Device_id ?? "null") + " 的设备 ID 与路径信息匹配，保持原状态");
                                                                                  return disk;
                                                                              }
                                                                              Logger.Info("磁盘 " + (disk.Device_id ?? "null") + " 的设备 ID 与路径信息不匹配，重置状态");
                                                                              // The disk object from the service is changed in
                                                                              // place before it is added to the new collection.
                                                                              disk.IsSelectedCheck = false;
                                                                              return disk;
                                                                          }));
        UpdateEstimatedSize();
    }

    /// <summary>
    /// Builds the engine's disk description with the backup type fixed to Disk.
    /// </summary>
    private BackDiskInfo CreateBackDiskInfo(DiskInfo diskInfo)
    {
        return BuildBackDiskInfo(diskInfo, BackupType.Disk);
    }

    private sealed partial class SizeCalculationContext
    {
        /// <summary>
        /// One size task per snapshot entry, in the same order as Sources.
        /// </summary>
        public Task<long>[] SizeTasks;

        /// <summary>
        /// The version number passed to StartSizeCalculation, carried with the snapshot.
        /// </summary>
        public long TaskId;

        public FileBackupSource[] Sources;
    }
}
