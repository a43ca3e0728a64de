/*
 * Builds backup tasks from the creation screen, either for checked disk partitions or for a list
 * of chosen files and folders. Each create path runs a fixed chain of guards (required inputs, a
 * user confirmation, CheckRegistration, ValidateDestinationPath, CheckDiskSpace) and stops at the
 * first one that fails. It then stores a BackupTask, waits for its id, stores the disk or file
 * sub-record keyed by that id, and sends a FromCreateBackup message to the task list. Sources
 * enter through AddSources, and each one starts a background size task whose result flows back
 * into the source and then into UpdateSourceSummary. selectedSources tracks sources with size work
 * in flight and is touched only under sourcesLock, because size tasks and their continuations run
 * on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

/// <summary>
/// 新建或历史备份
/// </summary>
public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    #region private methods

    /// <summary>
    /// 新建磁盘备份任务
    /// </summary>
    private void CreateDiskBackup()
    {
        // The outer handler only logs. Failures in the validation steps never reach the user as a
        // dialog, while failures during creation are caught by the inner handler and shown.
        try
        {
            #region region 预估大小刷新的基础信息
            // The size-refresh usage event is reported once, on the first create attempt after
            // isLoaded was set, and the flag is then cleared so later attempts do not repeat it.
            if (isLoaded)
            {
                AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.DiskSizeRefresh, StringResources.eco(1379940852));
                isLoaded = false;
            }
            #endregion

            // Runs before any validation, so rejected attempts are also recorded with whether a
            // name was given, the partition collection and the pending plan text.
            BackupEventLogger.LogDiskBackupStatus(!string.IsNullOrEmpty(DiskBackupName), DiskPartitionInfoCollection, pendingBackupName);
            AppLogger3.LogInfo(StringResources.eco(1379942388));

            #region region 非空验证
            //验证备份保存路径不能为空
            if (string.IsNullOrEmpty(DiskbackupStorageLocation))
            {
                // An empty save path stops the attempt before the confirm dialog is shown; passing
                // null for the second button leaves the message with a single button.
                AppLogger3.LogError(StringResources.eco(1379942297));
                DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379939818)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
                return;
            }
            else if (DiskPartitionInfoCollection == null || DiskPartitionInfoCollection.All((a) => a.IsSelectedCheck == false))
            {
                // A null collection, or one in which no disk entry has IsChecked set, is rejected
                // the same way. This check is per disk, while the counts below are per child
                // partition.
                AppLogger3.LogError(StringResources.eco(1379942309));
                DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379939818)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
                return;
            }
            #endregion

            // The confirmation text is filled from three values: the selected child partitions
            // across all disks, the destination, and the default task name. For example, two disks
            // with 1 and 2 selected children give a count of 3.
            string planname = string.Format(Localizer.Translate(StringResources.eco(1379942256)),
                DiskPartitionInfoCollection.SelectMany(a => a.Partitions).Count(a => a.IsSelected),
                DiskbackupStorageLocation,
                BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName));
            // If the user declines, the method returns with nothing stored; only the outcome of
            // the confirm event is logged.
            if (!DialogService.ShowConfirmDialog(planname, Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Info))
            {
                AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.DiskBackupConfirm, StringResources.eco(1380031773));
                return;
            }
            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.DiskBackupConfirm, StringResources.eco(1380023432));

            // Registration is checked only after the user has confirmed, with
            // ActionSource.CreateDisk formatted into the tag. A false result ends the attempt.
            if (!CheckRegistration(string.Format(StringResources.eco(1380007575), ActionSource.CreateDisk)))
            {
                AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.ProcessCheck, StringResources.eco(1379993568));
                return;
            }
            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.ProcessCheck, StringResources.eco(1379993581));

            #region 验证路径
            // The destination is validated after registration. A false result ends the attempt,
            // and only a usage event is logged here.
            if (!ValidateDestinationPath(DiskbackupStorageLocation))
            {
                AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.StorageLocationCheck, StringResources.eco(1380004812));
                return;
            }
            #endregion

            #region 检查磁盘容量
            // The estimated disk size is checked against the destination. A false result from
            // CheckDiskSpace ends the method with no further message here.
            if (!CheckDiskSpace(DiskEstimatedSize, DiskbackupStorageLocation)) { return; }
            #endregion

            #region 增加到任务列表页面
            // From here on, any exception is logged and shown to the user with its message, after
            // which the method ends normally.
            try
            {
                // When DiskBackupName is empty, the default name stands in both as the folder seed
                // and as TaskName below. GenerateUniqueFolderName may still change the folder
                // name.
                string defaultname = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Disk, DiskBackupName);
                string folderName = GenerateUniqueFolderName(string.IsNullOrEmpty(DiskBackupName) ? defaultname : DiskBackupName, DiskbackupStorageLocation);
                string newBackupFolder = Path.Combine(DiskbackupStorageLocation, folderName);
                // The target is destination\folder\folder followed by a resource suffix; for
                // example, folder Backup1 under D:\B gives D:\B\Backup1\Backup1 plus that suffix.
                string targetFilePath = Path.Combine(newBackupFolder, folderName + StringResources.eco(1380054734));

                // The FileEnumeration.IsValidFilePath result for the target path gates creation. When it is
                // false, a message is shown and nothing is stored.
                if (!FileEnumeration.IsValidFilePath(targetFilePath))
                {
                    DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379940688)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
                    return;
                }

                if (!Directory.Exists(newBackupFolder))
                {
                    Directory.CreateDirectory(newBackupFolder);
                    AppLogger3.LogInfo(StringResources.eco(1379934975) + newBackupFolder);
                }

                // Two fresh GUIDs are created per task and passed, with the target path, into the
                // disk message. The resulting string is stored on the sub-record rather than sent
                // from here.
                string configValue = Guid.NewGuid().ToString();
                string configPath = Guid.NewGuid().ToString();
                string msgSendInfo = BuildDiskBackupMessage(DiskPartitionInfoCollection, targetFilePath, configPath, configValue);

                // Status and LastSuccessTime start at 0, and the current partition selection is
                // serialized into BackupDiskPartData on the task row.
                BackupTask task = new BackupTask()
                {
                    TaskName = string.IsNullOrEmpty(DiskBackupName) ? defaultname : DiskBackupName,
                    TaskType = BackupType.Disk,
                    TaskStatus = 0,
                    FileSavePath = DiskbackupStorageLocation,
                    LastSuccessTime = 0,
                    BackupDiskPartData = SerializeDiskSelection(DiskPartitionInfoCollection),
                    CreateTime = TimeConverter.GetNow(),
                    IsDeleted = 0
                };
                // Blocks until the insert returns the new id. The sub-record, the log entry, the
                // plan and the task-list message all need this id, so the task row must be created
                // first.
                long TaskId = BackupDataAccessHelper.Instance.CreateBackupTaskAsync(task)
                    .GetAwaiter()
                    .GetResult();

                //创建磁盘备份子任务增加数据信息
                var backupJobInfo = new BackupDiskOrPartInfo()
                {
                    TaskId = TaskId,
                    TotalItemSize = DiskEstimatedSize,//预估大小
                    TotalSelectCount = DiskPartitionInfoCollection.SelectMany(a => a.Partitions).Count(a => a.IsSelectedCheck == true),//选中分区数量
                    TargetDirPath = newBackupFolder,
                    BackupMsgSendInfo = msgSendInfo,
                };

                // Keyed by the new TaskId. Its selection count uses IsSelectedLastStatus, and it
                // waits synchronously so the record exists before the log entry and the
                // notification.
                BackupDataAccessHelper.Instance.CreateOrUpdateDiskTaskInfoAsync(backupJobInfo)
                    .GetAwaiter().GetResult();

                AppLogger3.LogInfo(string.Format(StringResources.eco(1379940727), TaskId));

                // DiskEstimatedSize is cast to long, which drops any fraction; for example, 1536.7
                // is logged as 1536.
                BackupLogManager.Instance.AddCreateBackupLog(TaskId, targetFilePath, (long)DiskEstimatedSize);

                #region 读取执行计划模板配置

                // pendingBackupName holds the plan JSON set in EditBackupPlan. If it is empty, no
                // plan is saved. If it deserializes to null, the task stays without a plan;
                // otherwise the plan's TaskId is replaced with the new id.
                if (!string.IsNullOrEmpty(pendingBackupName))
                {
                    TaskExecutePlanInfo peadp = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(pendingBackupName);
                    if (peadp != null)
                    {
                        peadp.TaskId = TaskId;
                        BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(peadp)
                            .ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }

                #endregion

                // The task list is notified only after every record has been written, so the id it
                // receives already refers to stored data.
                Messenger.Default.Send(new BackupSystemParamer() { InvokeType = BackupSystemInvokeType.FromCreateBackup, Task_ID = TaskId }, MsgType.BackupTaskList);
                BackupEventLogger.LogPartitionsSummary(DiskBackupName, DiskPartitionInfoCollection);
            }
            catch (Exception ex)
            {
                // The dialog text is the localized error plus a separator and the exception
                // message.
                AppLogger3.LogError(StringResources.eco(1379940636) + ex.Message);
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380056258)) + StringResources.eco(1380052337) + ex.Message, Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            }

            #endregion

        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1379940636) + ex.Message);
        }
    }

    /// <summary>
    /// 编辑备份计划
    /// </summary>
    private void EditBackupPlan()
    {
        try
        {
            AppLogger3.LogInfo(StringResources.eco(1379942252));
            // On confirm, the dialog's ResultData is formatted into pendingBackupName, replacing
            // any earlier plan. On cancel, the previous value is kept. Exceptions are only logged.
            CommonDialogResult result = DialogService.ShowCommonDialog(-1L, true);
            if (result.DialogResult)
            {
                pendingBackupName = string.Format(StringResources.eco(1380007575), result.ResultData);
                AppLogger3.LogInfo(StringResources.eco(1379942202));
            }
            else
            {
                AppLogger3.LogInfo(StringResources.eco(1379926215));
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1379926160) + ex.Message);
        }
    }

    /// <summary>
    /// Null is ignored. BeginCalculation hands out a version and a cancellation token, the source
    /// is added to selectedSources at most once under the lock, and then the size is computed on
    /// the pool and the task is handed to the source.
    /// </summary>
    private void StartSizeCalculation(FileBackupSource source)
    {
        if (source == null)
        {
            return;
        }
        CancellationToken cancelToken;
        int version = source.BeginCalculation(out cancelToken);
        lock (sourcesLock)
        {
            if (!selectedSources.Contains(source))
            {
                selectedSources.Add(source);
            }
        }
        // The token from BeginCalculation lets CancelCalculation stop this work.
        Task<long> sizeTask = Task.Run(() => CalculateSizeInBytes(source.FullPath, source.IsFolder, cancelToken));
        source.SetCalculationTask(sizeTask);
        // Only a successful result is stored, together with the version captured at start. After a
        // fault or a cancel, the source keeps its previous value. The summary is refreshed in
        // every case, on a pool thread rather than the UI thread.
        sizeTask.ContinueWith(t =>
        {
            if (!t.IsFaulted && !t.IsCanceled)
            {
                source.CompleteCalculation(version, t.Result);
            }
            UpdateSourceSummary();
        }, TaskScheduler.Default);
    }

    private void CancelSizeCalculations()
    {
        FileBackupSource[] sources;
        lock (sourcesLock)
        {
            // The list is copied under the lock and cancelled outside it, so CancelCalculation
            // never runs while sourcesLock is held.
            sources = selectedSources.ToArray();
        }
        foreach (FileBackupSource source in sources)
        {
            // Sources marked detached by CreateFileBackup belong to a stored task and are left
            // running.
            if (!source.IsDetached())
            {
                source.CancelCalculation();
            }
        }
        lock (sourcesLock)
        {
            // The list is cleared only after all cancel requests have been made, and the summary
            // is then recomputed.
            selectedSources.Clear();
        }
        UpdateSourceSummary();
    }

    #endregion private methods

    #region public methods
    /// <summary>
    /// 备份文件和文件夹目录拖入
    /// </summary>
    /// <param name="items"></param>
    /// <param name="loadMode"></param>
    public void AddSources(IEnumerable<string> items, LoadMode loadMode)
    {
        // Null or all-blank input returns without calling IncrementCounter. Otherwise it is called
        // once per call, not once per path.
        if (items == null) return;
        var targets = items.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
        if (targets.Count == 0) return;
        IncrementCounter(loadMode);
        foreach (var fullpath in targets)
        {
            // Each path is trimmed, so " C:\a " and "C:\a" count as the same source.
            string tempPath = fullpath.Trim();
            try
            {
                // Each missing path records PathNotExist and opens its own dialog, so three
                // missing paths mean three dialogs. The loop then goes on to the next path.
                if (!File.Exists(tempPath) && !Directory.Exists(tempPath))
                {
                    addErrors.Add(CopyErrorKind.PathNotExist);
                    DialogService.ShowConfirmDialog(string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(tempPath)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
                    continue;
                }

                // The duplicate check compares full paths ignoring case, so C:\Data\.\x and
                // c:\data\x match.
                string targetPath = Path.GetFullPath(tempPath);
                FileBackupSource se = FileBackupSources.FirstOrDefault(y => string.Equals(y.FullPath, targetPath, StringComparison.OrdinalIgnoreCase));
                if (se != null)
                {
                    // A duplicate folder restarts its size calculation and raises a property
                    // change, while a duplicate file does neither. Both are recorded as Duplicate
                    // and are not added again.
                    if (se.IsFolder)
                    {
                        StartSizeCalculation(se);
                        RaisePropertyChanged(StringResources.eco(1379926181));
                    }
                    addErrors.Add(CopyErrorKind.Duplicate);
                    continue;
                }

                // The source is added to the visible list before its size task starts.
                var pathSource = new FileBackupSource(targetPath);
                FileBackupSources.Add(pathSource);
                StartSizeCalculation(pathSource);
                AppLogger3.LogInfo(StringResources.eco(1379926109) + targetPath);
            }
            catch (UnauthorizedAccessException notAuth)
            {
                // Access errors are recorded as NoPermission and any other error as Unknown. Both
                // show the same dialog as a missing path, and the loop continues.
                addErrors.Add(CopyErrorKind.NoPermission);
                AppLogger3.LogWarn(StringResources.eco(1380027912) + tempPath + StringResources.eco(1380028375) + notAuth.Message);
                DialogService.ShowConfirmDialog(string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(tempPath)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            }
            catch (Exception ex)
            {
                addErrors.Add(CopyErrorKind.Unknown);
                AppLogger3.LogWarn(StringResources.eco(1380027912) + tempPath + StringResources.eco(1380028375) + ex.Message);
                DialogService.ShowConfirmDialog(string.Format(Localizer.Translate(StringResources.eco(1380028011)), Path.GetFileName(tempPath)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            }
        }

        // The summary is updated once after the whole batch instead of once per path.
        UpdateSourceSummary();
    }

    /// <summary>
    /// 增加备份文件或文件夹目录
    /// </summary>
    /// <param name="items"></param>
    public void AddSources(IEnumerable<string> items)
    {
        // Callers without a mode get LoadMode.IncludeFolder.
        AddSources(items, LoadMode.IncludeFolder);
    }

    #endregion public methods

    #region private methods

    /// <summary>
    /// 选择备份文件目录
    /// </summary>
    private void AddFilesFromDialog()
    {
        LogOnce(StringResources.eco(1379926140));

        // The dialog is disposed by using. It opens on the desktop, allows several files, and
        // accepts only existing files and paths.
        using (OpenFileDialog file = new OpenFileDialog())
        {
            file.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            file.Multiselect = true;   //选中多个文件
            file.CheckFileExists = true;
            file.CheckPathExists = true;
            //加入文件过滤器
            file.Filter = Localizer.Translate(StringResources.eco(1380028071));
            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // All chosen files are sent in one batch with LoadMode.Files.
                AddSources(file.FileNames, LoadMode.Files);
            }
        }
    }

    /// <summary>
    /// 通过明细里面的添加文件或文件夹
    /// </summary>
    private void AddFolderFromDialog()
    {
        LogOnce(StringResources.eco(1379926126));
        // No new-folder button is offered here, and the single chosen path is added with
        // LoadMode.Folder.
        using (FolderBrowserDialog dlg = new FolderBrowserDialog())
        {
            dlg.Description = Localizer.Translate(StringResources.eco(1380027975));
            dlg.ShowNewFolderButton = false;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AddSources(new[] { dlg.SelectedPath }, LoadMode.Folder);
            }
        }
    }

    /// <summary>
    /// 文件备份源转换为管道消息条目
    /// </summary>
    private static FileEntry ToPipeMsg(FileBackupSource source)
    {
        var entry = new FileEntry();
        entry.FullPath = source.FullPath;
        entry.IsFolder = source.IsFolder;
        return entry;
    }

    /// <summary>
    /// 选择文件备份目录
    /// </summary>
    private void SelectFileBackupFolder()
    {
        LogOnce(StringResources.eco(1379939795));

        using (FolderBrowserDialog dlg = new FolderBrowserDialog())
        {
            dlg.Description = Localizer.Translate(StringResources.eco(1379939818));
            dlg.ShowNewFolderButton = true;
            // The folder is stored only if it passes ValidateDestinationPath.
            // FileBackupStorageLocation is then derived from it by GetBackupTargetPath, so the two
            // values differ.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK && ValidateDestinationPath(dlg.SelectedPath))
            {
                FileBackupBaseFolder = dlg.SelectedPath;
                FileBackupStorageLocation = GetBackupTargetPath(BackupType.Files);
            }
        }
    }

    private void RemoveSource(object parameter)
    {
        // Any command parameter that is not a FileBackupSource is ignored, and nothing is removed
        // unless the user confirms.
        FileBackupSource pathInstance = parameter as FileBackupSource;
        if (pathInstance == null)
        {
            return;
        }
        if (!DialogService.ShowConfirmDialog(string.Format(Localizer.Translate(StringResources.eco(1379926046)), pathInstance.Name),
            Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Info))
        {
            return;
        }
        // Unsubscribe runs before removal. The source is taken out of both selectedSources (under
        // the lock) and the visible list.
        pathInstance.Unsubscribe();
        lock (sourcesLock)
        {
            selectedSources.Remove(pathInstance);
        }
        FileBackupSources.Remove(pathInstance);
        AppLogger3.LogInfo(StringResources.eco(1379926049) + pathInstance.FullPath);

        UpdateSourceSummary();
    }

    /// <summary>
    /// 标题排序-按名称排序/按大小排序
    /// </summary>
    /// <param name="parameter"></param>
    private void SortSources(string parameter)
    {
        // Blank parameters and lists with fewer than two items are left as they are.
        if (string.IsNullOrWhiteSpace(parameter) || FileBackupSources.Count < 2)
        {
            return;
        }
        // Clicking the same header again flips the direction, and a different header starts
        // ascending. For example, Name, Name, Size gives ascending, descending, then ascending.
        if (string.Equals(diskSourceLabel, parameter, StringComparison.OrdinalIgnoreCase))
        {
            isInitialized = !isInitialized;
        }
        else
        {
            isInitialized = true;
        }

        diskSourceLabel = parameter;
        // Only the one resource string compared here sorts by size; any other parameter sorts by
        // name, ignoring case.
        IEnumerable<FileBackupSource> sortedResults = string.Equals(parameter, StringResources.eco(1380028344), StringComparison.OrdinalIgnoreCase)
            ? (!isInitialized ? FileBackupSources.OrderByDescending(p => p.SizeBytes) : FileBackupSources.OrderBy(p => p.SizeBytes))
            : (!isInitialized ? FileBackupSources.OrderByDescending(p => p.Name, StringComparer.OrdinalIgnoreCase) : FileBackupSources.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase));

        // The query is deferred and reads FileBackupSources, so it must be materialized before
        // Clear; otherwise it would enumerate an empty list.
        var currentRes = sortedResults.ToList();
        FileBackupSources.Clear();
        foreach (var pathSource in currentRes)
        {
            FileBackupSources.Add(pathSource);
        }
    }

    /// <summary>
    /// 新建文件系统备份任务
    /// </summary>
    private void CreateFileBackup()
    {
        LogOnce(StringResources.eco(1379940852));

        // An empty source list is rejected before any path or size work.
        if (FileBackupSources.Count == 0)
        {
            DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379926470)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            return;
        }
        // An empty location is first filled from GetBackupTargetPath. Only if it is still empty
        // does the user see a message.
        if (string.IsNullOrWhiteSpace(FileBackupStorageLocation))
        {
            FileBackupStorageLocation = GetBackupTargetPath(BackupType.Files);
        }
        if (string.IsNullOrWhiteSpace(FileBackupStorageLocation))
        {
            DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379939818)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            return;
        }

        // Unknown sizes are negative. Sizes 100, 200 and -1 give a sum of 299 with hasUnknownSize
        // true, so 299 goes to the dialog, the space check and the log, while -1 is recorded as
        // the estimate.
        long estimatedBackupSize = FileBackupSources.Sum(source => source.SizeBytes);
        bool hasUnknownSize = FileBackupSources.Any(source => source.SizeBytes < 0);
        long estimatedBackupSizeShow = hasUnknownSize ? -1 : estimatedBackupSize;

        // Every source that is not IsFolder counts as a file.
        int countBackupFile = FileBackupSources.Count(source => !source.IsFolder);
        int countBackupFolder = FileBackupSources.Count(source => source.IsFolder);

        bool backupNameNotEmpty = !string.IsNullOrWhiteSpace(FileBackupName);

        ReportFileBackupStatistics();

        BackupEventLogger.LogTaskRunDetails(backupNameNotEmpty,
            countBackupFile, countBackupFolder, estimatedBackupSizeShow,
            FileBackupPlanType == FileBackupPlanType.Timing,
            FileBackupPlanType == FileBackupPlanType.Behavior
            );

        #region  BackupName

        string planName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(BackupType.Files, FileBackupName);
        string backupName = string.IsNullOrWhiteSpace(FileBackupName) ? planName : FileBackupName;
        string backupFolder = GenerateUniqueFolderName(backupName, FileBackupStorageLocation);
        // The target is location\folder\folder followed by the same suffix used for disk backups.
        string targetDirPath = Path.Combine(Path.Combine(FileBackupStorageLocation, backupFolder), backupFolder + StringResources.eco(1380054734));

        #endregion

        // FileEnumeration.IsValidDirectoryPath gates the target path, and its own message is shown when it fails.
        if (!FileEnumeration.IsValidDirectoryPath(targetDirPath))
        {
            DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1380025122)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
            return;
        }

        // The three-way dialog shows the raw byte sum even when some sizes are unknown. Any choice
        // other than Confirm ends the attempt.
        DialogChoice choice = DialogService.ShowOptionDialog(
            string.Format(Localizer.Translate(StringResources.eco(1379926507)),
            FormatByteSize(estimatedBackupSize),
            FileBackupStorageLocation,
            backupName));
        BackupEventLogger.LogTriState(choice);
        if (choice != DialogChoice.Confirm)
        {
            return;
        }

        // A non-empty list from GetValidBackupSources is shown to the user and blocks creation.
        var allReadyExist = GetValidBackupSources();
        if (allReadyExist.Count > 0)
        {
            DialogService.ShowItemList(allReadyExist);
            return;
        }

        // The registration result is logged as a flag either way, and false ends the attempt.
        if (!CheckRegistration(StringResources.eco(1380022818)))
        {
            BackupEventLogger.LogFlag(false);
            return;
        }
        BackupEventLogger.LogFlag(true);

        // The extra confirmation is asked only when IsStorageOffSystemDisk is true, and declining
        // it ends the attempt.
        if (IsStorageOffSystemDisk() && !DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1379926415)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Info))
        {
            return;
        }

        // Short-circuits: disk space is checked only for a destination that passed validation.
        if (!ValidateDestinationPath(FileBackupStorageLocation) || !CheckDiskSpace((double)estimatedBackupSize, FileBackupStorageLocation))
        {
            return;
        }

        if (!ValidatePlanSettings())
        {
            return;
        }

        // The same check runs again after the dialogs and checks above, so a problem that appears
        // while they are open still stops creation.
        var pathAlreadyExist = GetValidBackupSources();
        if (pathAlreadyExist.Count > 0)
        {
            DialogService.ShowItemList(pathAlreadyExist);
            return;
        }

        try
        {
            //创建文件夹
            Directory.CreateDirectory(FileBackupStorageLocation);

            // Two fresh GUIDs go into the pipe message for this task.
            string config_Path = Guid.NewGuid().ToString(), config_Value = Guid.NewGuid().ToString();
            var fileBackUpPipeMsgSendInfo = CreateBackUpPipeMessage(targetDirPath, config_Path, config_Value);
            // Data_size is the UTF-8 byte count of the JSON, not its character count; for example,
            // "é" counts as 2 bytes.
            string fileIns_str = SerializableHelper.SerializeJsonCaseName(fileBackUpPipeMsgSendInfo);

            // The message is built here but not sent. It is serialized into the sub-record below.
            BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> baseLibMsg = new BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>()
            {
                Request_cmd = 4,
                Control_cmd = ControlCommand.Start,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.UTF8.GetByteCount(fileIns_str),
                Data = fileBackUpPipeMsgSendInfo,
            };

            BackupTask task = new BackupTask()
            {
                TaskName = backupName,
                TaskType = BackupType.Files,
                TaskStatus = 0,
                FileSavePath = FileBackupStorageLocation,
                LastSuccessTime = 0,
                CreateTime = TimeConverter.GetNow(),
                IsDeleted = 0
            };
            // Blocks until the new id is returned, because the sub-record, the plan and the log
            // all need it.
            long taskId = BackupDataAccessHelper.Instance.CreateBackupTaskAsync(task)
                .GetAwaiter()
                .GetResult();

            //创建文件备份子任务增加数据信息
            var backupJobInfo = new BackupFileTaskInfo()
            {
                TaskId = taskId,
                TotalItemSize = estimatedBackupSizeShow,//预估大小
                TotalSelectCount = FileBackupSources.Count,//选中文件
                TargetDirPath = FileBackupStorageLocation,
                BackupMsgSendInfo = PageJson.SerializePages(SerializableHelper.SerializeJsonCaseName(baseLibMsg), FileBackupSources.Select((x) => ToPipeMsg(x))),
            };
            // TotalItemSize is -1 when any size is unknown. BackupMsgSendInfo is paged from the
            // serialized message plus one ToPipeMsg entry per source.
            BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(backupJobInfo)
                .GetAwaiter().GetResult();

            // Detached sources are skipped by CancelSizeCalculations, so clearing the screen later
            // leaves this task's size work running.
            foreach (var i in FileBackupSources)
            {
                i.MarkDetached();
            }
            lock (sourcesLock)
            {
                selectedSources.Clear();
            }

            // When some sizes were unknown, a size calculation is started for the stored task
            // through its id.
            if (hasUnknownSize)
            {
                StartSizeCalculation(taskId);
            }
            // Plan settings need the id, so they are saved only after the task rows exist.
            SavePlanSettings(taskId);
            BackupEventLogger.RecordTaskProgress(taskId, countBackupFile, countBackupFolder, estimatedBackupSizeShow);

            BackupLogManager.Instance.AddCreateBackupLog(
                taskId,
                targetDirPath,
                estimatedBackupSize);
            // The task list is notified last, after every record has been stored.
            Messenger.Default.Send(new BackupSystemParamer() { InvokeType = BackupSystemInvokeType.FromCreateBackup, Task_ID = taskId }, MsgType.BackupTaskList);
            AppLogger3.LogInfo(string.Format(
                StringResources.eco(1379926359),
                taskId,
                FileBackupSources.Count));
        }
        catch (Exception ex)
        {
            // Any failure during storage is logged and shown with its message. Rows written before
            // the failure stay in place.
            AppLogger3.LogError(StringResources.eco(1379926377) + ex.Message);
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380056258)) + StringResources.eco(1380052337) + ex.Message, Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Info);
        }
    }
    #endregion private methods
}
