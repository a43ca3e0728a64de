/*
 * Turns a user-typed task name into a free backup folder name, formats byte counts, and starts
 * saved disk, system or file backup tasks. ExecuteBackupTask is the main path. It records a usage
 * event, checks the target, the free space and the running-task limit, then rebuilds the engine
 * request from the task's stored JSON and sends it over SharedMemoryPipeClient. Each refusal
 * either shows a one-time task tip, if the id is in TaskTipTaskIds, or a warning dialog. A failed
 * send is turned into a finished-with-error message and passed to DispatchPipeMessage on the UI
 * thread. ShutdownBackup reloads the task list and then restarts every task still marked Running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

/// <summary>
/// 离线备份 任务集合
/// </summary>
public sealed partial class BackupManager : ViewModelBase2
{
    #region public 方法

    /// <summary>
    /// 格式化文件大小
    /// </summary>
    /// <param name="dwSize">字节</param>
    /// <returns></returns>
    string FormatSize(double dwSize)
    {
        // Thresholds are binary powers: 2^40, 2^30, 2^20 and 2^10. The first one reached picks the
        // unit and the divisor, so 1536 bytes reaches the 1024 branch and formats 1.5.
        if (dwSize >= 1099511627776.0)//TB
        {
            return String.Format(StringResources.eco(1380021942), dwSize / 1099511627776.0);
        }
        else if (dwSize >= 1073741824)//GB
        {
            return String.Format(StringResources.eco(1380021926), dwSize / 1073741824);
        }
        else if (dwSize >= 1048576)//MB
        {
            return String.Format(StringResources.eco(1380021846), dwSize / 1048576);
        }
        else if (dwSize >= 1024)//KB
        {
            return String.Format(StringResources.eco(1380021830), dwSize / 1024);
        }
        else
        {
            // Anything below 1024, including zero and negative values, is formatted unscaled.
            return string.Format(StringResources.eco(1380021878), dwSize);
        }


    }


    /// <summary>
    /// 获得备份任务目录名.
    /// <param name="kind">用户自定义前提下，自定义名称；
    /// 用户未自定义时，需要参照。</param>
    /// <param name="savePath">用户新建任务时，备份到此目录。可以为空</param>
    /// <param name="successTask">备份成功的任务可以为空</param>
    /// </summary>
    public string CreateBackupFolderName(string kind, string savePath, List<SuccessDocument> successTask)
    {
        // The localized default name is used for every fallback result below, including when an
        // exception is thrown.
        string defaultName = Localizer.Translate(StringResources.eco(1380033231));
        try
        {
            //先替换任务输入框内的非法字符
            if (string.IsNullOrEmpty(kind))
            {
                // An empty name is replaced by the default name combined with the current time, so
                // that name is then sanitized like any typed name.
                var retName1 = string.Format(StringResources.eco(1380054370), defaultName, DateTime.Now);
                kind = retName1;
                AppLogger3.LogInfo("GetTaskName 任务名为空，默认任务名：" + kind);
            }
            // Sanitizing happens before the prefix match below, so the stored success names must
            // carry the cleaned name.
            kind = SanitizeFileName(kind);
            //未输入保存路径时跳出
            if (string.IsNullOrEmpty(savePath))
            {
                AppLogger3.LogError("GetTaskName 保存路径为空！");
                // With no save path no existence check is possible, so a time-stamped default name
                // is returned and the typed name is dropped.
                return string.Format(StringResources.eco(1380032885), defaultName, DateTime.Now);
            }
            // The index starts at 1 and only rises to the highest number parsed from earlier
            // successful task names; names that fail to parse give 0 and are ignored.
            int taskIndex = 1;
            if (successTask != null && CollectionHelpers.HasItems(successTask))
            {
                foreach (var document in successTask)
                {
                    int index = 0;
                    // Replace removes every occurrence of kind plus "_" and parses the rest: with
                    // kind "Docs", "Docs_7" gives 7, while "Other_5" is left unchanged, fails
                    // TryParse and counts as 0.
                    int.TryParse(document.Name.Replace(kind + "_", string.Empty), out index);
                    if (index > taskIndex)
                    {
                        taskIndex = index;
                    }
                }
            }
            string currentTaskName = string.Format(StringResources.eco(1379994257), kind, taskIndex);
            // The search starts at the highest known index, not one above it. It then steps up
            // while a folder or a .wtask file with that name already exists under savePath, so an
            // index taken on disk is skipped.
            while (Directory.Exists(Path.Combine(savePath, currentTaskName))
                || File.Exists(Path.Combine(savePath, currentTaskName + ".wtask")))
            {
                taskIndex++;
                currentTaskName = string.Format(StringResources.eco(1379994257), kind, taskIndex);
            }
            AppLogger3.LogInfo("GetTaskName 获取任务名为：" + currentTaskName);
            return currentTaskName;
        }

        catch (Exception ex)
        {
            AppLogger3.LogError("GetTaskName 异常！！！" + ex.Message);
            return string.Format(StringResources.eco(1380032885), defaultName, DateTime.Now);
        }
    }

    /// <summary>
    /// Always returns a non-empty name: the localized default for null or empty input, for a result
    /// that becomes empty, or on any exception.
    /// </summary>
    string SanitizeFileName(string kind)
    {
        if (string.IsNullOrEmpty(kind))
        {
            AppLogger3.LogInfo("校验任务名：任务名不存在！");
            return Localizer.Translate(StringResources.eco(1380033231));
        }
        try
        {
            // Every character that the platform forbids in a file name becomes '_'. For example
            // "a:b" gives "a_b".
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var invalidFileNameChar in invalidFileNameChars)
            {
                kind = kind.Replace(invalidFileNameChar, '_');
            }
            //去掉前后点符号 , 否则 ".XXXXXX"会报错
            kind = kind.Trim().Trim('.');
            //任务名不能为空

            if(string.IsNullOrEmpty(kind))
            {
                kind = Localizer.Translate(StringResources.eco(1380033231));
                AppLogger3.LogInfo("校验任务名：校验任务名后，任务名为空，使用默认任务名！");
            }
            return kind;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("校验任务名:出现异常，" + ex.Message);
            return Localizer.Translate(StringResources.eco(1380033231));
        }
    }

    /// <summary>
    /// 获取目标目录剩余空间大小(字节)
    /// </summary>
    /// <param name="directPath">目标路径</param>
    /// <returns>获取不到剩余空间时返回 UInt64.MaxValue -1</returns>
    ulong GetAvailableSpace(string directPath)
    {
        // Every path through this method returns a sentinel and never a byte count. A blank path
        // gives 2^64-2, an exFAT volume gives uint.MaxValue (4294967295), and every other case
        // gives UInt64.MaxValue - 1.
        try
        {
            //2019-11-12 检测目录为空，报找不到指定文件异常。
            if (string.IsNullOrWhiteSpace(directPath))
            {
                // Casting -2 unchecked to ulong gives 2^64-2, which is the same value as
                // UInt64.MaxValue - 1.
                return unchecked((ulong)(-2));
            }
            var diskVolueName = Path.GetPathRoot(directPath);
            //更具系统設置的分区目录排序规则，分区名称可能为空,Why?
            if (string.IsNullOrEmpty(diskVolueName))
            {
                // When the root comes back empty, the path is made absolute against the current
                // directory and the root is read again.
                directPath = Path.GetFullPath(directPath);
                diskVolueName = Path.GetPathRoot(directPath);
            }
            if (string.IsNullOrEmpty(diskVolueName))
            {
                return unchecked(UInt64.MaxValue - 1);
            }
            var driveinfo = new DriveInfo(diskVolueName);
            string driveformat = driveinfo.DriveFormat;
            //检测分区文件系统格式是否是exFat，exFat单文件限制4G
            if (!String.IsNullOrEmpty(driveformat) && driveformat.Equals("exFAT", StringComparison.OrdinalIgnoreCase))
            {
                // An exFAT volume is reported as 4294967295 bytes no matter how much space it
                // really has.
                return uint.MaxValue;
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("获取分区剩余空间异常,路径：:" + ex.Message);
        }
        return unchecked(UInt64.MaxValue - 1);
    }

    /// <summary>
    /// The handler is only queued on the UI thread, so the catch covers the scheduling and not
    /// the run. The id is marked for task tips instead of dialogs, then the task starts as an
    /// ExcuteBackupList request starts it.
    /// </summary>
    void UpdateTaskOnUi(long taskId)
    {
        try
        {
            DispatcherHelper.AsyncRunOnUI(() =>
            {
                if (!TaskTipTaskIds.Contains(taskId))
                {
                    TaskTipTaskIds.Add(taskId);
                }
                ExecuteBackupTask(taskId, false);
            });

        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"发送退出任务consoleuiexe.exe失败，taskid：{taskId}，message：{ex.Message}");
        }
    }

    /// <summary>
    /// 获取任务的大小
    /// </summary>
    /// <returns></returns>
    long GetTotalItemSize(TaskCompleteInfo taskCompleteInfo)
    {
        // The size is taken from the detail object that matches the task type. A null argument, an
        // unknown type or missing details gives 0.
        if (taskCompleteInfo != null && taskCompleteInfo.Task?.TaskType == BackupType.System && taskCompleteInfo.SystemTaskInfo != null)
        {
            return (long)taskCompleteInfo.SystemTaskInfo.TotalItemSize;
        }
        if (taskCompleteInfo != null && taskCompleteInfo.Task?.TaskType == BackupType.Files && taskCompleteInfo.FileTaskInfo != null)
        {
            return (long)taskCompleteInfo.FileTaskInfo.TotalItemSize;
        }
        if (taskCompleteInfo != null && taskCompleteInfo.Task?.TaskType == BackupType.Disk && taskCompleteInfo.DiskTaskInfo != null)
        {
            return (long)taskCompleteInfo.DiskTaskInfo.TotalItemSize;
        }
        return 0;
    }

    /// <summary>
    /// Starting goes through RunBackupAsync with no delay, which forwards to
    /// UpdateTargetSpaceAsync.
    /// </summary>
    void StartTask(long taskId)
    {
        RunBackupAsync(taskId, 0);
    }

    void StartAllBackupTasks()
    {
        // A null BackupTasks is treated as empty. Only tasks in Running status are picked, and
        // Distinct keeps a task id listed twice from being started twice.
        var taskNums = (BackupTasks ?? new ObservableCollection<BackupTaskModel>())
            .Where(t => t.BackupTaskExcuteType == TaskStatus2.Running)
            .Select(t => t.BackupTaskCompleteInfo.Task.TaskId).Distinct().ToList();
        foreach (var kv in taskNums)
        {
            RunBackupAsync(kv, 0);
        }
    }

    /// <summary>
    /// The delay in milliseconds is passed on unchanged. This method adds no threading of its own.
    /// </summary>
    void RunBackupAsync(long taskId, int delayMs)
    {
        UpdateTargetSpaceAsync(taskId, delayMs);
    }

    /// <summary>
    /// Waits the given delay, then starts the task on the UI thread the way a start request does.
    /// </summary>
    async void UpdateTargetSpaceAsync(long taskId, int delayMs)
    {
        await System.Threading.Tasks.Task.Delay(Math.Max(0, delayMs)).ConfigureAwait(false);
        DispatcherHelper.AsyncRunOnUI(() => ExecuteBackupTask(taskId, false));
    }

    /// <summary>
    /// Rebuilds a stored disk request for a new run: new backup and session guids, the start
    /// command. A request without data gives null.
    /// </summary>
    BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> BuildDiskBackupParam(BackupTaskModel task, BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> sysPara)
    {
        if (sysPara?.Data == null)
        {
            return null;
        }
        sysPara.Control_cmd = ControlCommand.Start;
        sysPara.Data.Backup_guid = Guid.NewGuid().ToString();
        sysPara.Data.Session_guid = Guid.NewGuid().ToString();
        return sysPara;
    }

    /// <summary>
    /// As BuildDiskBackupParam for a system request; one whose disk list is missing or empty gives
    /// null.
    /// </summary>
    BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> BuildSystemBackupParam(BackupTaskModel task, BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> sysPara)
    {
        if (sysPara?.Data?.Disk_infos == null || sysPara.Data.Disk_infos.Count == 0)
        {
            return null;
        }
        return BuildDiskBackupParam(task, sysPara);
    }

    /// <summary>
    /// 退出所有任务
    /// </summary>
    private void ShutdownBackup()
    {
        try
        {
            AppLogger3.LogInfo("退出所有任务...");
            // The reload runs synchronously on the UI thread so the collections are rebuilt before
            // the finally block reads them.
            DispatcherHelper.SyncRunOnUI(ReloadBackupTasks);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("退出所有任务出现异常：" + ex.Message);
        }
        finally
        {
            // The finally block runs even if the reload throws. It refreshes the list, statuses
            // and statistics, and then restarts every task still marked Running.
            RefreshBackupTaskList();
            UpdateTaskStatus();
            RefreshBackupStatistics();
            StartAllBackupTasks();
            // isRefreshing is cleared last, after the restarts have been queued.
            isRefreshing = false;
            AppLogger3.LogInfo("退出所有任务...完成");
        }
    }

    /// <summary>
    /// 开启备份进程
    /// </summary>
    /// <param name="taskId">任务id</param>
    /// <param name="stateRunDll">仅改变状态（非暂停或者等待列表则直接执行此方法）</param>
    public bool ExecuteBackupTask(long taskId, bool stateRunDll)
    {
        try
        {
            // The running-task collection is created on first use so the concurrency count below
            // never sees null.
            if (ExcutingBackupTasks == null) { ExcutingBackupTasks = new ObservableCollection<BackupTaskModel>(); }
            var task = BackupTasks?.FirstOrDefault(t => t.BackupTaskCompleteInfo.Task.TaskId == taskId);
            if (task != null)
            {
                // When EnsureRegisteredFor fails, the usage event is logged with the refusal
                // outcome and the method returns without touching the task.
                if (!EnsureRegisteredFor("当前任务列表启动任务 " + ActionSource.TaskListRun))
                {
                    var curType = task.BackupTaskCompleteInfo.Task.TaskType;
                    switch (curType)
                    {
                        case BackupType.Disk:
                            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.DiskBackup, StringResources.eco(1379993568));
                            break;
                        case BackupType.Files:
                            BackupEventLogger.LogYesNo(false);
                            break;
                        case BackupType.System:
                            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.SystemBackup, StringResources.eco(1379993568));
                            break;
                    }
                    //2019-12-12 在任务列表中启动的任务，不影响其他任务执行中状态，
                    var bak = false;
                    // Returning false here leaves the status of this task and of all other tasks
                    // unchanged.
                    return bak;
                }
                {
                    // When registration passes, the same per-type usage event is logged with the
                    // success outcome. For file tasks this is LogYesNo(true).
                    var curType = task.BackupTaskCompleteInfo.Task.TaskType;
                    switch (curType)
                    {
                        case BackupType.Disk:
                            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.DiskBackup, StringResources.eco(1379993581));
                            break;
                        case BackupType.Files:
                            BackupEventLogger.LogYesNo(true);
                            break;
                        case BackupType.System:
                            AppLogger2.LogEvent(UsageEventType.Backup, UiEventType.SystemBackup, StringResources.eco(1379993581));
                            break;
                    }
                }
                //2019-12-12 只监测文件路径
                var savePath = task.BackupTaskCompleteInfo.Task.FileSavePath;
                // File tasks only need a target directory path. The save-path existence and
                // free-space checks in this else-if chain run only for disk and system tasks.
                if (task.BackupTaskCompleteInfo.Task.TaskType == BackupType.Files)
                {
                    if (!HasTargetDirectory(task))
                    {
                        return false;
                    }
                }
                else if (!HasSufficientSpace(savePath))
                {
                    // Each refusal below follows one pattern. If the id is in TaskTipTaskIds, a
                    // task tip is shown and the id is removed, so the tip appears once. Otherwise
                    // a warning dialog is shown.
                    if (TaskTipTaskIds.Contains(taskId))
                    {
                        DialogService.ShowTaskTip(task.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TargetUnEnable);
                        TaskTipTaskIds.Remove(taskId);
                        return false;
                    }
                    //2019年12月19日 目标目录临时不可用，收到发送任务异常通知，会对任务进行制空，导致任务状态提醒疲劳
                    DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055287)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                    // 启动检测目标路径异常：目录丢失或路径太长
                    AppLogger3.LogError("启动检测目标路径异常：目录丢失或路径太长" + savePath);
                    return false;
                }
                //判断当前路径是否可以备份，获取空间不足信息
                else if (!HasSufficientSpace(savePath, task))
                {
                    if (TaskTipTaskIds.Contains(taskId))
                    {
                        DialogService.ShowTaskTip(task.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TargetSpaceUnEnough);
                        TaskTipTaskIds.Remove(taskId);
                        return false;
                    }
                    //2019年12月19日 目标目录临时不可用，收到发送任务异常通知，会对任务进行制空，导致任务状态提醒疲劳
                    DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055229)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                    AppLogger3.LogError("启动检测目标路径异常：空间不足，或者没有写权限" + savePath);
                    return false;
                }
                //限制同时处理的任务数
                if (ExcutingBackupTasks?.Where(_ => _.BackupTaskExcuteType == TaskStatus2.Running)?.Count() >= Environment.ProcessorCount)
                {
                    // This limit is reached when the number of Running entries in
                    // ExcutingBackupTasks is at least the processor count. For example, on a
                    // 4-core machine a fifth task is refused while four run.
                    if (TaskTipTaskIds.Contains(taskId))
                    {
                        DialogService.ShowTaskTip(task.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TaskCountLimit);
                        TaskTipTaskIds.Remove(taskId);
                        return false;
                    }

                    //2019年12月19日 目标目录临时不可用，收到发送任务异常通知，会对任务进行制空，导致任务状态提醒疲劳
                    DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055144)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                    AppLogger3.LogError($"开始备份任务，执行中的任务数{ExcutingBackupTasks.Count}");
                    return false;
                }

                //参数
                BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> diskPara = null;
                BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> filePara = null;
                BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> sysPara = null;
                switch (task.BackupTaskCompleteInfo.Task.TaskType)
                {
                    case BackupType.Disk:
                        //详细参数
                        sysPara = task?.BackupTaskCompleteInfo?.DiskTaskInfo?.BackupMsgSendInfo?.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>();
                        break;
                    case BackupType.Files:
                        //详细参数
                        filePara = BuildFileBackupRequest(task);
                        break;
                    case BackupType.System:
                        //详细参数
                        sysPara = task?.BackupTaskCompleteInfo?.SystemTaskInfo?.BackupMsgSendInfo?.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>();
                        break;
                }
                //检验参数合法
                if (sysPara != null)
                {
                    // The stored disk request is checked against the current partitions from
                    // PipeClient before it is rebuilt. The system request is rebuilt with no such
                    // check.
                    switch (task.BackupTaskCompleteInfo.Task.TaskType)
                    {
                        case BackupType.Disk:
                            if (!CacheDiskPartitions(PipeClient.GetInstance().CloneDisks(), sysPara, task.BackupTaskCompleteInfo.Task.TaskId))
                            {
                                if (TaskTipTaskIds.Contains(taskId))
                                {
                                    DialogService.ShowTaskTip(task.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.SourceLayoutChanged);
                                    TaskTipTaskIds.Remove(taskId);
                                    return false;
                                }
                                AppLogger2.LogEvent(UsageEventType.Error, UiEventType.BackupFailed, StringResources.eco(1380022792));
                                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055551)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                                return false;
                            }
                            diskPara = BuildDiskBackupParam(task, sysPara);
                            break;
                        case BackupType.System:
                            diskPara = BuildSystemBackupParam(task, sysPara);
                            break;
                    }

                    // A null rebuild result means the stored request no longer matches the
                    // machine, so the same source-layout-changed tip or dialog is used.
                    if (diskPara == null)
                    {
                        if (TaskTipTaskIds.Contains(taskId))
                        {
                            DialogService.ShowTaskTip(task.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.SourceLayoutChanged);
                            TaskTipTaskIds.Remove(taskId);
                            return false;
                        }
                        AppLogger2.LogEvent(UsageEventType.Error, UiEventType.BackupFailed, StringResources.eco(1380023205));
                        DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055449)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                        AppLogger3.LogWarn("开始任务：备份任务的参数被修改，请重新创建备份任务");
                        return false;
                    }
                }
                else
                {
                    //详细参数
                    switch (task.BackupTaskCompleteInfo.Task.TaskType)
                    {
                        // This branch runs only when the stored JSON produced no sysPara, and it
                        // reads the same stored JSON again straight into diskPara.
                        case BackupType.Disk:
                            //详细参数
                            diskPara = task?.BackupTaskCompleteInfo?.DiskTaskInfo?.BackupMsgSendInfo?.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>();
                            break;
                        case BackupType.System:
                            //详细参数
                            diskPara = task?.BackupTaskCompleteInfo?.SystemTaskInfo?.BackupMsgSendInfo?.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>();
                            break;
                    }
                }


                // File tasks hand off here with their own request. Status changes and sending for
                // them are left to BeginBackupTask.
                if (task.BackupTaskCompleteInfo.Task.TaskType == BackupType.Files)
                {
                    //启动文件备份
                    return BeginBackupTask(task, filePara, stateRunDll);
                }
                // Disk and system tasks stop here when no request could be built, before any state
                // changes.
                if (diskPara == null)
                {
                    AppLogger3.LogError($"开始任务:TaskId为{taskId}任务的参数为NULL");
                    return false;
                }

                // The task is marked Running and its progress, size, elapsed time and guid are
                // reset, and the list is refreshed, all before the request is sent. So the task
                // shows as running even if the send then fails.
                task.BackupTaskExcuteType = TaskStatus2.Running;
                task.Progress = 0;
                task.BackupedSize = 0;
                task.ElapsedTime = TimeSpan.Zero;
                task.Backup_Guid = diskPara?.Data?.Backup_guid;

                RefreshBackupTaskList();
                UpdateTaskStatus();
                AppLogger3.LogInfo($"开始任务:任务Id：{taskId} ");

                if (diskPara != null)
                {
                    // The task id is mapped to the value computed from the base backup file path.
                    // An existing entry is overwritten so a restarted task keeps one link.
                    var taskFrom = BackupLogCommon.GetLinkedTaskId(taskId, diskPara.Data.Base_backup_file_path, 1);

                    if (!LinkedTaskIds.ContainsKey(taskId))
                    {
                        LinkedTaskIds.Add(taskId, taskFrom);
                    }
                    else//这种情况很少见，可能记录的保存备份任务数组有问题，没有移除已完成的备份任务，也不可能有才对。不过仍然以免万一
                    {
                        LinkedTaskIds[taskId] = taskFrom;
                    }
                    task.Backup_Guid = diskPara.Data.Backup_guid;

                    //2020-05-05 任务重启不刷新图标info
                    if (!stateRunDll)
                    {
                        // A fresh start (stateRunDll false) logs the disk backup message. A restart only adds the id
                        // to ReportedTaskIds, once.
                        switch (task.BackupTaskCompleteInfo.Task.TaskType)
                        {
                            case BackupType.Disk:
                                //详细参数
                                BackupEventLogger.LogDiskBackupMessage(diskPara, task);
                                break;
                            case BackupType.System:
                                BackupEventLogger.LogDiskBackupMessage(diskPara, task);
                                break;
                        }
                    }
                    else
                    {
                        if (!ReportedTaskIds.Contains(taskId))
                        {
                            ReportedTaskIds.Add(taskId);
                        }
                    }

                    // A null reply from the pipe counts as Failed_Unkonow, so only an explicit
                    // Success lets the method return true.
                    var error = SharedMemoryPipeClient.GetInstance().SendMessage<DiskBackUpPipeMsgSendInfo>(diskPara)?.Error_code ?? ErrorCode.Failed_Unkonow;

                    if (error != ErrorCode.Success)
                    {
                        // Failure is reported through ReportBackupFailure and false is returned,
                        // and the Running status set above is not rolled back here.
                        ReportBackupFailure(diskPara, error);
                        return false;
                    }

                    AppLogger3.LogInfo($"开始任务：向consoleui.exe发送启动备份{diskPara.Data.Backup_guid}请求成功");

                    return true;
                }
                return false;
            }
            AppLogger3.LogError($"执行开始备份任务时，找不到相关taskId={taskId}");
            return false;
        }
        catch (Exception e)
        {
            AppLogger3.LogError($"执行开始备份任务 异常：{e.Message}");
            return false;
        }
    }

    /// <summary>
    /// 致命错误直接退出
    /// </summary>
    /// <param name="diskPara"></param>
    /// <param name="error"></param>
    void ReportBackupFailure(BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> diskPara, ErrorCode error)
    {
        // With no request data there is no guid to report, so nothing is dispatched.
        if (diskPara?.Data == null)
        {
            return;
        }
        // Only the backup guid is carried, so the receiver can match the failure to the task that
        // was just marked Running.
        var data = new DiskBackUpPipeFailReceiveInfo()
        {
            Backup_guid = diskPara.Data.Backup_guid,
        };
        // The message reuses the original request command and is marked Finish with the send
        // error, so it takes the same DispatchPipeMessage path as a message that came through the
        // pipe.
        var mes = new BaseLibCommunicationInfo<string>()
        {
            Module_id = BackupScenario.BackUpAndRestore,
            Request_cmd = diskPara.Request_cmd,
            Status = ExecutionStage.Finish,
            Error_code = error,
            Data_type = (int)PipeMessageType.Exception,
            Data = data.SerializeJsonCaseName()
        };

        // The dispatch is queued on the UI thread, so the caller returns false before the failure
        // is processed.
        DispatcherHelper.AsyncRunOnUI(() =>
        {
            DispatchPipeMessage(mes);
        });
    }

    /// <summary>
    /// Starts a task as a restart (stateRunDll true), so no disk backup message is logged again. A
    /// refusal is only logged as a warning.
    /// </summary>
    void TryStartBackup(long taskId)
    {
        if (!ExecuteBackupTask(taskId, true))
        {
            AppLogger3.LogWarn(string.Format(StringResources.eco(1380055673), taskId));
        }
    }

    bool HasTargetDirectory(BackupTaskModel task)
    {
        // A null task or missing file details count as no target. The warning uses the same
        // message resource as a missing save path.
        if (string.IsNullOrWhiteSpace(task?.BackupTaskCompleteInfo?.FileTaskInfo?.TargetDirPath))
        {
            AppLogger3.LogError(string.Format(StringResources.eco(1380055599), task?.BackupTaskCompleteInfo?.Task?.TaskId));
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055287)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            return false;
        }
        return true;
    }
    #endregion public 方法
}
