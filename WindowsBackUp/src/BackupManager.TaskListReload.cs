/*
 * Drives the main screen's task data: it rebuilds the bound task list from the database while
 * carrying over live execution state, computes the dashboard figures, gates actions behind
 * registration, and removes directories with retries. ReloadBackupTasks snapshots each current
 * model's progress by task id before clearing BackupTasks, then rebuilds models from non-deleted
 * tasks and reapplies that snapshot. RefreshBackupStatistics reads all tasks, including deleted
 * ones, then each task's success documents, then each task's complete info, blocking on every
 * async call. DeleteDirectoryWithRetry clears read-only attributes first, because a recursive
 * Directory.Delete fails on read-only files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Collections.ObjectModel;
using CommonRegister.Helpers;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.ViewModels;
using WindowsBackUp.Views;

/// <summary>
/// 主界面中所需要显示的数据工具类,提供从数据库中获取所需要的数据
/// 主界面中用到的数据有
/// 1.任务列表中任务信息(名称，执行方式，设备连接状态，上次备份状态，上次备份时间，是否在备份，备份进度，备份状态，数据信息点击打开文件)
/// 2.日志信息(日志名称，所属任务，日志类型，日志时间，日志内容)
/// 3.首页信息(任务成功数,备份文件数,累计备份量,上次备份时间，备份磁盘状态，应用程序数据，桌面数据，文档库数据)
/// </summary>
public sealed partial class BackupManager : ViewModelBase2
{
    /// <summary>
    /// 删除目录，失败时重试
    /// </summary>
    /// <param name="path">目录路径</param>
    /// <param name="maxRetries">最大重试次数</param>
    /// <param name="delayMs">重试间隔(毫秒)</param>
    /// <returns></returns>
    private bool DeleteDirectoryWithRetry(string path, int maxRetries, int delayMs)
    {
        // A thrown exception uses up one attempt, and the next attempt repeats both attribute
        // clearing and deletion. If maxRetries is zero or negative the loop never runs, and the
        // method returns false without touching the directory.
        for (int attempt = 0; attempt < maxRetries; attempt++)
        {
            try
            {
                ClearReadOnlyAttributes(path);
                Directory.Delete(path, true);
                // The directory can stay visible briefly after Delete returns, so existence is
                // polled up to five times, 200 ms apart, giving roughly one second before the
                // result is decided.
                for (int check = 0; check < 5; check++)
                {
                    if (!Directory.Exists(path))
                    {
                        return true;
                    }
                    Thread.Sleep(200);
                }
                // If the directory still exists after polling, false is returned straight away;
                // only exceptions lead to another attempt.
                return !Directory.Exists(path);
            }
            catch (Exception ex)
            {
                AppLogger3.LogWarn(string.Format(StringResources.GetString(1379935195), attempt + 1, maxRetries, ex.Message));
                // On the last attempt the method logs the path and returns instead of sleeping.
                // For example, maxRetries = 3 gives attempts 0, 1 and 2, with at most two delayMs
                // waits between them.
                if (attempt == maxRetries - 1)
                {
                    AppLogger3.LogError(StringResources.GetString(1379935204) + path);
                    return false;
                }
                Thread.Sleep(delayMs);
            }
        }
        return false;
    }

    /// <summary>
    /// 清除目录下所有文件的只读属性
    /// </summary>
    /// <param name="path"></param>
    private void ClearReadOnlyAttributes(string path)
    {
        if (!Directory.Exists(path))
        {
            return;
        }
        // Searches every subdirectory with a resource-supplied pattern and resets only files;
        // directories keep their attributes. A file that cannot be changed is logged and skipped
        // so the rest are still processed, while a failure of GetFiles itself propagates to the
        // caller's catch.
        foreach (string file in Directory.GetFiles(path, StringResources.GetString(1380003944), SearchOption.AllDirectories))
        {
            try
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                AppLogger3.LogWarn(StringResources.GetString(1379935133) + file + StringResources.GetString(1380052337) + ex.Message);
            }
        }
    }

    /// <summary>
    /// 更新首页统计信息
    /// </summary>
    private void RefreshBackupStatistics()
    {
        List<BackupTask> tasks = null;
        try
        {
            AppLogger3.LogInfo(StringResources.GetString(1379935156));
            // This query includes deleted tasks, so the dashboard figures still cover tasks that
            // no longer appear in the task list.
            tasks = BackupDataAccessHelper.Instance.GetAllBackupTasksContainDeleteAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (tasks != null && tasks.Any())
            {
                // Counts only tasks that pass HasRecentSuccess, not all tasks; the log shows both
                // numbers.
                TotalMissions = tasks.Count(HasRecentSuccess);
                AppLogger3.LogInfo(string.Format("获取到{0}/{1}个有效任务", TotalMissions, tasks.Count));
                // Max over nullable values ignores nulls and returns null for an empty sequence.
                // So when no task passes IsSuccessfulTask, or none has a run time, the else branch
                // shows the localized placeholder.
                long? lastRunTime = tasks.Where(IsSuccessfulTask).Max(TaskLastRunTime);
                if (lastRunTime.HasValue)
                {
                    DateTime lastTime = ConvertUnixTime(lastRunTime.Value);
                    LastBackupTime = lastTime.ToString(StringResources.GetString(1379935000));
                    AppLogger3.LogInfo(StringResources.GetString(1379935024) + LastBackupTime);
                }
                else
                {
                    LastBackupTime = Localizer.GetText(StringResources.GetString(1379935450));
                    AppLogger3.LogInfo(StringResources.GetString(1379935483));
                }
            }
            else
            {
                TotalMissions = 0;
                LastBackupTime = Localizer.GetText(StringResources.GetString(1379935450));
                AppLogger3.LogInfo(StringResources.GetString(1379935389));
            }
            var documents = new List<SuccessDocument>();
            if (tasks != null && tasks.Any())
            {
                // Each task is queried separately; a failure for one task is logged and only that
                // task's documents are missing from the totals.
                foreach (var task in tasks)
                {
                    try
                    {
                        var taskDocuments = BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(task.TaskId).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (taskDocuments != null && taskDocuments.Any())
                        {
                            documents.AddRange(taskDocuments);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError(string.Format(StringResources.GetString(1379935417), task.TaskId, ex.Message));
                    }
                }
            }
            // ArchiveCount is the number of success documents across all tasks, including deleted
            // ones.
            if (documents != null && documents.Any())
            {
                ArchiveCount = documents.Count;
                AppLogger3.LogInfo(string.Format(StringResources.GetString(1379935306), ArchiveCount));
                double totalSize = 0d;
                // Size is summed once per distinct task that has at least one success document,
                // not once per document. For example, documents with TaskIds 4, 4 and 7 lead to
                // two lookups, and the total is the size of task 4 plus that of task 7. Tasks
                // without documents add nothing.
                List<long> taskIds = documents.Select(m => m.TaskId).Distinct().ToList();
                AppLogger3.LogDebug(string.Format(StringResources.GetString(1379935340), taskIds.Count));
                foreach (long taskId in taskIds)
                {
                    try
                    {
                        TaskCompleteInfo info = BackupDataAccessHelper.Instance.GetCompleteTaskInfoAsync(taskId).GetAwaiter().GetResult();
                        if (info?.SystemTaskInfo != null)
                        {
                            totalSize += info.SystemTaskInfo.TotalItemSize;
                        }
                        if (info?.DiskTaskInfo != null)
                        {
                            totalSize += info.DiskTaskInfo.TotalItemSize;
                        }
                        if (info?.FileTaskInfo != null)
                        {
                            // Only the file task size is clamped at zero; system and disk sizes
                            // are added as stored.
                            totalSize += Math.Max(0d, info.FileTaskInfo.TotalItemSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError(string.Format(StringResources.GetString(1379935288), taskId, ex.Message));
                    }
                }
                // FormatSize turns the summed double into the display text shown on the dashboard.
                TotalBackupSize = FormatSize(totalSize);
                AppLogger3.LogInfo(StringResources.GetString(1379935732) + TotalBackupSize);
            }
            else
            {
                ArchiveCount = 0;
                TotalBackupSize = StringResources.GetString(1379935647);
                AppLogger3.LogInfo(StringResources.GetString(1379935621));
            }
            AppLogger3.LogInfo(string.Format(StringResources.GetString(1379935654), TotalMissions, LastBackupTime, TotalBackupSize, ArchiveCount));
        }
        catch (Exception ex)
        {
            // Any exception outside the per-task catches resets all four figures to their empty
            // defaults, which overwrites values already set earlier in this run.
            AppLogger3.LogError(StringResources.GetString(1379935491) + ex.Message);
            TotalMissions = 0;
            LastBackupTime = Localizer.GetText(StringResources.GetString(1379935450));
            TotalBackupSize = StringResources.GetString(1379935647);
            ArchiveCount = 0;
        }
    }

    /// <summary>
    /// 未注册时提示注册
    /// </summary>
    /// <param name="source"></param>
    /// <returns>是否已注册</returns>
    private bool EnsureRegisteredFor(string source)
    {
        // The registration flag is read again after the prompt dialog, so registering from that
        // dialog lets the action go ahead; false is returned only when the flag is still unset.
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            Logger.Info(StringResources.GetString(1380049230));
            DialogService.ShowPromptDialog(source);
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 检查是否已注册，未注册时通知界面并提示
    /// </summary>
    /// <returns></returns>
    private bool CheckRegistered()
    {
        // Unlike EnsureRegisteredFor, this check does not read the flag again after the dialog, so
        // it returns false whenever the check starts unregistered. It also broadcasts
        // UnRegisterActive, using the same value as the token, so recipients listening on that
        // token are notified.
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            Logger.Info(StringResources.GetString(1380049230));
            Messenger.Default.Send(MsgType.UnRegisterActive, MsgType.UnRegisterActive);
            DialogService.ShowPromptDialog(string.Format(StringResources.GetString(1380007575), ActionSource.TaskListRun));
            return false;
        }
        return true;
    }

    private static bool HasRecentSuccess(BackupTask task) => task.IsDeleted == 0;

    private static bool IsSuccessfulTask(BackupTask task) => task.LastSuccessTime > 0;

    private static long? TaskLastRunTime(BackupTask task) => task.LastSuccessTime;

    private void OnRegisterInfoReceived(BaseLibCommunicationInfo<string> info)
    {
        DispatchPipeMessage(info);
    }

    private void OnTaskIdReceived(long taskId)
    {
        UpdateTaskOnUi(taskId);
    }

    private void OnTaskRegistrationChecked(long taskId)
    {
        // Starts the task directly; this handler performs no registration check of its own.
        StartTask(taskId);
    }

    #region  构造方法(业务功能初始化)
    /// <summary>
    /// 更新任务列表数据
    /// </summary>
    private void ReloadBackupTasks()
    {
        isRefreshing = true;
        FailTaskCount = 0;
        #region 含有删除信息的未完成任务备份以第一个开始任务时间，将将开始时间保留
        // The snapshot is keyed by task id, so if two models share an id, the later one wins. It
        // must be taken before BackupTasks is cleared below, or running tasks would lose their
        // progress.
        var dicKeepTaskInfo = new Dictionary<long, TaskExecutionState>();
        if (BackupTasks != null && BackupTasks.Any())
        {
            foreach (var task in BackupTasks)
            {
                // Models whose complete info or task is missing are skipped, because they have no
                // id to key on.
                if (task.BackupTaskCompleteInfo?.Task?.TaskId == null) continue;
                dicKeepTaskInfo[task.BackupTaskCompleteInfo.Task.TaskId] = new TaskExecutionState
                {
                    ExcuteType = task.BackupTaskExcuteType,
                    Progress = task.Progress,
                    BackupedSize = task.BackupedSize,
                    ElapsedTime = task.ElapsedTime,
                    RemainingTime = task.RemainingTime,
                    BackupGuid = task.Backup_Guid,
                    StartTime = task.StartTime
                };
            }
            AppLogger3.LogInfo($"保存了 {dicKeepTaskInfo.Count} 个任务的执行状态");
        }
        #endregion
        #region 初始化任务列表信息
        if (BackupTasks == null)
        {
            BackupTasks = new ObservableCollection<BackupTaskModel>();
            AppLogger3.LogInfo("初始化备份任务列表");
        }
        else
        {
            // Clearing keeps the same collection instance, so existing bindings stay attached and
            // receive a reset notification.
            BackupTasks.Clear();
            AppLogger3.LogInfo("清空现有备份任务列表");
        }
        #endregion
        List<BackupTask> tasks = BackupDataAccessHelper.Instance.GetAllBackupTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        if (tasks != null && tasks.Any())
        {
            // Only tasks with IsDeleted equal to 0 are listed; every other value is dropped.
            List<BackupTask> lstTask = tasks.Where(m => m.IsDeleted == 0).ToList();
            AppLogger3.LogInfo($"获取到{lstTask.Count}/{tasks.Count}个有效任务");
            foreach (var backupTask in lstTask)
            {
                try
                {
                    //获取任务完成状况信息
                    var task = BackupDataAccessHelper.Instance.GetCompleteTaskInfoAsync(backupTask.TaskId).GetAwaiter().GetResult();
                    if (task != null)
                    {
                        // Each model starts as Ready with zero progress and times.
                        // IsContainDocument is true only when SuccessDocuments is non-null and
                        // non-empty.
                        var taskModel = new BackupTaskModel
                        {
                            BackupTaskCompleteInfo = task,
                            BackupTaskExcuteType = TaskStatus2.Ready,
                            Progress = 0,
                            BackupedSize = 0L,
                            TotalSize = GetTotalItemSize(task),
                            RemainingTime = TimeSpan.Zero,
                            ElapsedTime = TimeSpan.Zero,
                            IsContainDocument = task.SuccessDocuments?.Any() == true
                        };
                        //恢复之前保存的执行状态
                        if (dicKeepTaskInfo.ContainsKey(backupTask.TaskId))
                        {
                            // A task that was listed before the reload gets back its status,
                            // progress, guid and start time, so a running backup keeps its
                            // display. New tasks keep the defaults, and snapshot entries for tasks
                            // no longer listed are dropped.
                            var keepInfo = dicKeepTaskInfo[backupTask.TaskId];
                            taskModel.BackupTaskExcuteType = keepInfo.ExcuteType;
                            taskModel.Progress = keepInfo.Progress;
                            taskModel.BackupedSize = keepInfo.BackupedSize;
                            taskModel.ElapsedTime = keepInfo.ElapsedTime;
                            taskModel.RemainingTime = keepInfo.RemainingTime;
                            taskModel.Backup_Guid = keepInfo.BackupGuid;
                            taskModel.StartTime = keepInfo.StartTime;
                            AppLogger3.LogDebug($"恢复任务 {backupTask.TaskId} 的执行状态");
                        }
                        BackupTasks.Add(taskModel);
                    }
                    else
                    {
                        AppLogger3.LogWarn($"获取任务 {backupTask.TaskId} 完成信息为null");
                    }
                }
                catch (Exception ex)
                {
                    // A task whose info fails to load is logged and left out, and the remaining
                    // tasks still load.
                    AppLogger3.LogError($"加载任务 {backupTask.TaskId} 信息失败：{ex.Message}");
                }
            }
        }
        else
        {
            AppLogger3.LogInfo("获取到0个有效任务");
        }
    }
    #endregion
    #region  更新
    /// <summary>
    /// 为备份任务列表绑定的数据设置状态
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    private int GetExecuteTypeRank(BackupTaskModel model)
    {
        // The rank comes entirely from MapTaskStateToCode applied to the model's current status.
        return MapTaskStateToCode(model.BackupTaskExcuteType);
    }
    #endregion

    private void OnRefreshRequested(object parameter)
    {
        RefreshTaskPlanInfos();
    }

    /// <summary>
    /// 日志是否属于选中的日志列表任务
    /// </summary>
    /// <param name="log"></param>
    /// <returns></returns>
    private bool IsSelectedLogTask(BackupLogModel log)
    {
        // Matches by task id only.
        return log.TaskId == SelectLogTask.TaskId;
    }

    private void OnLogSelectionChanged(object sender, EventArgs e)
    {
        // Selection changes and settings changes both trigger the same scrolling step.
        AdvanceScrolling();
    }

    private void OnSettingsChanged(object sender, EventArgs e)
    {
        AdvanceScrolling();
    }
}
