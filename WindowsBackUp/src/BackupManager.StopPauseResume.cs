/*
 * Stops, pauses and resumes backup jobs, restarts failed or cancelled jobs, and opens a job's
 * backup folder. File backups go through SendTaskCommand, which runs the request on a background
 * task; HandleTaskCommandResult then applies the outcome. System and disk stops go through
 * StopBackupTask, which marks the job Cancelled and records it in CancelledBackupGuid.
 * ReleaseTaskAfterStop undoes that mark when the request fails. HandleBackupStopResponse finishes
 * the stop when the service reports it. RunningTaskIds, FileTaskIds and CancelledBackupGuid are
 * shared across these methods, and each path must clear what it set and turn off the Load
 * indicator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupManager : ViewModelBase2
{
    // 停止备份
    public void StopBackupTask(object para)
    {
        // A missing model, info or task gives -1, which can never pass the non-negative check
        // below.
        var taskId = (para as BackupTaskModel)?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1;
        // The confirmation dialog appears only when the task id is not in RunningTaskIds. Tasks
        // already in that set skip the prompt. If the user declines the prompt, the method returns
        // before the Load indicator is turned on.
        if (!(taskId >= 0 && RunningTaskIds.Contains(taskId))
            && !DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.Get(1380056851)),
                Localizer.Translate(StringResources.Get(1379994538)),
                Localizer.Translate(StringResources.Get(1379993552)), MessageLevel.Warning))
        {
            return;
        }

        Messenger.Default.Send(true, MsgType.Load);
        if (!(para is BackupTaskModel backupTask))
        {
            return;
        }

        try
        {
            AppLogger3.LogInfo(string.Format(StringResources.Get(1380056872),
                backupTask.BackupTaskCompleteInfo?.Task?.TaskName,
                backupTask.BackupTaskCompleteInfo?.Task?.TaskId));
            // File backups that have not failed use the per-task command path in SendTaskCommand.
            // That path does its own state checks and clears the Load indicator.
            var stopBackup = backupTask.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files
                             && backupTask.BackupTaskExcuteType != TaskStatus2.Failed;
            if (stopBackup)
            {
                SendTaskCommand(backupTask, ControlAction2.Stop);
                return;
            }

            // A failed task has nothing left to stop on the service side, so it is only reset to
            // Ready and the lists are refreshed.
            if (backupTask.BackupTaskExcuteType == TaskStatus2.Failed)
            {
                ResetTaskState(backupTask);
                RefreshBackupTaskList();
                UpdateTaskStatus();
                return;
            }

            // 如果备份guid为空
            if (string.IsNullOrWhiteSpace(backupTask.Backup_Guid))
            {
                AppLogger3.LogError(StringResources.Get(1380040959));

                Messenger.Default.Send(false, MsgType.Load);
                return;
            }

            // 请求服务，发送停止命令
            var sendInfo = this.BuildStopRequest(backupTask, ControlAction2.Stop);

            //停顿200毫秒，让服务端状态刷新
            Thread.Sleep(200);

            // Only a Paused or Running system or disk backup is sent a stop. Any other state only
            // clears the Load indicator below.
            if (backupTask.BackupTaskExcuteType == TaskStatus2.Paused
                || backupTask.BackupTaskExcuteType == TaskStatus2.Running)
            {
                // Only one system or disk stop may be pending at a time. A non-empty
                // CancelledBackupGuid means another stop is still waiting for its response, so
                // this request is dropped and its RunningTaskIds entry is released.
                void OperateBackupItem()
                {
                    if (!string.IsNullOrWhiteSpace(CancelledBackupGuid))
                    {
                        AppLogger3.LogWarn(StringResources.Get(1380040868) + backupTask.Backup_Guid
                                           + StringResources.Get(1380040823) + CancelledBackupGuid
                                           + StringResources.Get(1380002520));
                        RunningTaskIds.Remove(backupTask.BackupTaskCompleteInfo.Task.TaskId);
                        Messenger.Default.Send(false, MsgType.Load);
                        return;
                    }
                    // The task is marked Cancelled before the service answers. The previous state
                    // is kept in tmpState so that ReleaseTaskAfterStop can restore it if the
                    // request fails.
                    var tmpState = backupTask.BackupTaskExcuteType;
                    CancelledBackupGuid = backupTask.Backup_Guid;
                    backupTask.BackupTaskExcuteType = TaskStatus2.Cancelled;
                    Task.Run(() =>
                    {
                        var backupInfo = backupTask;
                        // 请求服务
                        // The pipe reply carries only an error code; the stop itself ends with a
                        // finish record that HandleBackupStopResponse completes later.
                        var responseResult = SharedMemoryPipeClient.GetInstance().SendMessage(sendInfo);
                        if (responseResult != null && responseResult.Error_code == ErrorCode.None)
                        {
                            ReleaseTaskAfterStop(backupInfo, tmpState, true, null);
                        }
                        else
                        {
                            ReleaseTaskAfterStop(backupInfo, tmpState, false, (responseResult == null ? EPipErrorCode.Failed.ToString() : responseResult.Error_code.ToString()));
                        }
                    });
                }

                OperateBackupItem();
                // If the local function dropped this request because another stop was pending, the
                // task is not Cancelled under this guid. In that case the method returns without
                // logging a stop.
                if (backupTask.BackupTaskExcuteType != TaskStatus2.Cancelled
                    || !string.Equals(CancelledBackupGuid, backupTask.Backup_Guid))
                {
                    return;
                }
            }
            else
            {
                Messenger.Default.Send(false, MsgType.Load);
            }
            AppLogger3.LogInfo(StringResources.Get(1380040706) + backupTask.BackupTaskCompleteInfo?.Task?.TaskName);
        }
        catch (Exception e)
        {
            AppLogger3.LogError(StringResources.Get(1380040761) + e.Message);
        }
    }

    private BaseLibCommunicationSendInfo<StopMessage> BuildStopRequest(BackupTaskModel backupTask, ControlAction2 cmd)
    {
        // Any task type other than System is sent as a disk backup request.
        var taskType = backupTask.BackupTaskCompleteInfo.Task.TaskType == BackupType.System
            ? RequestCommand.SystemBackup
            : RequestCommand.DiskBackup;
        // The payload carries only the backup guid. Data_size is the UTF-8 byte count of its JSON
        // form.
        var data = new StopMessage()
        {
            Backup_guid = backupTask.Backup_Guid
        };
        // 构造请求数据
        var pipeSendInfo = new BaseLibCommunicationSendInfo<StopMessage>()
        {
            Request_cmd = (int)taskType,
            Control_cmd = (ControlCommand)cmd,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = System.Text.Encoding.UTF8.GetByteCount(SerializableHelper.SerializeJsonCaseName(data)),
            Data = data,
        };
        return pipeSendInfo;
    }

    /// <summary>
    /// Applies the result of a pause or resume. Every call first clears isCancelRequested and the
    /// Load indicator, whatever the outcome.
    /// </summary>
    private void SetPauseResumeState(BackupTaskModel backupTask, ControlAction2 cmd, bool success)
    {
        isCancelRequested = false;
        Messenger.Default.Send(false, MsgType.Load);
        if (!success)
        {
            AppLogger3.LogError(string.Format(StringResources.Get(1380041172), cmd, backupTask?.Backup_Guid));
            return;
        }

        if (backupTask == null)
        {
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380041105), cmd));
            return;
        }

        // A pause is applied only to a Running task, and any other command only to a Paused task.
        // A task already in another state is left as it is and a warning is logged.
        var expectedState = cmd == ControlAction2.Paused ? TaskStatus2.Running : TaskStatus2.Paused;
        if (backupTask.BackupTaskExcuteType != expectedState)
        {
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380041053), cmd,
                backupTask.BackupTaskCompleteInfo?.Task?.TaskId, backupTask.BackupTaskExcuteType));
            return;
        }

        if (cmd == ControlAction2.Paused)
        {
            backupTask.BackupTaskExcuteType = TaskStatus2.Paused;
            // The pause text is shown only when at least one task is executing and every executing
            // task is paused. For example, with two executing tasks of which only one is paused,
            // the text is hidden.
            IsShowPauseText = ExcutingBackupTasks?.Any() == true && ExcutingBackupTasks.All(t => t.BackupTaskExcuteType == TaskStatus2.Paused);
        }
        else
        {
            backupTask.BackupTaskExcuteType = TaskStatus2.Running;
            IsShowPauseText = false;
        }
        RefreshBackupTaskList();
        UpdateTaskStatus();
        // Scrolling restarts only on a resume, after the lists and status are refreshed.
        if (cmd == ControlAction2.Continue) StartScrolling();
        AppLogger3.LogInfo(string.Format(StringResources.Get(1380040965), cmd, backupTask.Backup_Guid, backupTask.BackupTaskExcuteType));
    }

    /// <summary>
    /// Finishes a system or disk stop request. On success it only logs, leaving the task Cancelled
    /// and CancelledBackupGuid set until the service's stop response arrives.
    /// </summary>
    private void ReleaseTaskAfterStop(BackupTaskModel backupTask, TaskStatus2 type, bool success, string errCode)
    {
        isCancelRequested = false;
        Messenger.Default.Send(false, MsgType.Load);
        if (success)
        {
            AppLogger3.LogInfo(StringResources.Get(1380041460) + backupTask?.Backup_Guid + StringResources.Get(1380041358));
            return;
        }

        // On failure, the optimistic Cancelled state is rolled back to the state saved before the
        // request. A task that has since moved to another state is not touched.
        if (backupTask != null && backupTask.BackupTaskExcuteType == TaskStatus2.Cancelled)
        {
            backupTask.BackupTaskExcuteType = type;
            RefreshBackupTaskList();
            UpdateTaskStatus();
        }

        // The pending-stop marker is cleared only if it belongs to this task, using a
        // case-insensitive comparison. This leaves room for a new stop request.
        if (string.Equals(CancelledBackupGuid, backupTask?.Backup_Guid, StringComparison.OrdinalIgnoreCase))
        {
            CancelledBackupGuid = null;
        }

        // The task id is released from RunningTaskIds only if it is a valid id of zero or more.
        var id = (backupTask?.BackupTaskCompleteInfo?.Task?.TaskId) ?? -1;
        if (id >= 0) RunningTaskIds.Remove(id);

        AppLogger3.LogError(StringResources.Get(1380041298) + backupTask?.Backup_Guid + StringResources.Get(1380052337)
                            + (errCode ?? StringResources.Get(1380041320)) + StringResources.Get(1380002520));
    }

    /// <summary>
    /// Returns true when the response was consumed as a stop completion, and false when another
    /// handler should process it. Only finished system or disk responses are considered, and only
    /// while a stop is pending.
    /// </summary>
    private bool HandleBackupStopResponse(BaseLibCommunicationInfo<string> recInfo)
    {
        if (recInfo.Status != ExecutionStage.Finish)
        {
            return false;
        }
        BackupType backType;
        if ((RequestCommand)recInfo.Request_cmd == RequestCommand.SystemBackup)
        {
            backType = BackupType.System;
        }
        else if ((RequestCommand)recInfo.Request_cmd == RequestCommand.DiskBackup)
        {
            backType = BackupType.Disk;
        }
        else
        {
            return false;
        }

        var backupGuid = CancelledBackupGuid;
        if (string.IsNullOrWhiteSpace(backupGuid))
        {
            return false;
        }

        // If the cancelled task no longer exists in the list, the marker is cleared and the
        // response is treated as handled.
        var backupTask = BackupTasks?.FirstOrDefault(x => x.Backup_Guid == backupGuid);
        if (backupTask == null)
        {
            AppLogger3.LogWarn(StringResources.Get(1380041275) + backupGuid + StringResources.Get(1380041724));
            CancelledBackupGuid = null;
            return true;
        }
        // A type mismatch means the response is for a different backup kind, so the marker is kept
        // for the matching response.
        if (backupTask.BackupTaskCompleteInfo == null || backupTask.BackupTaskCompleteInfo.Task?.TaskType != backType)
        {
            return false;
        }

        // If another Paused or Running task outside RunningTaskIds is still active, the stop is
        // not completed yet. The response is consumed and the marker is kept.
        var any = BackupTasks?.Any(x =>
                                       (x.BackupTaskExcuteType == TaskStatus2.Paused ||
                                        x.BackupTaskExcuteType == TaskStatus2.Running) &&
                                       x.Backup_Guid != backupGuid && !RunningTaskIds.Contains(x.BackupTaskCompleteInfo.Task.TaskId)) ??
                  false;
        if (any)
        {
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380041621), backupGuid, backType));
            return true;
        }

        CancelledBackupGuid = null;

        // The stopped task records Stop as its failure reason and is then reset to Ready with its
        // progress and times cleared.
        backupTask.FailedResult = ErrorCode.Stop;
        ResetTaskState(backupTask);
        // A task that was in RunningTaskIds is deleted from the list instead of staying as a Ready
        // entry, and no refresh follows here.
        if (RunningTaskIds.Remove(backupTask.BackupTaskCompleteInfo.Task.TaskId))
        {
            DeleteBackupTask(backupTask);
            return true;
        }

        IsShowPauseText = false;
        RefreshBackupTaskList();
        UpdateTaskStatus();
        UpdateExecutingState();
        AppLogger3.LogInfo(string.Format(StringResources.Get(1380041582), backupTask.Backup_Guid, recInfo.Error_code));
        return true;
    }

    /// <summary>
    /// Checks whether a successful finish reply can be matched to exactly one active system or disk
    /// task. If so, it builds a completion message and passes it to HandlePipeResponse.
    /// </summary>
    private void NotifyDiskBackupFinished(BaseLibCommunicationInfo<string> recInfo)
    {
        if (recInfo.Status != ExecutionStage.Finish || recInfo.Error_code != ErrorCode.None)
        {
            return;
        }
        // While a stop is pending, the finish reply belongs to that stop, so no completion is
        // built.
        if (!string.IsNullOrWhiteSpace(CancelledBackupGuid))
        {
            AppLogger3.LogWarn(StringResources.Get(1380041947));
            return;
        }
        BackupType backType;
        if ((RequestCommand)recInfo.Request_cmd == RequestCommand.SystemBackup)
        {
            backType = BackupType.System;
        }
        else if ((RequestCommand)recInfo.Request_cmd == RequestCommand.DiskBackup)
        {
            backType = BackupType.Disk;
        }
        else
        {
            return;
        }
        var doingBackupTask = (BackupTasks ?? Enumerable.Empty<BackupTaskModel>()).Where(x => x.BackupTaskExcuteType == TaskStatus2.Running || x.BackupTaskExcuteType == TaskStatus2.Paused).ToList();
        // With zero or several Running or Paused tasks, the reply cannot be tied to one task, so
        // nothing is done.
        if (doingBackupTask.Count != 1)
        {
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380041808), backType, doingBackupTask.Count));
            return;
        }
        var backupTask = doingBackupTask[0];
        // The task must have reached its full size. For example, with TotalSize 100, BackupedSize
        // 100 passes, while BackupedSize 99 or a TotalSize of 0 is rejected.
        if (backupTask.TotalSize <= 0 || backupTask.BackupedSize < backupTask.TotalSize)
        {
            AppLogger3.LogWarn(StringResources.Get(1380041787) + backupTask.Backup_Guid + StringResources.Get(1380042188));
            return;
        }
        // The built reply copies the original module and request command, with a finished stage
        // and no error. Only the backup guid is set in the payload.
        var backCompleteData = new DiskBackUpPipeFailReceiveInfo()
        {
            Backup_guid = backupTask.Backup_Guid,
        };
        // 构造数据
        var backRecInfo = new BaseLibCommunicationInfo<string>()
        {
            Module_id = recInfo.Module_id,
            Request_cmd = recInfo.Request_cmd,
            Status = ExecutionStage.Finish,
            Error_code = ErrorCode.None,
            Data_type = (int)PipeMessageType.Exception,
            Data = SerializableHelper.SerializeJsonCaseName(backCompleteData),
        };
        AppLogger3.LogInfo(StringResources.Get(1380042121) + backupTask.Backup_Guid + StringResources.Get(1380002520));
        HandlePipeResponse(backRecInfo);
    }

    /// <summary>
    /// Sends a pause, resume or stop for a file backup on a background task. FileTaskIds holds the
    /// task id while the command is in flight.
    /// </summary>
    private void SendTaskCommand(BackupTaskModel backupTask, ControlAction2 cmd)
    {
        var taskId = backupTask?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1;

        // Only a stop has bookkeeping from StopBackupTask to undo, namely the RunningTaskIds entry
        // and the Load indicator. A rejected pause or resume leaves both as they are.
        void ReleaseStopRequest()
        {
            if (cmd == ControlAction2.Stop)
            {
                RunningTaskIds.Remove(taskId);
                Messenger.Default.Send(false, MsgType.Load);
            }
        }

        // A resume needs a Paused task, and a pause needs a Running task. A stop needs a Running
        // task but is also allowed on a Paused one.
        var expectedState = cmd == ControlAction2.Continue ? TaskStatus2.Paused : TaskStatus2.Running;
        var stopWhilePaused = cmd == ControlAction2.Stop && backupTask != null &&
                              backupTask.BackupTaskExcuteType == TaskStatus2.Paused;
        var canChangeState = backupTask?.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files
                             && (cmd == ControlAction2.Paused || cmd == ControlAction2.Continue || cmd == ControlAction2.Stop)
                             && (backupTask.BackupTaskExcuteType == expectedState || stopWhilePaused);
        if (!canChangeState)
        {
            ReleaseStopRequest();
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380042102), taskId));
            return;
        }

        if (string.IsNullOrWhiteSpace(backupTask.Backup_Guid))
        {
            ReleaseStopRequest();
            AppLogger3.LogError(string.Format(StringResources.Get(1380042021), taskId));
            return;
        }

        // A session guid from GetSessionGuid is required as well as the backup guid. Without
        // either one, no request is sent.
        var sessionGuid = GetSessionGuid(backupTask);
        if (string.IsNullOrWhiteSpace(sessionGuid))
        {
            ReleaseStopRequest();
            AppLogger3.LogError(string.Format(StringResources.Get(1380042386), taskId));
            return;
        }

        // Add returns false when a command for this task is already in flight, so a duplicate is
        // rejected. HandleTaskCommandResult removes the id again.
        if (!FileTaskIds.Add(taskId))
        {
            ReleaseStopRequest();
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380042334), taskId));
            return;
        }

        var isPaused = backupTask.BackupTaskExcuteType == TaskStatus2.Paused;
        // The action is logged with whether the task was paused and its current size and time,
        // before the command is sent.
        BackupEventLogger.LogTaskAction(cmd, isPaused, backupTask.BackupedSize, backupTask.TotalSize, backupTask.ElapsedTime);
        // SpecificTaskId is null, so the task is identified by its backup and session guids only.
        var config = new BackupConfig
        {
            BackupGuid = backupTask.Backup_Guid,
            SessionGuid = sessionGuid,
            SpecificTaskId = null
        };
        var configJson = SerializableHelper.SerializeJsonCaseName(config);
        // 构造请求数据
        var operation = new BackupOperationContext
        {
            Owner = this,
            Command = cmd,
            TaskId = taskId,
            Message = new BaseLibCommunicationSendInfo<BackupConfig>()
            {
                Request_cmd = (int)RequestCommand.FileBackup,
                Control_cmd = (ControlCommand)cmd,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.UTF8.GetByteCount(configJson),
                Data = config,
            }
        };
        // The Load indicator is turned on just before the background send. HandleTaskCommandResult
        // turns it off.
        Messenger.Default.Send(true, MsgType.Load);
        // The operation context carries this manager, the command and the task id along with the
        // message. The pipe call itself runs off the calling thread.
        Task.Run(new Action(operation.SendMessage));
    }

    /// <summary>
    /// Applies the outcome of a file-task command. It always clears the Load indicator and releases
    /// the in-flight guard in FileTaskIds first, so that a later command for the same id is
    /// accepted.
    /// </summary>
    private void HandleTaskCommandResult(long id, ControlAction2 cmd, bool success, string errCode)
    {
        Messenger.Default.Send(false, MsgType.Load);
        FileTaskIds.Remove(id);
        if (!success)
        {
            // A failed stop releases the RunningTaskIds entry taken for it. A failed pause or
            // resume leaves the task state unchanged.
            if (cmd == ControlAction2.Stop)
            {
                RunningTaskIds.Remove(id);
            }
            AppLogger3.LogError(string.Format(StringResources.Get(1380042267), cmd, id, errCode));
            return;
        }

        var backupTask = BackupTasks?.FirstOrDefault(x => x.BackupTaskCompleteInfo?.Task?.TaskId == id);
        if (backupTask == null)
        {
            // If the task is already gone after a successful stop, its reserved path is still
            // released.
            if (cmd == ControlAction2.Stop)
            {
                RemoveReservedPath(id);
            }
            AppLogger3.LogWarn(string.Format(StringResources.Get(1380042710), cmd, id));
            return;
        }

        switch (cmd)
        {
            case ControlAction2.Paused:
                backupTask.BackupTaskExcuteType = TaskStatus2.Paused;
                IsShowPauseText = ExcutingBackupTasks?.Any() == true && ExcutingBackupTasks.All(t => t.BackupTaskExcuteType == TaskStatus2.Paused);
                break;
            case ControlAction2.Continue:
                backupTask.BackupTaskExcuteType = TaskStatus2.Running;
                IsShowPauseText = false;
                StartScrolling();
                break;
            case ControlAction2.Stop:
                // TryRegister is called only when CanResumeTask returns true. If either check
                // fails, the stopped task is not kept for a later resume; it is deleted if it was
                // in RunningTaskIds, and no refresh follows.
                if (!CanResumeTask(backupTask) || !FileTaskCleaner.TryRegister(id))
                {
                    AppLogger3.LogInfo(string.Format(StringResources.Get(1380042655), id));
                    if (RunningTaskIds.Remove(id))
                    {
                        DeleteBackupTask(backupTask);
                    }
                    return;
                }
                // The finish event records whether this task id was already reported, and that id
                // is then removed from ReportedTaskIds.
                BackupEventLogger.LogFileBackupFinished(ReportedTaskIds.Contains(id), -1, -1, backupTask.BackupedSize,
                    backupTask.TotalSize, backupTask.ElapsedTime, ErrorCode.Stop);
                ReportedTaskIds.Remove(id);
                backupTask.BackupTaskExcuteType = TaskStatus2.Cancelled;
                backupTask.FailedResult = ErrorCode.Stop;
                TaskDataByTaskId.Remove(id);
                RemoveReservedPath(id);
                // ResetTaskState sets the state to Ready after it was marked Cancelled above.
                // FailedResult stays Stop.
                ResetTaskState(backupTask);
                // A task still listed in RunningTaskIds is deleted rather than refreshed.
                if (RunningTaskIds.Remove(id))
                {
                    DeleteBackupTask(backupTask);
                    return;
                }
                break;
            default:
                AppLogger3.LogWarn(string.Format(StringResources.Get(1380042580), cmd, id));
                return;
        }
        RefreshBackupTaskList();
        UpdateTaskStatus();
    }

    /// <summary>
    /// Returns a task to Ready with zero progress, size and times, and clears the Load indicator.
    /// Any exception, including one from a null task on the first assignment, is caught and logged.
    /// </summary>
    private void ResetTaskState(BackupTaskModel backupTask)
    {
        try
        {
            backupTask.BackupTaskExcuteType = TaskStatus2.Ready;
            backupTask.Progress = 0;
            backupTask.BackupedSize = 0;
            backupTask.ElapsedTime = TimeSpan.Zero;
            backupTask.RemainingTime = TimeSpan.Zero;
            Messenger.Default.Send(false, MsgType.Load);
            AppLogger3.LogInfo(StringResources.Get(1380042523) + backupTask.BackupTaskCompleteInfo?.Task?.TaskName);
        }
        catch (Exception e)
        {
            AppLogger3.LogError(StringResources.Get(1380042540) + e.Message);
        }
    }

    /// <summary>
    /// Opens the task's save folder, after checking that a task is present, that it has a save path
    /// and that the path exists. Each failed check is logged, and a missing or empty path also
    /// shows a warning.
    /// </summary>
    public void OpenBackupFolder(object para)
    {
        try
        {
            var backupTask = para as BackupTaskModel;
            if (backupTask?.BackupTaskCompleteInfo?.Task == null)
            {
                AppLogger3.LogError(StringResources.Get(1380042779));
                return;
            }

            var path = backupTask.BackupTaskCompleteInfo.Task.FileSavePath;
            if (string.IsNullOrEmpty(path))
            {
                AppLogger3.LogError(StringResources.Get(1380042829));
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.Get(1380042933)),
                    Localizer.Translate(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }

            AppLogger2.TrackEvent(UsageEventType.FileBackup, UiEventType.OpenBackupFolder, StringResources.Get(1380004812));
            if (!Directory.Exists(path))
            {
                AppLogger3.LogError(StringResources.Get(1380042898) + path);
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.Get(1380042933)),
                    Localizer.Translate(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }

            // The program and the quote string around the path both come from string resources.
            // Any failure to start the program is caught below and shown to the user.
            Process.Start(StringResources.Get(1380010228), StringResources.Get(1379999512) + path + StringResources.Get(1379999512));
            AppLogger3.LogInfo(StringResources.Get(1380042999) + path);
        }
        catch (Exception e)
        {
            AppLogger3.LogError(StringResources.Get(1380042789) + e.Message);
            DialogService.ShowAsyncMessage(
                Localizer.Translate(StringResources.Get(1380043258)) + StringResources.Get(1380052337) + e.Message,
                Localizer.Translate(StringResources.Get(1379994538)), null, MessageLevel.Warning);
        }
    }

    /// <summary>
    /// Restarts a Failed or Cancelled task after the user confirms. Tasks in any other state get a
    /// warning instead.
    /// </summary>
    private void ResumeFailedOrCancelledTask(object para)
    {
        try
        {
            if (!DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.Get(1380043136)),
                    Localizer.Translate(StringResources.Get(1379994538)),
                    Localizer.Translate(StringResources.Get(1379993552)), MessageLevel.Warning))
            {
                AppLogger3.LogInfo(StringResources.Get(1380043089));
                return;
            }

            var backupTask = para as BackupTaskModel;
            if (backupTask?.BackupTaskCompleteInfo?.Task == null)
            {
                AppLogger3.LogError(StringResources.Get(1380043358));
                return;
            }

            var taskId = backupTask.BackupTaskCompleteInfo.Task.TaskId;
            if (backupTask.BackupTaskExcuteType != TaskStatus2.Failed
                && backupTask.BackupTaskExcuteType != TaskStatus2.Cancelled)
            {
                AppLogger3.LogInfo(string.Format(StringResources.Get(1380043510), taskId, backupTask.BackupTaskExcuteType));
                DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.Get(1380043400)),
                    Localizer.Translate(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }

            AppLogger3.LogInfo(string.Format(StringResources.Get(1380043135), taskId, backupTask.BackupTaskCompleteInfo.Task.TaskName));
            // Progress, sizes, times and the failure reason are cleared before the restart. If
            // ExecuteBackupTask fails, they stay cleared.
            backupTask.Progress = 0;
            backupTask.BackupedSize = 0;
            backupTask.ResetTimeInfo();
            backupTask.FailedResult = ErrorCode.None;
            if (!this.ExecuteBackupTask(taskId, false))
            {
                AppLogger3.LogError(string.Format(StringResources.Get(1380043055), taskId));
                return;
            }

            // The task is marked Running only after ExecuteBackupTask reports success.
            backupTask.BackupTaskExcuteType = TaskStatus2.Running;
            AppLogger3.LogInfo(string.Format(StringResources.Get(1380043009), taskId));
        }
        catch (Exception e)
        {
            AppLogger3.LogError(StringResources.Get(1380043366) + e.Message);
            DialogService.ShowAsyncMessage(
                Localizer.Translate(StringResources.Get(1380043315)) + StringResources.Get(1380052337) + e.Message,
                Localizer.Translate(StringResources.Get(1379994538)), null, MessageLevel.Warning);
        }
    }
}
