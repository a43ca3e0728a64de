/*
 * Drives the backup task picker and the log pages of the backup manager. UpdateTaskStatus counts
 * the step states of BackupTasks to set TaskComboxStatu, IsExcuting and FailTaskCount, and a
 * one-minute timer keeps refreshing task plans. RefreshBackupLogs rebuilds BackLogTasks with two
 * pseudo entries (-1 for all logs, -2 for local logs) plus one entry per stored task, reloads
 * BackLogModels and selects a task. FilterBackupLogs then narrows BackLogModels to that task.
 * Export and delete switch on the same -1/-2 ids and read SelectLogTask, so a refresh must run
 * before either can act on a task.
 */
using CommonRegister.Interface;
using System;
using System.Collections.Generic;
using WindowsBackUp.Views;
using System.Collections.ObjectModel;
using WindowsBackUp.Manager;
using System.Linq;
using WindowsBackUp.Models.BackupDataBase;
using System.Threading.Tasks;
using WindowsBackUp.Models.Enums;
using System.Windows;
using WindowsBackUp.Models.BackupBindingData;
using System.Windows.Forms;
using System.Threading;
using System.IO;

public sealed partial class BackupManager : ViewModelBase2
{
    #region 任务相关窗体

    /// <summary>
    /// 主页和执行功能页所有共有任务检测计数器功能
    /// </summary>
    private void UpdateTaskStatus()
    {
        // A task counts as executing, failed or not started by its stored TaskStatus, as the task
        // list's other version counts them; a task with null info fails every predicate.
        try
        {
            //如果备选任务为null或者0个，则为异常状态
            if (BackupTasks == null || BackupTasks.Count == 0)
            {
                // With no tasks the picker shows the error state and returns early, leaving
                // IsExcuting and FailTaskCount at their previous values.
                TaskComboxStatu = ExecutionState.ErrorException; AppLogger3.LogInfo("未发现任何任务列表，启动任务选择下拉框异常状态"); return;
            }
            //总得任务个数
            int count = BackupTasks.Count;
            //默认任务个数
            int defaultCount = BackupTasks.Count(p => p.BackupTaskCompleteInfo?.Task != null && p.BackupTaskCompleteInfo.Task.IsDeafult);
            //等待执行的任务
            int waitExecuteTasks = BackupTasks.Count(p => p.BackupTaskCompleteInfo?.Task != null && !p.BackupTaskCompleteInfo.Task.IsDeafult);
            //正在执行的任务
            int excutingTasks = BackupTasks.Count(p => p.BackupTaskCompleteInfo?.Task?.TaskStatus == (int)BackupTaskStatus.Executeing);
            //失败任务的个数      
            int failTask = BackupTasks.Count(p => p.BackupTaskCompleteInfo?.Task != null && (p.BackupTaskCompleteInfo.Task.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithMinusOne
            || p.BackupTaskCompleteInfo.Task.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithOtherInfo || p.BackupTaskCompleteInfo.Task.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithVSSError));
            // 未进行的任务（所有任务 - 默认任务 - 失败的任务）
            int nonTask = BackupTasks.Count(p => p.BackupTaskCompleteInfo?.Task != null && !p.BackupTaskCompleteInfo.Task.IsDeafult &&
            (p.BackupTaskCompleteInfo.Task.TaskStatus == (int)BackupTaskStatus.Common || p.BackupTaskCompleteInfo.Task.TaskStatus == (int)BackupTaskStatus.WaitToExecute));
            //总的任务次数
            int totalCount = (defaultCount + waitExecuteTasks);
            // totalCount is only logged; none of the branches below read it.
            AppLogger3.LogInfo($"总得任务个数：{count} 总的任务执行次数：{totalCount} 默认任务：{defaultCount} 等待执行：{waitExecuteTasks} 正在执行：{excutingTasks} 失败：{failTask} 未进行：{nonTask}");

            //全部的比较之后如果所有的都是非正常任务和正在执行的任务则为全部完成，
            if (excutingTasks == 0 && (failTask + nonTask) != 0 && (failTask + nonTask) == (count - defaultCount))
            {
                // Reached when nothing runs and every non-default task is failed or not started,
                // e.g. count 5, defaultCount 1, excutingTasks 0, failTask 1, nonTask 3 gives 1 + 3
                // == 5 - 1, so the state is AllComplete with FailTaskCount 1.
                TaskComboxStatu = ExecutionState.AllComplete; IsExcuting = false; FailTaskCount = failTask; AppLogger3.LogInfo($"各个数据统计：失败：{failTask} 当前任务上限：{count}");
            }
            else if (excutingTasks > 0 && failTask > 0)
            {
                // Both executing branches set the same state and reset FailTaskCount to 0, so the
                // failure count is only published once nothing is running.
                TaskComboxStatu = ExecutionState.Excuting; IsExcuting = true; FailTaskCount = 0; StartScrolling(); AppLogger3.LogInfo("任务还在执行中，一部分任务已经完成了");
            }
            else if (excutingTasks > 0 && failTask == 0)
            {
                TaskComboxStatu = ExecutionState.Excuting; IsExcuting = true; FailTaskCount = 0; StartScrolling(); AppLogger3.LogInfo("任务还在执行中，没有失败的任务");
            }
            else
            {
                // Fallback, e.g. three tasks that are all default give failTask + nonTask == 0, so
                // the AllComplete test fails and the picker returns to None.
                TaskComboxStatu = ExecutionState.None; IsExcuting = false; FailTaskCount = 0; AppLogger3.LogInfo("无法进入状态设置！");
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; properties assigned before the throw keep their new values.
            AppLogger3.LogError($"任务状态检查异常：{ex.Message}");
        }
    }

    /// <summary>
    /// 任务检测
    /// </summary>
    private void ReportExecutingState()
    {
        // Clears the wait flag, then reports "CheckTimerExcuting" when any task is running and
        // "CheckTimer" otherwise; a null ExcutingBackupTasks counts as none running.
        IsWaitCheck = false;
        //根据是否有正在执行的任务上报检查状态
        AppLogger2.Presenter(UsageEventType.UpFreshTaskAndLog, UiEventType.Empty, ExcutingBackupTasks?.Any() == true ? "CheckTimerExcuting" : "CheckTimer");
    }

    /// <summary>
    /// 任务紧急检查
    /// </summary>
    private void NotifyIfNotExecuting()
    {
        //确保程序没有正在执行任务启动默认任务
        if (!(ExcutingBackupTasks?.Any() == true)) AppLogger2.Presenter(UsageEventType.UpFreshTaskAndLog, UiEventType.Empty, "根据任务完成状态检查");
    }

    /// <summary>
    /// 加载任务执行计划
    /// </summary>
    /// <param name="obj"></param>
    private void LoadTaskPlanInfo(object obj)
    {
        // Any argument that is not a BackupTaskModel, including null, is ignored.
        BackupTaskModel taskModel = obj as BackupTaskModel;
        if (taskModel == null) return;
        //如果是更新任务执行时间则弹出对话框
        if (taskModel.BackupTaskCompleteInfo?.Task != null && DialogService.ShowCommonDialog(taskModel.BackupTaskCompleteInfo.Task.TaskId, false).DialogResult)
        {
            // Runs only after the dialog returns true, and blocks the calling thread until the
            // plan is read; the fetched plan replaces the old one even if it is null.
            TaskExecutePlanInfo planInfo = BackupDataAccessHelper.Instance.GetTaskExecutePlanByTaskIdAsync(taskModel.BackupTaskCompleteInfo.Task.TaskId).GetAwaiter().GetResult();
            taskModel.BackupTaskCompleteInfo.TaskPlanInfo = planInfo;
        }
    }

    /// <summary>
    /// 启动定时检查
    /// </summary>
    private void StartRefreshTimer()
    {
        // The first callback fires at once (due time 0), then every 60000 ms, i.e. once a minute,
        // on a thread-pool thread.
        backupTimer = new System.Threading.Timer(new TimerCallback(OnRefreshRequested), null, 0, 60000);
    }

    /// <summary>
    /// 释放定时器
    /// </summary>
    private void StopRefreshTimer()
    {
        backupTimer?.Dispose();
        // Clearing the field makes a second stop call do nothing.
        backupTimer = null;
    }

    /// <summary>
    /// 更新任务状态
    /// </summary>
    private void RefreshTaskPlanInfos()
    {
        // Same pattern as a lock statement: lockTaken tells the finally block whether Monitor.Exit
        // is owed, so an exception before the lock is acquired does not release a lock that was
        // never taken.
        object tempLocker = syncLock;
        bool lockTaken = false;
        try
        {
            Monitor.Enter(tempLocker, ref lockTaken);
            foreach (var item in BackupTasks)
            {
                if (item?.BackupTaskCompleteInfo?.TaskPlanInfo != null)
                {
                    // Assigns each plan to itself so the TaskPlanInfo setter runs again for every
                    // task; entries with a null model, info or plan are skipped.
                    item.BackupTaskCompleteInfo.TaskPlanInfo = item.BackupTaskCompleteInfo.TaskPlanInfo;
                }
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(tempLocker);
        }
    }

    /// <summary>
    /// 执行单个任务检查
    /// </summary>
    /// <param name="taskModel"></param>
    private void RunBackupTaskAsync(BackupTaskModel taskModel)
    {
        // Returns at once; the dialog and the plan read happen on a worker thread, and any
        // exception stays inside the Task that nobody awaits.
        Task.Run(() =>
        {
            if (taskModel.BackupTaskCompleteInfo?.Task != null)
            {
                //如果是更新任务执行时间则弹出对话框
                if (DialogService.ShowCommonDialog(taskModel.BackupTaskCompleteInfo.Task.TaskId, false).DialogResult)
                {
                    Task<TaskExecutePlanInfo> time = BackupDataAccessHelper.Instance.GetTaskExecutePlanByTaskIdAsync(taskModel.BackupTaskCompleteInfo.Task.TaskId);
                    // Blocks only the worker thread, so Result below is already complete.
                    time.Wait();
                    taskModel.BackupTaskCompleteInfo.TaskPlanInfo = time.Result;
                    return;
                }
            }
        });

    }

    #endregion

    /// <summary>
    /// 时间戳转为C#格式时间
    /// </summary>
    /// <param name="timeStamp">Unix时间戳</param>
    /// <returns></returns>
    private DateTime ConvertUnixTime(long timeStamp)
    {
        // Unix time counts seconds from the UTC epoch; a timeStamp of 3600 gives one hour past the
        // epoch in UTC, which is then shifted to local time.
        var UTCTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return UTCTime.AddSeconds(timeStamp).ToLocalTime();
    }

    /// <summary>
    /// 刷新日志列表和日志记录
    /// </summary>
    public void RefreshBackupLogs()
    {
        // Order matters: both collections are emptied, pseudo entries and stored tasks are added,
        // logs are reloaded, a task is selected, and only then is the list filtered.
        try
        {
            AppLogger3.LogInfo(Localizer.LogFresh);
            if (BackLogTasks != null)
            {
                // Clearing rather than replacing keeps the same collection instance, so anything
                // already bound to it sees the change.
                BackLogTasks.Clear(); AppLogger3.LogDebug(Localizer.LogFreshTaskClear);
            }
            else
            {
                BackLogTasks = new ObservableCollection<BackupLogTaskInfo>(); AppLogger3.LogDebug(Localizer.LogFreshTaskNew);
            }
            if (BackLogModels != null)
            {
                BackLogModels.Clear(); AppLogger3.LogDebug(Localizer.LogFreshModelClear);
            }
            else
            {
                BackLogModels = new ObservableCollection<BackupLogModel>(); AppLogger3.LogDebug(Localizer.LogFreshModelNew);
            }
            // TaskId -1 with Type 2 is the all-logs entry; FilterBackupLogs, the export and the
            // delete all switch on this id.
            var allTasks = new BackupLogTaskInfo()
            {
                TaskId = -1,
                TaskName = Localizer.AllTask,
                LastRunTime = DateTime.Now,
                Type = 2
            };

            BackLogTasks.Add(allTasks); AppLogger3.LogDebug(Localizer.LogFreshAllTask);

            // TaskId -2 with Type 1 stands for logs that have no task; the filter matches them by
            // a null TaskId.
            var localTasks = new BackupLogTaskInfo()
            {
                TaskId = -2,
                TaskName = Localizer.LocalLog,
                LastRunTime = DateTime.Now,
                Type = 1
            };

            //本地日志对象
            BackLogTasks.Add(localTasks); AppLogger3.LogDebug(Localizer.LogFreshLocal);

            // Blocks until every stored task is read; ConfigureAwait(false) lets the continuation
            // avoid the UI context while the caller waits.
            var list = BackupDataAccessHelper.Instance.GetAllBackupTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (list != null && CollectionHelpers.HasItems(list))
            {
                // Only positive ids are kept, so stored ids never collide with the -1 and -2
                // pseudo entries; each is cast to int below.
                var results = list.Where(p => p.TaskId > 0).ToList();
                AppLogger3.LogInfo($"正在加载关联日志统计数据，关联任务个数：｛{results.Count}｝");

                foreach (var data in results)
                {
                    try
                    {

                        var log = new BackupLogTaskInfo()
                        {
                            TaskId = (int)data.TaskId,
                            TaskName = data.TaskName,
                            LastRunTime = data.LastSuccessTime > 0 ? ConvertUnixTime(data.LastSuccessTime) : ConvertUnixTime(data.CreateTime),
                            Type = 0
                        };
                        BackLogTasks.Add(log);
                    }
                    catch (Exception ex)
                    {
                        // One bad task is logged and skipped; the loop goes on with the rest.
                        AppLogger3.LogError($"获取任务：{data.TaskId}关联日志运行信息错误：{ex.Message}");
                    }
                }
            }
            else
            {
                AppLogger3.LogInfo(Localizer.LogFreshConnLogNoData);
            }

            BackupLogManager.Instance.RefreshAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // Copies whatever the log manager holds at this point into BackLogModels.
            var BackLogModel = BackupLogManager.Instance.LogCollection;
            if (BackLogModel != null && BackLogModel.Any())
            {
                foreach (var model in BackLogModel)
                {
                    BackLogModels.Add(model);
                }
                AppLogger3.LogDebug($"{Localizer.LogFreshBackLogModel}：{BackLogModel.Count}");
            }
            else
            {
                AppLogger3.LogDebug(Localizer.LogFreshBackLogNo);
            }

            // Picks the real task (Type 0) with the newest LastRunTime; with no stored tasks the
            // fallback is the first entry, the all-logs item.
            var localModel = BackLogTasks.Where(p => p.Type == 0).OrderByDescending(p => p.LastRunTime).FirstOrDefault();

            // The flag is true only while SelectLogTask is assigned, and the finally block resets
            // it even if the assignment throws; the list is then filtered once, explicitly, below.
            isLogTaskSelectionSilent = true;

            try
            {
                SelectLogTask = localModel ?? BackLogTasks.FirstOrDefault();
            }
            finally
            {
                isLogTaskSelectionSilent = false;
            }

            FilterBackupLogs();

            AppLogger3.LogInfo($"{Localizer.LogFreshTotal}：{BackLogTasks.Count}  {Localizer.LogFreshTotalList}：{BackLogModels.Count}");
        }
        catch (Exception ex)
        {
            // Any failure is logged only, so the collections may be left partly filled.
            AppLogger3.LogError($"{Localizer.LogFreshException}：{ex.Message}");
        }
    }

    /// <summary>
    /// 刷新日志列表
    /// </summary>
    private void FilterBackupLogs()
    {
        try
        {
            //选择的任务是否为空
            if (SelectLogTask == null) return;

            // Reuses the bound collection when it exists, as in RefreshBackupLogs.
            if (BackLogModels != null) BackLogModels.Clear(); else BackLogModels = new ObservableCollection<BackupLogModel>();

            var mode = BackupLogManager.Instance.LogCollection;

            if (mode != null)
            {
                if (mode.Any())
                {
                    var DataCollection = new List<BackupLogModel>();
                    // -2 keeps logs with a null TaskId, -1 keeps all, and any other id keeps exact
                    // matches, e.g. TaskId 7 keeps only logs whose TaskId is 7.
                    if (SelectLogTask.TaskId == -2)
                    {
                        DataCollection = mode.Where(p => p.TaskId == null).ToList();
                    }
                    else if (SelectLogTask.TaskId == -1)
                    {
                        DataCollection = mode.ToList();
                    }
                    else
                    {
                        DataCollection = mode.Where(p => p.TaskId == SelectLogTask.TaskId).ToList();
                    }
                    // Newest first, on the assumption that a higher Id means a later record.
                    DataCollection = DataCollection.OrderByDescending(p => p.Id).ToList();

                    foreach (var model in DataCollection)
                    {
                        BackLogModels.Add(model);
                    }

                }
            }

            AppLogger3.LogInfo($"加载:｛{SelectLogTask.TaskName}｝日志列表数据个数：{BackLogModels.Count}");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("刷新任务日志异常：" + ex.Message);
        }
    }

    /// <summary>
    /// 保存日志文件
    /// </summary>
    private void BackupLogToFolder()
    {
        // UTC start time, passed to every result report so the elapsed time can be measured.
        var start = DateTime.UtcNow;

        try
        {
            // Without a selected task the export is reported as failed with a count of 0 and the
            // user is told to pick one.
            if (SelectLogTask == null) { BackupEventLogger.LogResultWithTime(ReportKind.Failed, 0, start, ErrorCode.Failed_Unkonow); DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.InfoSelectLogTaskIsNull), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info); return; }
            string sPath = string.Empty;
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            try
            {
                // The dialog opens on the desktop and is disposed in the finally block whether or
                // not a folder is chosen.
                dialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.ShowNewFolderButton = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    sPath = dialog.SelectedPath;
                }
            }
            finally { dialog.Dispose(); }

            // An empty path means the dialog was cancelled, which is reported as Cancel rather
            // than Failed.
            if (string.IsNullOrWhiteSpace(sPath))
            {
                BackupEventLogger.LogResultWithTime(ReportKind.Cancel, BackLogModels?.Count ?? 0, start, ErrorCode.None); Logger.Info(Localizer.LogSavePath + sPath); return;
            }
            var d = DateTime.Now.ToString(Localizer.LogSaveFileFormat);
            // The file name is prefix + formatted current time + extension, placed directly inside
            // the chosen folder.
            var saveDir = Path.Combine(sPath, Localizer.LogSaveFileBack + d + Localizer.LogSaveFileExtension);
            var isSave = false;
            // Label overrides are loaded before any export so the writer uses them.
            LogReportWriter.LoadLabelOverrides();
            // Same id mapping as the filter: -2 exports local logs, -1 exports all, and any other
            // id exports that task.
            switch (SelectLogTask.TaskId)
            {
                case -2:
                    isSave = LogReportWriter.ExportFilteredLogs(saveDir); break;
                case -1:
                    isSave = LogReportWriter.ExportAllLogs(saveDir); break;
                default:
                    isSave = LogReportWriter.ExportTaskLogs(SelectLogTask.TaskId, saveDir); break;
            }
            if (isSave)
            {
                BackupEventLogger.LogResultWithTime(ReportKind.Success, BackLogModels?.Count ?? 0, start, ErrorCode.None);
                DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogSaveSucessed), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Complete);
            }
            else
            {
                BackupEventLogger.LogResultWithTime(ReportKind.Failed, BackLogModels?.Count ?? 0, start, ErrorCode.Failed_Unkonow);
                DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogSaveFailed), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info);
            }

            // The containing folder is opened whether the export succeeded or failed.
            if (!string.IsNullOrEmpty(saveDir))
            {
                try
                {
                    // GetDirectoryName of the file path is the folder the user chose; if it no
                    // longer exists, only an error is logged.
                    var dictPath = Path.GetDirectoryName(saveDir); if (Directory.Exists(dictPath)) { System.Diagnostics.Process.Start("explorer.exe", dictPath); } else { Logger.Error(Localizer.LogFolderOpenFailedNoExit + saveDir); }
                }
                catch (Exception ex)
                { Logger.Error(Localizer.LogFolderOpenFailedException + ex.Message); }
            }
        }
        catch (Exception ex)
        {
            // Any exception in the flow above is reported as failed and shown to the user.
            BackupEventLogger.LogResultWithTime(ReportKind.Failed, BackLogModels?.Count ?? 0, start, ErrorCode.Failed_Unkonow);
            AppLogger3.LogError(Localizer.LogSaveException + ex.Message);
            DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogSaveFailed), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info);
        }
    }

    /// <summary>
    /// 打开日志文件夹
    /// </summary>
    /// <param name="obj"></param>
    private void OpenLogFileFolder(object obj)
    {
        // Ignores null and any argument that is not a BackupLogModel, as well as models without a
        // backup file path.
        BackupLogModel model = obj as BackupLogModel;
        if (model != null)
        {
            if (!string.IsNullOrEmpty(model.BackupFilePath))
            {
                try
                {
                    // Opens the folder that holds the backup file, not the file itself.
                    var url = Path.GetDirectoryName(model.BackupFilePath);
                    if (Directory.Exists(url))
                    {
                        System.Diagnostics.Process.Start("explorer.exe", url);
                    }
                    else
                    {
                        // A missing folder is only logged; the user gets no message.
                        Logger.Error($"{Localizer.LogFolderOpenFailedNoExit}{model.BackupFilePath}");
                    }

                }
                catch (Exception ex)
                { Logger.Error($"{Localizer.LogFolderOpenFailedException}{ex.Message}"); }
            }
        }
    }

    /// <summary>
    /// 删除日志文件记录
    /// </summary>
    private void RestoreFromLog()
    {
        string info = null;
        try
        {
            if (SelectLogTask == null) { DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteSelectTaskNull), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info); return; }
            // A task without a name still gets a readable label in the prompt and the log.
            string taskName = SelectLogTask.TaskName ?? Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteNoNameTask);
            // The prompt text follows the same -2/-1/other id mapping that the delete switch below
            // uses.
            switch (SelectLogTask.TaskId)
            {
                case -2:
                    info = Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteLocalLogTips); break;
                case -1:
                    info = Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteAllLogTips); break;
                default:
                    info = string.Format(Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteTipsFormat), taskName); break;
            }
            var ret = DialogService.ShowConfirmDialog(info, Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), Localizer.FindLanguageValueByKey(MsgPresenter.YesNo), MessageLevel.Info);
            // Compared with true, so a null result is treated as a cancel.
            if (ret == true)
            {
                AppLogger3.LogInfo($"日志删除动作确认：{taskName} 任务ID：{SelectLogTask.TaskId}");
                int records = 0;
                switch (SelectLogTask.TaskId)
                {
                    case -2:
                        records = DeleteUserImportLogs(); break;
                    case -1:
                        records = DeleteAllLogs(); break;
                    default:
                        records = DeleteLogsForTask(SelectLogTask.TaskId); break;
                }
                // A non-negative count, zero included, counts as success; a negative count is
                // taken as failure.
                if (records >= 0)
                {
                    // Only the filtered log list is rebuilt; BackLogTasks keeps its entries and
                    // the current selection.
                    FilterBackupLogs();
                    AppLogger3.LogInfo($"删除记录：{records}");
                    DialogService.ShowAsyncMessage(string.Format(Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteSucessedFormat), records), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Complete);
                }
                else
                {
                    AppLogger3.LogError("日志删除异常！"); DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteFailuredException), Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info);
                }
            }
            else
            { AppLogger3.LogInfo("日志删除动作取消"); }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and their message is shown to the user after the localized
            // failure text.
            AppLogger3.LogError($"日志删除异常：{ex.Message}");
            DialogService.ShowAsyncMessage(Localizer.FindLanguageValueByKey(MsgPresenter.LogDeleteFailuredException) + "！" + ex.Message, Localizer.FindLanguageValueByKey(MsgPresenter.TipsInfo), null, MessageLevel.Info);

        }
    }
}
