using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Threading;
using WindowsBackUp.Views;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Manager;
using System.Threading;

public sealed partial class BackupViewModel2 : DiskViewModel
{
    #region 任务组合框样式、执行状态路径设置

    private void UpdateTaskComboxStatus() 
    {
        try
        {
            // Returning early gives an empty list a defined state before the Count queries run.
            if (BackupTasks == null || BackupTasks.Count == 0)
            {
                TaskComboxStatu = TaskRunState.None;
                AppLogger3.LogInfo(ExecutionGuard.GetString(249338823));
                return;
            }
            // 2️⃣ 统计状态
            int type = BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.Common);           // 空闲
            int outType = BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.WaitToExecute);
            int excuteingType = BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.Executeing);
            int bakminus = BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithMinusOne);
            int backhaveerr= BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithOtherInfo);
            int backerrhz = BackupTasks.Count(t => t.BackupTask.TaskStatus == (int)BackupTaskStatus.ExecuteFailWithVSSError);

            int tempBackupTask = BackupTasks.Count; 
            // Tasks in WaitToExecute or Executeing status, and tasks whose model is Running or
            // Paused (the stored TaskStatus stays 0 while a task runs), switch the combo box to Excuting.
            int Excuting = outType + excuteingType + BackupTasks.Count(t => t.BackupTaskExcuteType == TaskStatus2.Running || t.BackupTaskExcuteType == TaskStatus2.Paused);
            int Faild = backhaveerr + backerrhz + bakminus;


            AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249338776),type,outType,excuteingType,bakminus,backhaveerr,backerrhz));

            // Reaches AllComplete only when nothing is WaitToExecute, Executeing, Running or Paused,
            // no MinusOne or OtherInfo failures exist, and every task failed with a VSS error. For
            // example, 2 tasks with 2 VSS failures match.
            if (Excuting == 0 && Faild - backerrhz == 0 && Faild == (tempBackupTask - outType))
            {
                TaskComboxStatu = TaskRunState.AllComplete;
                IsExcuting = false;
                // The condition above requires bakminus to be 0, so this branch always sets
                // FailTaskCount to 0.
                FailTaskCount = bakminus;
                AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249336865),bakminus));
            }
            else if(Excuting > 0 && Faild > 0)
            {
                TaskComboxStatu = TaskRunState.Excuting;
                IsExcuting = true;
                FailTaskCount = 0;
                RefreshExecutingTasks();
                AppLogger3.LogInfo(ExecutionGuard.GetString(249337032));
            }
            else if(Excuting >0 && Faild == 0)
            {
                TaskComboxStatu = TaskRunState.Excuting;
                IsExcuting = true;
                FailTaskCount = 0;
                RefreshExecutingTasks();
                AppLogger3.LogInfo(ExecutionGuard.GetString(249337215));
            }
            else
            {
                TaskComboxStatu = TaskRunState.None;
                IsExcuting = false;
                FailTaskCount = 0;
                AppLogger3.LogInfo(ExecutionGuard.GetString(249337160));
            }
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249337111)+e.Message);
        }
    }
    private void ReturnToTaskList()
    {
        IsWaitCheck = false;
        // A null ExcutingBackupTasks counts as having no executing tasks.
        AppInfo.SendReport(TrackingEvent.Click, PageEvent.TaskList, ExcutingBackupTasks?.Any() == true
        ? ExecutionGuard.GetString(249337332)
            : ExecutionGuard.GetString(249323360));
    }

    private void ReportIdleTaskList()
    {
        // != true also covers a null collection, so the idle report is sent in that case.
        if (ExcutingBackupTasks?.Any() != true)
        {
            AppInfo.SendReport(TrackingEvent.Click, PageEvent.TaskList, ExecutionGuard.GetString(249337322));
        }
    }
    private void EditTaskPlan(Object parm)
    {
        var task = parm as BackupTaskModel;
        if (task?.BackupTaskCompleteInfo?.Task != null)
        {
            // The plan is reloaded only when the dialog is confirmed. GetResult blocks the calling
            // thread until the query finishes.
            if (DialogService.ShowCommonDialog(task.BackupTaskCompleteInfo.Task.TaskId, false).DialogResult)
            {
                var plan = BackupDataAccessHelper.Instance
                    .GetTaskExecutePlanByTaskIdAsync(task.BackupTaskCompleteInfo.Task.TaskId)
                    .GetAwaiter().GetResult();
                task.BackupTaskCompleteInfo.TaskPlanInfo = plan;
            }
        }
    }

    private void StartRefreshTimer() 
    {
        // This is a System.Threading.Timer. It fires once immediately (due time 0) and then every
        // 60 s, on a thread-pool thread, not the UI thread.
        refreshTimer = new Timer(OnRefreshRequested, null, 0, 60000);
    }
    private void StopRefreshTimer() 
    {
        // Setting the field to null lets StartRefreshTimer create a new timer and makes repeated
        // stops harmless. A callback that is already running may still finish after Dispose.
        refreshTimer?.Dispose();
        refreshTimer = null;
    }
    private void RefreshTaskPlanStates() 
    {
        // BackupTasks is enumerated under syncLock because the timer callback runs off the UI
        // thread. Changing the collection during this loop would throw.
        lock (syncLock) 
        {
            foreach (var item in BackupTasks)
            {
                if (item?.BackupTaskCompleteInfo?.TaskPlanInfo != null)
                {
                    //这个是为了刷新备份任务列表的执行状态
                    item.BackupTaskCompleteInfo.TaskPlanInfo = item.BackupTaskCompleteInfo.TaskPlanInfo;
                }
            }
        }
    }

    private void LoadTaskPlanInBackground(BackupTaskModel task) 
    {
        var runner = new BackupTaskRunner { TaskModel = task };
        // Runs without being awaited, so the caller never sees exceptions from LoadTaskPlan.
        Task.Run(new Action(runner.LoadTaskPlan));
    }
    #endregion

    #region  日志设置
    /// <summary>
    /// Converts Unix seconds to local time. For example, 86400 becomes one day after the epoch in
    /// UTC, then shifts to the local zone. Values too large for TimeSpan or DateTime throw.
    /// </summary>
    private DateTime TimeStampToDateTime(long timeStamp)
    {
        DateTime dTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        TimeSpan toNow = TimeSpan.FromSeconds(timeStamp);
        return dTime.Add(toNow).ToLocalTime();
    }
    public void RefreshLogs()
    {
        try
        {
            AppLogger3.LogInfo(ExecutionGuard.GetString(249337310));
            // Clearing the existing collections keeps the same instances, so anything bound to
            // them sees the change.
            if (BackLogTasks == null)
            {
                BackLogTasks = new ObservableCollection<BackupLogTaskInfo>();
                AppLogger3.LogDebug(ExecutionGuard.GetString(249337263));
            }
            else
            {
                BackLogTasks.Clear();
                AppLogger3.LogDebug(ExecutionGuard.GetString(249337217));
            }
            if (BackLogModels == null)
            {
                BackLogModels = new ObservableCollection<BackupLogModel>();
                AppLogger3.LogDebug(ExecutionGuard.GetString(249337422));
            }
            else
            {
                BackLogModels.Clear();
                AppLogger3.LogDebug(ExecutionGuard.GetString(249337375));
            }
            // 先加入特殊任务
            var allTask = new BackupLogTaskInfo
            {
                TaskId = -1,
                TaskName = ExecutionGuard.GetString(249337579),
                LastRunTime = DateTime.Now,
                Type = 2
            };
            BackLogTasks.Add(allTask);
            AppLogger3.LogDebug(ExecutionGuard.GetString(249337569));

            var optTask = new BackupLogTaskInfo
            {
                TaskId = -2,
                TaskName = ExecutionGuard.GetString(249300378),
                LastRunTime = DateTime.Now,
                Type = 1
            };
            BackLogTasks.Add(optTask);
            AppLogger3.LogDebug(ExecutionGuard.GetString(249337542));

            // 再加入数据库中的任务
            var tasks = BackupDataAccessHelper.Instance.GetAllBackupTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (tasks != null && tasks.Any())
            {
                // This compares the enum ordinals, so it depends on every failed or finished
                // status being numbered at or above Executefail.
                var execTasks = tasks.Where(t => t.TaskStatus >= (int)TaskExecuteStatus.Executefail).ToList();
                AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249337507),execTasks.Count));
                foreach (var task in execTasks)
                {
                    try
                    {
                        var logTask = new BackupLogTaskInfo
                        {
                            TaskId = (int)task.TaskId,
                            TaskName = task.TaskName,
                            LastRunTime = task.LastSuccessTime > 0
                                                                ? TimeStampToDateTime(task.LastSuccessTime)
                                                                : TimeStampToDateTime(task.CreateTime),
                            Type = 0
                        };

                        BackLogTasks.Add(logTask);
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError(string.Format(ExecutionGuard.GetString(249337703),task.TaskId,ex.Message));
                    }
                }
            }
            else
            {
                AppLogger3.LogInfo( ExecutionGuard.GetString(249337651));
            }
            // 一次性拿到全部日志
            BackupLogManager.Instance.RefreshAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var logs = BackupLogManager.Instance.LogCollection;

            if (logs != null && logs.Any())
            {
                foreach (BackupLogModel log in logs)
                {
                    BackLogModels.Add(log);
                }
                AppLogger3.LogDebug(string.Format(ExecutionGuard.GetString(249337604),logs.Count));
            }
            else
            {
                AppLogger3.LogDebug(ExecutionGuard.GetString(249337819));
            }
            // The default selection is the real task (Type 0) with the newest run time. If there
            // is none, it falls back to the first entry, which is always the -1 "all" entry added
            // above.
            var tempTask = BackLogTasks.Where(t => t.Type == 0).OrderByDescending(t => t.LastRunTime).FirstOrDefault();
            
            SelectLogTask = tempTask ?? BackLogTasks.FirstOrDefault();

            // ShowTaskLogs clears BackLogModels and refills it with the filtered logs for the
            // selection.
            ShowTaskLogs();

            AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249337784),BackLogTasks.Count,BackLogModels.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249335912) + ex.Message);
        }
    }
    private void ShowTaskLogs() 
    {
        try
        {
            // With no selection the current list is left as it is, not cleared.
            if (SelectLogTask == null)
                return;
            if (BackLogModels == null)
                BackLogModels = new ObservableCollection<BackupLogModel>();
            else
                BackLogModels.Clear();
            // 一次性拿到全部日志
            var logCol = BackupLogManager.Instance.LogCollection;
            // The list has already been cleared, so an empty log source leaves the view empty.
            if (logCol == null || !logCol.Any()) 
            { 
                return; 
            }

            // 过滤符合条件的日志
            var filteredLogs = new List<BackupLogModel>();
            switch (SelectLogTask.TaskId)
            {
                case -2: // 特殊任务：查看运行中的日志
                    // The -2 entry filters by the task status of each log, not by task id.
                    filteredLogs = logCol
                        .Where(log => log.TaskInfo?.TaskStatus == (int)BackupTaskStatus.Executeing).ToList();
                    break;
                case -1: // 特殊任务：查看所有任务日志
                    filteredLogs = logCol.ToList();
                    break;
                default:
                    filteredLogs = logCol
                        .Where(log => log.TaskId == SelectLogTask.TaskId)
                        .ToList();
                    break;
            }

            // Sorted newest first by OperateTime.
            filteredLogs = filteredLogs.OrderByDescending(log => log.OperateTime).ToList();

            foreach (var log in filteredLogs)
            {
                BackLogModels.Add(log);
            }


            AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249335852),SelectLogTask.TaskName,BackLogModels.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249336051) + ex.Message);
        }
    }


    /// <summary>
    /// 导出选择的任务的日志并打开所在的文件夹
    /// </summary>
    private void OpenLogPath()
    {
        try
        {
            if (SelectLogTask == null)
            {
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336002)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
                return;
            }

            var selectPath = string.Empty;

            // 使用 .NET Framework 4.5 兼容的 FolderBrowserDialog
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // 设置对话框属性
                folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                folderDialog.ShowNewFolderButton = true;

                // 显示对话框
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectPath = folderDialog.SelectedPath;
                }
            }

            // Cancelling the dialog leaves selectPath empty and ends the export.
            if (string.IsNullOrWhiteSpace(selectPath))
            {
                Logger.Info(ExecutionGuard.GetString(249335954) + selectPath);
                return;
            }
            DateTime now = DateTime.Now;
            // The export file name embeds the current time in the pattern from this format string.
            var formattedDate = now.ToString(ExecutionGuard.GetString(249336174));
            var dbCopyPath = Path.Combine(selectPath, ExecutionGuard.GetString(249336148) + formattedDate + ExecutionGuard.GetString(249336131));

            bool ret=false;

            // Settings are loaded before any export call uses them.
            LogReportWriter.LoadLabelOverrides();
            switch (SelectLogTask.TaskId)
            {
                case -2: // 特殊任务：查看运行中的日志
                    ret=LogReportWriter.ExportFilteredLogs(dbCopyPath);
                    break;
                case -1: // 特殊任务：查看所有任务日志
                    ret=LogReportWriter.ExportAllLogs(dbCopyPath);
                    break;
                default:
                    ret=LogReportWriter.ExportTaskLogs(SelectLogTask.TaskId, dbCopyPath);
                    break;
            }
            if (ret)
            {
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336120)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Success);
            }
            else 
            {
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336075)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)),null,MessageLevel.Warning);
            }
            // 打开文件所在目录
            if (!string.IsNullOrEmpty(dbCopyPath))
            {
                try
                {
                    string directoryPath = Path.GetDirectoryName(dbCopyPath);
                    if (Directory.Exists(directoryPath))
                    {
                        // The path is wrapped in quotes so folders with spaces are passed as one
                        // argument.
                        System.Diagnostics.Process.Start(ExecutionGuard.GetString(249310965), "\"" + directoryPath + "\"");
                    }
                    else
                    {
                        Logger.Error(ExecutionGuard.GetString(249336287) + dbCopyPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ExecutionGuard.GetString(249336265) + ex.Message);
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249336239) + ex.Message);
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336075)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
        }
    }

    private void OpenLogFileFolder(object parm)
    {
        // Arguments that are null or not a BackupLogModel are ignored.
        var log = parm as BackupLogModel;
        if (!string.IsNullOrEmpty(log?.BackupFilePath))
        {
            try
            {
                // 获取文件所在目录
                string directoryPath = Path.GetDirectoryName(log.BackupFilePath);

                // 检查目录是否存在
                if (Directory.Exists(directoryPath))
                {
                    Process.Start(ExecutionGuard.GetString(249310965), "\"" + directoryPath + "\"");
                }
                else
                {
                    Logger.Error(ExecutionGuard.GetString(249336206) + log.BackupFilePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ExecutionGuard.GetString(249336265) + ex.Message);
            }
        }
    }

    /// <summary>
    /// 清理选择的任务的日志
    /// </summary>
    private void ClearTaskLog() 
    {
        try
        {
            if (SelectLogTask == null)
            {
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336439)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)),null,MessageLevel.Warning);
                return;
            }
            string datastr = string.Empty;

            // A null task name is replaced by a translated default before it goes into the message
            // and the log.
            string tastName = SelectLogTask.TaskName ?? LanguageManager.Translate(ExecutionGuard.GetString(249336398));

            int taskId = SelectLogTask.TaskId ;
            
            if (taskId == -2)
                datastr = LanguageManager.Translate(ExecutionGuard.GetString(249336575));
            else if(taskId == -1)
                datastr =LanguageManager.Translate(ExecutionGuard.GetString(249336362));
            else
                datastr =string.Format( LanguageManager.Translate(ExecutionGuard.GetString(249336522)),tastName);

            // Only an explicit true proceeds; cancelling or closing the dialog takes the else
            // branch.
            if (DialogService.ShowSyncBoolDialog(datastr, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Warning) == true)
            {
                AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249336469),tastName,SelectLogTask.TaskId));

                // 清理日志
                int count=0;
                switch (SelectLogTask.TaskId)
                {
                    case -2: // 特殊任务：查看运行中的日志
                        count=DeleteUserImportLogs();
                        break;
                    case -1: // 特殊任务：查看所有任务日志
                        count=DeleteAllBackupLogs();
                        break;
                    default: // 查看指定任务的日志
                        count=DeleteLogsForTask(SelectLogTask.TaskId);
                        break;
                }
                // Zero deleted still counts as success. Only a negative count is reported as a
                // failure.
                if (count >= 0)
                {
                    ShowTaskLogs();
                    AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249336670),count));
                    DialogService.StartAsyncDialog(string.Format(LanguageManager.Translate(ExecutionGuard.GetString(249336635)),count), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Success);
                }
                else { AppLogger3.LogError(ExecutionGuard.GetString(249336584)); DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336821)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning); }
            }
            else
            {
                AppLogger3.LogInfo(ExecutionGuard.GetString(249336766));
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249339344)+ex.Message);

            // The raw exception message is appended after the translated text.
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249336739)) +ExecutionGuard.GetString(249332555)+ ex.Message, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
        }
    }
    #endregion
}
