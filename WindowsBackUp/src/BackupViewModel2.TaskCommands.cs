using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;
using BackupType = WindowsBackUp.Models.Enums.BackupType;

public sealed partial class BackupViewModel2 : DiskViewModel
{
    /// <summary>
    /// 任务暂停
    /// </summary>
    /// <param name="obj">选中的备份项</param>
    public void CancelBackupTask(object obj)
    {
        // Nothing happens until the user confirms. Declining returns before the loading indicator
        // is turned on.
        if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249332086)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Warning))
        {
            return;
        }

        Messenger.Default.Send(true, MsgType.Load);
        var taskModel = obj as BackupTaskModel;
        if (taskModel == null)
        {
            return;
        }
        try
        {
            AppLogger3.LogInfo($"SystemInfo ---> Backup ---> TaskPauseAsync ---> TaskName :{taskModel.BackupTaskCompleteInfo?.Task?.TaskName} ---> TaskId :{taskModel.BackupTaskCompleteInfo?.Task?.TaskId}");
            // Only tasks that are not Failed are sent to the service. A Failed task has no running
            // job to stop, so it is only reset locally to Ready and the lists are redrawn.
            if (taskModel.BackupTaskExcuteType != TaskStatus2.Failed)
            {
                var communicationSend = new BaseLibCommunicationSendInfo<StopMessage>
                {
                    Request_cmd = 1,
                    Control_cmd = ControlCommand.Pause,
                    Module_id = BackupScenario.BackUpAndRestore,
                    Has_data = true
                };
                StopMessage message = new StopMessage
                {
                    Backup_guid = taskModel.Backup_Guid,
                    Trigger_control = 4
                };
                var json = SerializableHelper.SerializeJsonCaseName(message);

                // Data_size is the byte length of the serialized message in the system default
                // ANSI code page, not UTF-8. For a 50-character ASCII-only JSON this gives 50. It
                // must be recomputed from the same serialization if the message changes.
                communicationSend.Data_size = Encoding.Default.GetByteCount(json);
                communicationSend.Data = message;

                // Blocks the calling thread for 200 ms before the state is read again. Any state
                // change made during that delay decides which branch below runs.
                Thread.Sleep(200);
                // The command is sent only for Paused or Running tasks. Every other state just
                // clears the loading indicator.
                if (taskModel.BackupTaskExcuteType == TaskStatus2.Paused || taskModel.BackupTaskExcuteType == TaskStatus2.Running)
                {
                    // The model shows Cancelled as soon as the command goes out, even though the
                    // control command is Pause. A send that fails puts the previous state back.
                    var previousState = taskModel.BackupTaskExcuteType;
                    taskModel.BackupTaskExcuteType = TaskStatus2.Cancelled;
                    if (!SharedMemoryPipeClient.GetInstance().SendSucceeded(communicationSend))
                    {
                        taskModel.BackupTaskExcuteType = previousState;
                        Messenger.Default.Send(false, MsgType.Load);
                    }
                }
                else
                {
                    Messenger.Default.Send(false, MsgType.Load);
                }
                AppLogger3.LogInfo($"SystemInfo ---> Backup ---> TaskPauseAsync ---> {taskModel.BackupTaskCompleteInfo?.Task?.TaskName}");

            }
            else
            {
                // Failed tasks are reset to Ready with zeroed counters, then the task list and
                // status view are refreshed.
                UpdateTaskPaused(taskModel);
                RefreshBackupTaskList();
                UpdateTaskComboxStatus();
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"SystemInfo ---> Backup ---> TaskPaused ---> {ex.Message}");
            return;
        }
    }

    /// <summary>
    /// 将任务重置为就绪状态
    /// </summary>
    /// <param name="backTask"></param>
    private void UpdateTaskPaused(BackupTaskModel backTask)
    {
        // Despite its name, this puts the task back to Ready. It zeroes progress, size and times,
        // and clears the loading indicator.
        try
        {
            backTask.BackupTaskExcuteType = TaskStatus2.Ready;
            backTask.Progress = 0;
            backTask.BackupedSize = 0;
            backTask.ElapsedTime = TimeSpan.Zero;
            backTask.RemainingTime = TimeSpan.Zero;
            Messenger.Default.Send(false, MsgType.Load);
            AppLogger3.LogInfo($"SystemInfo ---> Backup ---> UpdateTaskPaused ---> {backTask.BackupTaskCompleteInfo?.Task?.TaskName}");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"SystemInfo ---> Backup ---> UpdateTaskPaused ---> {ex.Message}");
            return;
        }
    }

    /// <summary>
    ///任务打开目标路径
    /// </summary>
    /// <param name="obj">选中的备份项</param>
    public void OpenBackupFolder(object obj)
    {
        try
        {
            var taskModel = obj as BackupTaskModel;
            // A missing task model only writes to the log. An empty path and a missing folder both
            // show the same warning dialog.
            if (taskModel?.BackupTaskCompleteInfo?.Task != null)
            {
                var path = taskModel.BackupTaskCompleteInfo.Task.FileSavePath;
                if (!string.IsNullOrEmpty(path))
                {
                    if (Directory.Exists(path))
                    {
                        // The path is quoted so that a folder with spaces reaches Explorer as one
                        // argument.
                        Process.Start("explorer.exe", $"\"{path}\"");
                        AppLogger3.LogInfo($"SystemInfo ---> Backup ---> OpenTaskPath: {path}");
                    }
                    else
                    {
                        AppLogger3.LogError($"SystemInfo ---> Backup ---> OpenTaskPath: Backup task path does not exist: {path}");
                        DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249332280)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
                    }
                }
                else
                {
                    AppLogger3.LogError($"SystemInfo ---> Backup ---> OpenTaskPath: Backup task path is empty, please set backup task storage path!");
                    DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249332280)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
                }

            }
            else
            {
                AppLogger3.LogError($"SystemInfo ---> Backup ---> OpenTaskPath: Task Parameter is empty!");
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"SystemInfo ---> Backup ---> OpenTaskPath: {ex.Message}");
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249332597)) + ExecutionGuard.GetString(249332555) + ex.Message, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
        }
    }

    //任务开始备份
    private void RestartBackupTask(object obj)
    {
        try
        {
            if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249332546)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Warning))
            {
                AppLogger3.LogInfo(ExecutionGuard.GetString(249332499));
                return;
            }
            var task = obj as BackupTaskModel;
            if (task?.BackupTaskCompleteInfo?.Task != null)
            {
                long taskId = task.BackupTaskCompleteInfo.Task.TaskId;
                // Only Failed or Cancelled tasks may be resubmitted. Any other state is refused
                // with a warning.
                if (task.BackupTaskExcuteType == TaskStatus2.Failed || task.BackupTaskExcuteType == TaskStatus2.Cancelled)
                {
                    AppLogger3.LogInfo($"{Consts.LangModel.Backup.SystemInfo} ---> Backup ---> {string.Format(Consts.LangModel.Backup.PleaseFirstDeleteTaskAndReExecute, taskId, task.BackupTaskCompleteInfo.Task.TaskName)}!");
                    // Progress, size, times and the failure code are cleared before submitting, so
                    // the view starts from zero. They stay cleared even if the submit fails.
                    task.Progress = 0;
                    task.BackupedSize = 0;
                    task.ResetTimeInfo();
                    task.FailedResult = ErrorCode.None;
                    // The state becomes Running only when StartBackupTask reports success. On
                    // failure the previous Failed or Cancelled state remains.
                    if (StartBackupTask(taskId, false))
                    {
                        task.BackupTaskExcuteType = TaskStatus2.Running;
                        AppLogger3.LogInfo(string.Format(Consts.LangModel.Backup.SubmitResumeTaskSucceeded, taskId));
                    }
                    else
                    {
                        AppLogger3.LogError(string.Format(Consts.LangModel.Backup.SubmitResumeTaskFailed, taskId));
                    }
                }
                else
                {
                    AppLogger3.LogInfo(string.Format(Consts.LangModel.Backup.ThisTaskCanNotBeProcessed, taskId, task.BackupTaskExcuteType));
                    DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249338938)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
                }
            }
            else
            {
                AppLogger3.LogError(ExecutionGuard.GetString(249338888));
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.GetString(249339104) + ex.Message);
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339061)) + ExecutionGuard.GetString(249332555) + ex.Message, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
        }
    }

    //任务删除
    private void DeleteBackupTask(object obj)
    {
        try
        {
            //获取选中行数据
            var deleteTask = obj as BackupTaskModel;
            if (deleteTask?.BackupTaskCompleteInfo?.Task != null)
            {
                var taskId = deleteTask.BackupTaskCompleteInfo.Task.TaskId;
                string name = deleteTask.BackupTaskCompleteInfo.Task.TaskName;
                if (!DialogService.ShowSyncBoolDialog(string.Format(LanguageManager.Translate(ExecutionGuard.GetString(249339020)), name), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Warning))
                {
                    return;
                }
                AppLogger3.LogInfo($"SystemInfo ---> Backup ---> TaskDelete ---> TaskId:{taskId}---> TaskName:{name}");
                // Reported before any deletion, while the task still exists.
                BackupReports.ReportSuccessAge(deleteTask);
                // Running or Paused tasks are stopped first. CancelBackupTask asks for its own
                // confirmation. Declining it, or a stop command that is not sent, leaves the task
                // running, and then it is not deleted.
                if (deleteTask.BackupTaskExcuteType == TaskStatus2.Running || deleteTask.BackupTaskExcuteType == TaskStatus2.Paused)
                {
                    CancelBackupTask(obj);
                    if (deleteTask.BackupTaskExcuteType == TaskStatus2.Running || deleteTask.BackupTaskExcuteType == TaskStatus2.Paused)
                    {
                        return;
                    }
                    AppLogger3.LogInfo(ExecutionGuard.GetString(249339182).Length >= 0 ? string.Format(ExecutionGuard.GetString(249339182), taskId) : string.Empty);
                }
                // Blocks the calling thread until the soft delete finishes. Nothing else changes
                // unless this returns true.
                if (BackupDataAccessHelper.Instance.SoftDeleteBackupTaskAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    // The task is removed from both in-memory lists only after the stored task is
                    // soft-deleted. Either list may be null.
                    if (BackupTasks?.Contains(deleteTask) ?? false)
                    {
                        BackupTasks.Remove(deleteTask);
                    }
                    if (ExcutingBackupTasks?.Contains(deleteTask) ?? false)
                    {
                        ExcutingBackupTasks.Remove(deleteTask);
                    }
                    // Log removal and plan removal each have their own try block. A failure there
                    // is only logged and does not stop the refresh or the success dialog, because
                    // the task counts as deleted once its own record is.
                    try
                    {
                        var cout = DeleteLogsForTask((int)taskId);
                        AppLogger3.LogInfo($"SystemInfo ---> Backup ---> SoftDeleteBackupLogByTaskIdAsync ---> TaskId:{taskId}---> Count:{cout}");
                        if (IsBackupLog)
                        {
                            RefreshLogs();
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError($"SystemInfo ---> Backup ---> SoftDeleteBackupLogByTaskIdAsync ---> {ex.Message}");
                    }
                    try
                    {
                        // The task's execution plans are soft-deleted so that it is not scheduled
                        // again.
                        BackupDataAccessHelper.Instance.SoftDeleteTaskExecutePlanByTaskIdAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError($"SystemInfo ---> Backup ---> SoftDeleteTaskExecutePlanByTaskIdAsync ---> {ex.Message}");
                    }
                    // The list, status view and summary are all refreshed so that counts drop the
                    // deleted task.
                    RefreshBackupTaskList();
                    UpdateTaskComboxStatus();
                    RefreshBackupSummary();
                    AppLogger3.LogInfo(string.Format(Consts.LangModel.Backup.SoftDeleteBackupTaskAsync, taskId));
                    DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339505)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Success);
                }
                else
                {
                    AppLogger3.LogError(string.Format(Consts.LangModel.Backup.SoftDeleteBackupTaskFailed, taskId));
                    DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339427)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
                }
            }
            else
            {
                AppLogger3.LogError($"{Consts.LangModel.Backup.SystemInfo} ---> Backup ---> TaskDelete ---> ParamData Error!");
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"{Consts.LangModel.Backup.SystemInfo} ---> Backup --->TaskDelete ---> {Consts.LangModel.Backup.DeleteTaskFailed}" + ex.Message);
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339570)) + ExecutionGuard.GetString(249332555) + ex.Message, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
        }

    }

    /// <summary>
    /// 重新备份任务
    /// </summary>
    /// <param name="obj">选中的备份项</param>
    private void TaskReStart(object obj)
    {
        try
        {
            //获取选中行数据
            var reBackupTask = obj as BackupTaskModel;
            if (reBackupTask?.BackupTaskCompleteInfo?.Task != null)
            {
                var taskId = reBackupTask.BackupTaskCompleteInfo.Task.TaskId;
                var name = reBackupTask.BackupTaskCompleteInfo.Task.TaskName;
                //备份类型
                var backupType = reBackupTask.BackupTaskCompleteInfo.Task.TaskType;
                CanNoneBackupType canBackupType = CanNoneBackupType.None;
                AppLogger3.LogInfo($"{Consts.LangModel.Backup.SystemInfo} ---> {Consts.LangModel.Backup.Task} ---> {Consts.LangModel.Backup.BackupAgain} ---> TaskId:{taskId} ---> TaskName:{name}");

                // Disk maps to DiskPart. Any task type other than Disk, System or Files is passed
                // on as None.
                switch (backupType)
                {
                    case BackupType.Disk:
                        canBackupType = CanNoneBackupType.DiskPart;
                        break;
                    case BackupType.System:
                        canBackupType = CanNoneBackupType.System;
                        break;
                    case BackupType.Files:
                        canBackupType = CanNoneBackupType.Files;
                        break;
                    default:
                        break;
                }
                // This opens the backup page for the same task id with a preselected type. No
                // confirmation is asked, unlike cancel, resume and delete.
                RestorePageParameter pageParameter = new RestorePageParameter()
                {
                    InvokeType = SystemRestoreInvokeType.BackupTaskInvoke,
                    CurrentBackupTaskType = canBackupType,
                    Task_ID = taskId
                };
                Messenger.Default.Send(pageParameter, MsgType.BackupRestoreAllType);
                AppLogger3.LogInfo($"{Consts.LangModel.Backup.SystemInfo} ---> Backup ---> ReBackupTask ---> TaskId: {taskId}!");
            }
            else
            {
                AppLogger3.LogError($"{Consts.LangModel.Backup.SystemInfo} ---> Backup ---> ReBackupTask ---> ParamData Error!");
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339659)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError($"{Consts.LangModel.Backup.SystemInfo} ---> Backup ---> ReBackupTask ---> {Consts.LangModel.Backup.ReBackupTaskFailed}!" + ex.Message);
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249339835)) + ExecutionGuard.GetString(249332555) + ex.Message, LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Warning);
            return;
        }
    }

    /// <summary>
    /// 启动基础库服务
    /// </summary>
    /// <returns></returns>
    private bool StartBaseLibrary()
    {
        BaseLibCommunicationSendInfo<string> data;
        try
        {
            // Once the start command has succeeded, it is never sent again and this method returns
            // true. A failed send leaves the flag false, so the next call tries again.
            if (!IsBaseLibraryStarted)
            {
                AppLogger3.LogInfo(Consts.LangModel.Backup.BackupStartService);
                data = new BaseLibCommunicationSendInfo<string>
                {
                    Request_cmd = 1,
                    Control_cmd = ControlCommand.Start,
                    Module_id = BackupScenario.BackUpAndRestore,
                    Has_data = false,
                    Data = string.Empty
                };
                // The flag takes the result of SendCommand directly, so it becomes true only on a
                // successful send.
                IsBaseLibraryStarted = SharedMemoryPipeClient.GetInstance().SendSucceeded<string>(data);
                if (IsBaseLibraryStarted)
                {
                    AppLogger3.LogInfo(Consts.LangModel.Backup.BackupStartService + "" + Consts.LangModel.Backup.Succeeded);
                }
                else
                {
                    AppLogger3.LogError(Consts.LangModel.Backup.BackupStartService + "" + Consts.LangModel.Backup.Failed);
                }
                return IsBaseLibraryStarted;
            }
            else
            {
                AppLogger3.LogDebug(Consts.LangModel.Backup.IsBaseLibraryStarted);
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(Consts.LangModel.Backup.StartServiceFailed + "" + ex.Message);
            // An exception returns false and leaves IsBaseLibraryStarted unchanged.
            return false;
        }
    }
}
