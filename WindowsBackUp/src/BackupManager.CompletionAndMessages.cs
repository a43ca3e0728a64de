/*
 * Finishes file-backup tasks and keeps the manager's task list, flags and shutdown prompt in step
 * with them. When a file backup reports back, CompleteFileBackup checks that the task is still
 * running or paused. It then resolves the image path from the stored file task info, parses an
 * optional JSON failure receipt, and stores a success document and log. After that it rebuilds the
 * list, refreshes the executing flags and may start the delayed shutdown. The rebuilt list is
 * sorted from BackupTasks into ExcutingBackupTasks on the UI thread. Other handlers turn button
 * actions into Messenger messages for log management, new backups, rescue media and restoring an
 * imported image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
using WindowsBackUp.Strings;
using WindowsBackUp.Views;


public sealed partial class BackupManager : ViewModelBase2
{
    //备份任务是否成功完成
    private void CompleteFileBackup(BackupTaskModel backupTaskModel, string errorCode)
    {
        // Only a Running or Paused task can be completed, so a late or repeated report for a
        // finished, failed or null task is ignored.
        if (!CanResumeTask(backupTaskModel))
        {
            return;
        }

        long taskId = backupTaskModel.BackupTaskCompleteInfo.Task.TaskId;
        FileBackUpPipeFailReceiveInfo failBackUpReceiveInfo;
        // Read before the id is removed from ReportedTaskIds further down, so the finish event can
        // still tell whether success was already recorded.
        var alreadyRecordedSuccess = this.ReportedTaskIds.Contains(taskId);
        var imageFilePath = ResolveBackupFilePath(backupTaskModel);
        // The errorCode string doubles as the receipt; plain error codes that carry none of the
        // receipt keys give null here.
        failBackUpReceiveInfo = ParseFailureReceipt(errorCode);
        // An empty path means the lookup failed; any of these early exits hands the raw errorCode
        // to HandleBackUpTaskState as a failure.
        if (string.IsNullOrWhiteSpace(imageFilePath) || !File.Exists(imageFilePath))
        {
            AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.BackupTaskImageNotFound], taskId, imageFilePath));
            this.HandleBackUpTaskState(backupTaskModel, ErrorCode.Failed_Unkonow, errorCode);
            return;
        }

        // With no receipt the backup counts as one file with no failures, so the summary becomes 1
        // of 1.
        var totalFilesCount = failBackUpReceiveInfo == null ? 1L : failBackUpReceiveInfo.Total_files_count;
        if (totalFilesCount <= 0)
        {
            AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.BackupTaskSummaryUnavailable], taskId));
            this.HandleBackUpTaskState(backupTaskModel, ErrorCode.Failed_Unkonow, errorCode);
            return;
        }

        // The failed count is clamped into 0..total: total 10 with failed 12 gives 10, which fails
        // the task below, and failed -3 gives 0.
        var failedFilesCount = Math.Min(Math.Max(0L, failBackUpReceiveInfo != null ? failBackUpReceiveInfo.Failed_files_count : 0L), totalFilesCount);
        if (failedFilesCount >= totalFilesCount)
        {
            AppLogger3.LogWarn(string.Format(ComLangId.ListForFileBackUp[Literal.BackupTaskAllFilesFailed], taskId));
            this.HandleBackUpTaskState(backupTaskModel, ErrorCode.Failed_Unkonow, errorCode);
            return;
        }

        // For example, total 10 and failed 3 give 7 files backed up, passed as (7, 10) to the
        // summary text.
        var backupedFilesCount = totalFilesCount - failedFilesCount;
        this.RemoveReservedPath(taskId);
        SuccessDocument successDocument = new SuccessDocument()
        {
            TaskId = taskId,
            BackupExtent = BackUpAttr.FullBackUp,
            BackupGuid = backupTaskModel.Backup_Guid,
            IsDeleted = 0,
            SuccessTime = TimeConverter.GetNow(),
            Name = Path.GetFileNameWithoutExtension(imageFilePath),
            FilePath = imageFilePath
        };

        long successDocumentId;
        try
        {
            // Blocks until the database call ends; ConfigureAwait(false) lets the continuation run
            // without the caller's synchronization context, which the blocked thread could not
            // serve.
            successDocumentId = BackupDataAccessHelper.Instance.CreateSuccessDocumentAsync(successDocument).ConfigureAwait(false).GetAwaiter().GetResult();
            if (successDocumentId <= 0)
            {
                // A non-positive id is thrown into the catch below, so it fails the task just like
                // an exception would.
                throw new InvalidOperationException(ComLangId.ListForFileBackUp[Literal.CreateSuccessDocumentReturnedInvalidId]);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.CreateSuccessDocumentFailed], taskId, ex.Message));
            this.HandleBackUpTaskState(backupTaskModel, ErrorCode.Failed_Unkonow, errorCode);
            return;
        }

        backupTaskModel.BackupTaskExcuteType = TaskStatus2.Completed;
        backupTaskModel.BackupTaskCompleteInfo.Task.LastSuccessTime = successDocument.SuccessTime;
        // A failed task update is only logged; the task still counts as completed and the success
        // log is written.
        if (!BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(backupTaskModel.BackupTaskCompleteInfo.Task).ConfigureAwait(false).GetAwaiter().GetResult())
        {
            AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.UpdateBackupTaskCompleteStateFailed], taskId));
        }
        BackupLogManager.Instance.AddBackupSuccessLog(taskId, successDocumentId, imageFilePath, backupTaskModel.TotalSize, string.Format(ComLangId.ListForFileBackUp[Literal.BackupTaskSummary], backupedFilesCount, totalFilesCount), failBackUpReceiveInfo == null ? null : failBackUpReceiveInfo.Failed_file_paths);
        backupTaskModel.IsContainDocument = true;
        IsWaitCheck = true;
        this.ReportedTaskIds.Remove(taskId);
        //清除后台运行的消息
        BackupLogCommon.TrySendEventMessage(true, backupTaskModel, this.LinkedTaskIds);
        this.LinkedTaskIds.Remove(taskId);
        this.RunBackupTaskAsync(backupTaskModel);
        // The finish event is logged only when TryRegister accepts this task id.
        if (this.FileTaskCleaner.TryRegister(taskId))
        {
            BackupEventLogger.LogFileBackupFinished(alreadyRecordedSuccess, totalFilesCount, failedFilesCount, backupTaskModel.BackupedSize, backupTaskModel.TotalSize, backupTaskModel.ElapsedTime, ErrorCode.None);
        }
        // The list is rebuilt first, so the executing and shutdown checks that follow read the new
        // states.
        this.RefreshBackupTaskList();
        this.UpdateTaskStatus();
        this.RefreshBackupStatistics();
        this.UpdateExecutingState();
        this.TryFinishShutdown();
        // The problem-file dialog comes last, after the list and the shutdown check are already up
        // to date.
        ReportFailedFilePaths(failBackUpReceiveInfo == null ? null : failBackUpReceiveInfo.Failed_file_paths);
    }

    private string ResolveBackupFilePath(BackupTaskModel backupTaskModel)
    {
        try
        {
            // A missing task chain gives id -1 for the lookup and the log.
            var taskId = backupTaskModel?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1;
            var fileTaskInfo = BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
            var backupMsgSendInfo = fileTaskInfo == null ? null : fileTaskInfo.BackupMsgSendInfo;
            // The image path is the first value in the stored BackupMsgSendInfo JSON that
            // JsonValueFinder matches against the task's Backup_Guid.
            var imageFilePath = JsonValueFinder.FindFirstMatchingValue(backupMsgSendInfo, backupTaskModel?.Backup_Guid);
            if (string.IsNullOrWhiteSpace(imageFilePath))
            {
                AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.BackupTaskImagePathUnavailable], taskId));
                return string.Empty;
            }

            if (backupTaskModel?.BackupTaskCompleteInfo != null && fileTaskInfo != null)
            {
                // Side effect: the fetched file task info is stored on the task model for later
                // use.
                backupTaskModel.BackupTaskCompleteInfo.FileTaskInfo = fileTaskInfo;
            }

            return imageFilePath;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(string.Format(ComLangId.ListForFileBackUp[Literal.ResolveBackupTaskImagePathFailed], backupTaskModel?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1, ex.Message));
            // Any failure becomes an empty string, which CompleteFileBackup treats as a missing
            // image.
            return string.Empty;
        }
    }

    /// <summary>
    /// Ends a file backup that could not be completed: the task is marked failed with the code,
    /// a failure log is written, and the list and shutdown checks are refreshed as on success.
    /// </summary>
    private void HandleBackUpTaskState(BackupTaskModel backupTaskModel, ErrorCode errorCode, string receipt)
    {
        long taskId = backupTaskModel.BackupTaskCompleteInfo.Task.TaskId;
        var failBackUpReceiveInfo = ParseFailureReceipt(receipt);
        backupTaskModel.BackupTaskExcuteType = TaskStatus2.Failed;
        backupTaskModel.FailedResult = errorCode;
        this.RemoveReservedPath(taskId);
        BackupLogManager.Instance.AddBackupFailedLog(taskId, ResolveBackupFilePath(backupTaskModel), backupTaskModel.TotalSize, errorCode, failBackUpReceiveInfo == null ? null : failBackUpReceiveInfo.Failed_file_paths);
        this.ReportedTaskIds.Remove(taskId);
        BackupLogCommon.TrySendEventMessage(false, backupTaskModel, this.LinkedTaskIds);
        this.LinkedTaskIds.Remove(taskId);
        if (this.FileTaskCleaner.TryRegister(taskId))
        {
            BackupEventLogger.LogFileBackupFinished(false, failBackUpReceiveInfo == null ? -1 : failBackUpReceiveInfo.Total_files_count, failBackUpReceiveInfo == null ? -1 : failBackUpReceiveInfo.Failed_files_count, backupTaskModel.BackupedSize, backupTaskModel.TotalSize, backupTaskModel.ElapsedTime, errorCode);
        }
        this.RefreshBackupTaskList();
        this.UpdateTaskStatus();
        this.RefreshBackupStatistics();
        this.UpdateExecutingState();
        this.TryFinishShutdown();
    }

    /// <summary>
    /// Routes a base-library record: file backups get their progress or their end (completed or
    /// failed) on the running file task; other records go to the stop handling first and then
    /// to HandlePipeResponse.
    /// </summary>
    private void DispatchPipeMessage(BaseLibCommunicationInfo<string> info)
    {
        if (info == null)
        {
            return;
        }
        if (info.Request_cmd == (int)RequestCommand.FileBackup)
        {
            var fileTask = BackupTasks?.FirstOrDefault(x => x.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files && CanResumeTask(x));
            if (fileTask == null)
            {
                return;
            }
            if (info.Status == ExecutionStage.Finish)
            {
                if (info.Error_code == ErrorCode.None)
                {
                    CompleteFileBackup(fileTask, info.Data);
                }
                else
                {
                    HandleBackUpTaskState(fileTask, info.Error_code, info.Data);
                }
                return;
            }
            var progress = info.Data?.DerializeJson<FileBackUpPipeProgressReceiveInfo>();
            if (progress != null)
            {
                fileTask.BackupedSize = progress.Current_backup_size;
                if (progress.Total_backup_size > 0)
                {
                    fileTask.TotalSize = progress.Total_backup_size;
                }
            }
            return;
        }
        if (HandleBackupStopResponse(info))
        {
            return;
        }
        HandlePipeResponse(info);
    }

    /// <summary>
    /// Disk and system backup records, matched to a task by backup guid: progress sets the backed
    /// up size; the final result marks the task completed, with a success document and log, or
    /// failed, with a failure log.
    /// </summary>
    private void HandlePipeResponse(BaseLibCommunicationInfo<string> info)
    {
        if ((PipeMessageType)info.Data_type == PipeMessageType.Notification)
        {
            var progress = info.Data?.DerializeJson<DiskBackUpProgressReceiveInfo>();
            var progressTask = BackupTasks?.FirstOrDefault(x => progress != null && x.Backup_Guid == progress.Backup_guid);
            if (progressTask != null)
            {
                progressTask.BackupedSize = progress.Current_backup_size;
                if (progress.Total_backup_size > 0)
                {
                    progressTask.TotalSize = progress.Total_backup_size;
                }
            }
            return;
        }
        if ((PipeMessageType)info.Data_type != PipeMessageType.Exception)
        {
            return;
        }
        var result = info.Data?.DerializeJson<DiskBackUpPipeFailReceiveInfo>();
        var backupTask = BackupTasks?.FirstOrDefault(x => result != null && x.Backup_Guid == result.Backup_guid);
        if (backupTask?.BackupTaskCompleteInfo?.Task == null)
        {
            return;
        }
        long taskId = backupTask.BackupTaskCompleteInfo.Task.TaskId;
        string targetDir = backupTask.BackupTaskCompleteInfo.Task.TaskType == BackupType.System
            ? backupTask.BackupTaskCompleteInfo.SystemTaskInfo?.TargetDirPath
            : backupTask.BackupTaskCompleteInfo.DiskTaskInfo?.TargetDirPath;
        string imageName = (targetDir ?? string.Empty).GetCurComputerName();
        string imageFilePath = Path.Combine(targetDir ?? string.Empty, imageName) + ".bsb";
        if (info.Error_code == ErrorCode.None)
        {
            SuccessDocument successDocument = new SuccessDocument()
            {
                TaskId = taskId,
                BackupExtent = BackUpAttr.FullBackUp,
                BackupGuid = backupTask.Backup_Guid,
                IsDeleted = 0,
                SuccessTime = TimeConverter.GetNow(),
                Name = imageName,
                FilePath = imageFilePath
            };
            long successDocumentId = BackupDataAccessHelper.Instance.CreateSuccessDocumentAsync(successDocument).ConfigureAwait(false).GetAwaiter().GetResult();
            backupTask.BackupTaskExcuteType = TaskStatus2.Completed;
            backupTask.BackupTaskCompleteInfo.Task.LastSuccessTime = successDocument.SuccessTime;
            BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(backupTask.BackupTaskCompleteInfo.Task).ConfigureAwait(false).GetAwaiter().GetResult();
            BackupLogManager.Instance.AddBackupSuccessLog(taskId, successDocumentId, imageFilePath, backupTask.TotalSize, null, null);
            backupTask.IsContainDocument = true;
        }
        else
        {
            backupTask.BackupTaskExcuteType = TaskStatus2.Failed;
            backupTask.FailedResult = info.Error_code;
            BackupLogManager.Instance.AddBackupFailedLog(taskId, imageFilePath, backupTask.TotalSize, info.Error_code);
        }
        this.ReportedTaskIds.Remove(taskId);
        BackupLogCommon.TrySendEventMessage(info.Error_code == ErrorCode.None, backupTask, this.LinkedTaskIds);
        this.LinkedTaskIds.Remove(taskId);
        this.RefreshBackupTaskList();
        this.UpdateTaskStatus();
        this.RefreshBackupStatistics();
        this.UpdateExecutingState();
        this.TryFinishShutdown();
    }

    /// <summary>
    /// Delete command: after the user confirms, a running or paused task is first stopped and
    /// listed in RunningTaskIds, so the stop's completion deletes it; any other task is deleted at
    /// once.
    /// </summary>
    private void HandleTaskStopRequest(object obj)
    {
        var deleteTask = obj as BackupTaskModel;
        if (deleteTask?.BackupTaskCompleteInfo?.Task == null)
        {
            return;
        }
        if (!DialogService.ShowSyncBoolDialog(string.Format(Localizer.Translate(ExecutionGuard.GetString(249339020)), deleteTask.BackupTaskCompleteInfo.Task.TaskName), Localizer.Translate(ExecutionGuard.GetString(249312246)), Localizer.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Warning))
        {
            return;
        }
        if (deleteTask.BackupTaskExcuteType == TaskStatus2.Running || deleteTask.BackupTaskExcuteType == TaskStatus2.Paused)
        {
            RunningTaskIds.Add(deleteTask.BackupTaskCompleteInfo.Task.TaskId);
            StopBackupTask(deleteTask);
            return;
        }
        DeleteBackupTask(deleteTask);
    }

    /// <summary>
    /// Soft-deletes the task, its logs and its plans, and drops it from both lists.
    /// </summary>
    private void DeleteBackupTask(BackupTaskModel deleteTask)
    {
        try
        {
            var taskId = deleteTask.BackupTaskCompleteInfo.Task.TaskId;
            BackupReports.ReportSuccessAge(deleteTask);
            if (!BackupDataAccessHelper.Instance.SoftDeleteBackupTaskAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                AppLogger3.LogError(string.Format(Consts.LangModel.Backup.SoftDeleteBackupTaskFailed, taskId));
                return;
            }
            BackupTasks?.Remove(deleteTask);
            ExcutingBackupTasks?.Remove(deleteTask);
            DeleteLogsForTask((int)taskId);
            BackupDataAccessHelper.Instance.SoftDeleteTaskExecutePlanByTaskIdAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
            RefreshBackupTaskList();
            UpdateTaskStatus();
            RefreshBackupStatistics();
            if (IsBackupLog)
            {
                RefreshBackupLogs();
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Opens the backup page for the same task id with its type preselected, as the task list's
    /// other version does.
    /// </summary>
    private void HandleRestoreRequest(object obj)
    {
        var task = (obj as BackupTaskModel)?.BackupTaskCompleteInfo?.Task;
        if (task == null)
        {
            return;
        }
        CanNoneBackupType canBackupType = task.TaskType == BackupType.Disk ? CanNoneBackupType.DiskPart
            : task.TaskType == BackupType.System ? CanNoneBackupType.System
            : task.TaskType == BackupType.Files ? CanNoneBackupType.Files : CanNoneBackupType.None;
        Messenger.Default.Send(new RestorePageParameter { InvokeType = SystemRestoreInvokeType.BackupTaskInvoke, CurrentBackupTaskType = canBackupType, Task_ID = task.TaskId }, MsgType.BackupRestoreAllType);
    }

    /// <summary>
    /// The session guid of the task's stored file backup request, or null when there is none.
    /// </summary>
    private string GetSessionGuid(BackupTaskModel backupTask)
    {
        var stored = backupTask?.BackupTaskCompleteInfo?.FileTaskInfo?.BackupMsgSendInfo;
        return stored == null ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(stored)?.Data?.Session_guid;
    }

    private static bool CanResumeTask(BackupTaskModel backupTaskModel)
    {
        return backupTaskModel != null
            && (backupTaskModel.BackupTaskExcuteType == TaskStatus2.Running || backupTaskModel.BackupTaskExcuteType == TaskStatus2.Paused);
    }

    private static FileBackUpPipeFailReceiveInfo ParseFailureReceipt(string errorCode)
    {
        if (string.IsNullOrWhiteSpace(errorCode))
        {
            return null;
        }

        // A case-insensitive search for any of the three receipt keys avoids trying to parse plain
        // error codes as JSON.
        if ((errorCode.IndexOf("Total_files_count", StringComparison.OrdinalIgnoreCase) < 0) &&
            (errorCode.IndexOf("Failed_files_count", StringComparison.OrdinalIgnoreCase) < 0) &&
            (errorCode.IndexOf("Failed_file_paths", StringComparison.OrdinalIgnoreCase) < 0))
        {
            return null;
        }

        try
        {
            return SerializableHelper.DerializeJson<FileBackUpPipeFailReceiveInfo>(errorCode);
        }
        catch (Exception ex)
        {
            // A malformed receipt is only a warning; the caller then falls back to the one-file,
            // no-failure summary.
            AppLogger3.LogWarn(ComLangId.ListForFileBackUp[Literal.ParseFailBackUpReceiveInfoFailed] + ex.Message);
            return null;
        }
    }

    private static void ReportFailedFilePaths(IEnumerable<string> failedFilePaths)
    {
        var source = failedFilePaths ?? Enumerable.Empty<string>();
        // Blank entries are dropped and duplicates are merged ignoring case, so "C:\a.txt" and
        // "c:\A.TXT" are shown once.
        var targetPaths = source
            .Where(item => !string.IsNullOrWhiteSpace(item))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        if (targetPaths.Count == 0)
        {
            return;
        }

        AppLogger3.LogWarn(string.Format(ComLangId.ListForFileBackUp[Literal.SendMarkProblemFilesStart], targetPaths.Count));
        DialogService.ShowItemList(targetPaths);
    }

    private static bool IsPathMissing(string path)
    {
        try
        {
            // True only when the path is neither an existing file nor an existing folder; an
            // exception while checking counts as not missing.
            return !File.Exists(path) && !Directory.Exists(path);
        }
        catch
        {
            return false;
        }
    }
    //判断管理界面还有没有任务
    private void UpdateExecutingState()
    {
        // Any task that is Running, Paused, Deleting or in another state keeps the flags set; an
        // empty list clears them.
        if (this.ExcutingBackupTasks.All(c => (c.BackupTaskExcuteType == TaskStatus2.Ready || c.BackupTaskExcuteType == TaskStatus2.Completed || c.BackupTaskExcuteType == TaskStatus2.Failed || c.BackupTaskExcuteType == TaskStatus2.Cancelled)))
        {
            IsExcuting = false;
            IsBaseLibraryStarted = false;
        }
    }

    private void TryFinishShutdown()
    {
        // Needs a non-empty list and the shutdown option on; isInitialized is true while
        // ConfirmShutdownAndExit is running, which stops a second prompt.
        if (this.ExcutingBackupTasks?.Any()==true && IsShutDown && !this.isInitialized)
        {
            // A Ready task holds back the shutdown, because only Completed, Failed and Cancelled
            // count as finished.
            if (this.ExcutingBackupTasks.All(c => c.BackupTaskExcuteType == TaskStatus2.Completed || c.BackupTaskExcuteType == TaskStatus2.Failed || c.BackupTaskExcuteType == TaskStatus2.Cancelled))
            {
                this.ConfirmShutdownAndExit();
                return;
            }
            if(this.ExcutingBackupTasks.All(c=>  c.BackupTaskExcuteType == TaskStatus2.Completed || c.BackupTaskExcuteType == TaskStatus2.Cancelled || c.BackupTaskExcuteType == TaskStatus2.Failed || c.BackupTaskExcuteType == TaskStatus2.Running || c.BackupTaskExcuteType == TaskStatus2.Paused))
            {
                if(this.ExcutingBackupTasks.Any(c=> c.BackupTaskExcuteType == TaskStatus2.Failed))
                {
                    if (this.ExcutingBackupTasks.Any(c => c.BackupTaskExcuteType == TaskStatus2.Running || c.BackupTaskExcuteType == TaskStatus2.Paused))
                    {
                        //重启前当前还有{0}个任务运行中或者暂停中
                        var runningTaskCount = this.ExcutingBackupTasks.Count(c => c.BackupTaskExcuteType == TaskStatus2.Running || c.BackupTaskExcuteType == TaskStatus2.Paused);
                        if (DialogService.ShowConfirmDialog(string.Format(Localizer.Translate("重启前当前还有{0}个任务运行中或者暂停中"), runningTaskCount), Localizer.Translate("重启提醒"), Localizer.Translate("确认重启"), MessageLevel.Warning))
                        {
                            ConfirmShutdownAndExit();
                            return;
                        }
                    }
                }
            }
        }
    }

    private void ConfirmShutdownAndExit()
    {
        try
        {
            // isInitialized blocks TryFinishShutdown from starting another prompt while this
            // 60-second dialog is open.
            this.isInitialized = true;
            if (DialogService.ShowConfirmWithCode(Localizer.Translate("电脑将在60秒后关机,点击取消可取消关机"), Localizer.Translate("提示"), Localizer.Translate("现在关机"), MessageLevel.Warning, 60))
            {
                AppLogger3.LogInfo("电脑将在60秒后关机,点击取消可以取消关机");
                AppLogger2.TrackEventImmediately(UsageEventType.Shutdown, UiEventType.ScheduledShutdown, "已计划备份完成自动实行关机");
                // shutdown.exe with -s powers off, -f forces running applications to close, -t 60
                // waits 60 seconds, and -c attaches a comment.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "shutdown.exe",
                    Arguments = "-s -f -t 60 -c \"自动备份完成关机\"",
                    CreateNoWindow = true,
                    UseShellExecute = false
                });                    
            }               
            this.isInitialized = false;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("关机过程异常,异常原因是:" + ex.Message);
        }
    }

    private void SendArchiveManageMessage(object obj)
    {
        // Called with a command parameter; anything other than a BackupTaskModel is ignored.
        var backupTaskModel = obj as BackupTaskModel;
        
        if (backupTaskModel != null)
        {
            AppLogger2.TrackEvent(UsageEventType.LogManage, UiEventType.OpenLogManage, "打开日志管理");
            var completeInfo = backupTaskModel.BackupTaskCompleteInfo;

            if (completeInfo?.Task?.TaskType == BackupType.Files)
            {
                // The entry-point phase is logged only for file backups.
                BackupEventLogger.LogPhase(ManageEntryPoint.Task);
            } 
            ArchiveManageInovkeParameter archiveManageInovkeParameter = new ArchiveManageInovkeParameter();
            archiveManageInovkeParameter.PageInovkeType = ArchiveManageInovkeType.NormalProccessInovke;
            archiveManageInovkeParameter.Task_ID = backupTaskModel.BackupTaskCompleteInfo.Task.TaskId;
            // The page is opened for this task id in normal mode through the BackupArchiveManage
            // message.
            Messenger.Default.Send<ArchiveManageInovkeParameter>(archiveManageInovkeParameter, MsgType.BackupArchiveManage);
        }
    }

    private void SendCreateBackupMessage()
    {
        // The payload is only a marker; the message type itself selects the create-backup page.
        Messenger.Default.Send<string>("CreateBackup",MsgType.CreateBackup);
    }

    private void SendRescueUsbMessage()
    {
        AppLogger2.TrackEvent(UsageEventType.RescueUsb, UiEventType.OpenRescueUsb, "打开制作启动盘");
        // The empty payload carries no data; the message type alone opens the rescue-media page.
        Messenger.Default.Send<string>(string.Empty, MsgType.MakeRescueUSBPage);
    }

    private void ImportBackupFile()
    {           
        try
        {
            // The flag stays on for the whole import, and the finally block clears it on every
            // exit, including cancel and early returns.
            FeatureFlags.SetImporting(true);
            Logger.Info("点击导入按钮");
            AppLogger2.TrackEvent(UsageEventType.ImportImage, UiEventType.OpenLocalImage, "打开本地备份镜像");
            string openBackUpFilePath = string.Empty;
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "备份镜像文件(*.bsb)|*.bsb";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    openBackUpFilePath = openFileDialog.FileName;
                }
                else
                {
                    openBackUpFilePath = string.Empty;
                }
            }

            if (string.IsNullOrEmpty(openBackUpFilePath))
            {
                return;
            }

            // Paths of 260 characters or more are refused, in line with the classic Windows
            // MAX_PATH limit.
            if (openBackUpFilePath.Length >= 260)
            {
                DialogService.ShowAsyncMessage(Localizer.Translate("所选镜像文件路径超出当前软件能解析范围，请更换短路径后重试！"), Localizer.Translate("提示"), null, MessageLevel.Warning);
                return;
            }
            AppLogger2.TrackEvent(UsageEventType.ImportImage, UiEventType.ImportConfirm, "点击export按钮");
            // The dialog parses the image; its result supplies the backup type and the preview
            // data used for the restore page.
            var result = DialogService.ShowCustomDialog(openBackUpFilePath, false);

            if (result.DialogResult)
            {
                // Only system, disk and file images go on to the restore page; any other type ends
                // here with no message.
                if (result.Import_BackUp_Type == BackupType.System || result.Import_BackUp_Type == BackupType.Disk || result.Import_BackUp_Type == BackupType.Files)
                {
                    var restoreParameter = new ImportBackUpRestoreParameter()
                    {
                        BackUp_File_Name = Path.GetFileNameWithoutExtension(openBackUpFilePath),
                        BackUp_File_Path = openBackUpFilePath,
                        Backup_Import_Time = File.GetLastWriteTime(openBackUpFilePath),
                        Backup_Type = result.Import_BackUp_Type,
                        Backup_Preview_Data = result.ParseData
                    };

                    var restorePageParameter = new RestorePageParameter
                    {
                        InvokeType = SystemRestoreInvokeType.ImportInvoke,
                        InvokeParameter = restoreParameter
                    };

                    Messenger.Default.Send<RestorePageParameter>(restorePageParameter, MsgType.BackupRestoreAllType);
                }
            }
        }
        finally { FeatureFlags.SetImporting(false); }
    }

    private void ToggleShutDown()
    {
        // TryFinishShutdown reads this after every task completes.
        IsShutDown = !IsShutDown;
    }

    private void RefreshBackupTaskList()
    {
        try
        {               
            if (BackupTasks == null || BackupTasks.Count == 0)
            {
                AppLogger3.LogDebug("当前无任务，无需加载");
                if (ExcutingBackupTasks != null)
                {
                    ExcutingBackupTasks.Clear();
                    AppLogger3.LogDebug("管理界面已清空");
                }
                return;
            }

            AppLogger3.LogInfo(string.Format("备份任务总数{0}", BackupTasks.Count));

            // The final order is by the rank from GetExecuteTypeRank, then by newest TaskId within
            // each rank.
            var taskActionList =
                BackupTasks.OrderByDescending(c => c.BackupTaskCompleteInfo.Task.TaskId)
                    .ToList()
                    .OrderBy(GetExecuteTypeRank)
                    .ThenByDescending(s => s.BackupTaskCompleteInfo.Task.TaskId).ToList();


            // Numbers start at 1 and cover the whole sorted list, before ReplaceExecutingTasks
            // drops Deleting tasks.
            for (int i = 0; i < taskActionList.Count; i++)
            {
                taskActionList[i].TaskIndex = i + 1;
            }
            // The bound collection is replaced on the UI thread, and this call waits until that is
            // done.
            DispatcherHelper.SyncRunOnUI(() => { ReplaceExecutingTasks(taskActionList); }); 

            AppLogger3.LogInfo(string.Format("用于展示的备份任务数为：{0}", taskActionList.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("加载备份任务列表失败" + ex.Message);
        }           
    }

    private void ReplaceExecutingTasks(List<BackupTaskModel> reloadTaskList)
    {
        try
        {
            if (this.ExcutingBackupTasks == null)
                this.ExcutingBackupTasks = new ObservableCollection<BackupTaskModel>();

            // Tasks that are still being deleted are kept out of the list.
            var detelOperation = reloadTaskList.Where(c => c.BackupTaskExcuteType != TaskStatus2.Deleting).ToList();
            // Clearing and refilling keeps the same collection instance, so bindings to it stay
            // attached.
            this.ExcutingBackupTasks.Clear();
            foreach (var task in detelOperation)
            {
                this.ExcutingBackupTasks.Add(task);
            }
            AppLogger3.LogInfo(string.Format("刷新管理备份任务列表成功，当前任务数为{0}", detelOperation.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("刷新管理备份任务列表失败" + ex.Message);
        }
    }

    private int MapTaskStateToCode(TaskStatus2 data)
    {//排序
        // A lower code means higher on the list: Running 1, Paused 3, Cancelled 4, Completed 5,
        // Failed 6, any other state 7 and Ready last at 8.
        switch (data)
        {
            case TaskStatus2.Running:
                {
                    return 1;
                }
            case TaskStatus2.Ready:
                {
                    return 8;//未备份数据
                }
            case TaskStatus2.Paused:
                {
                    return 3;
                }
            case TaskStatus2.Cancelled:
                {
                    return 4;
                }
            case TaskStatus2.Completed:
                {
                    return 5;
                }
            case TaskStatus2.Failed:
                {
                    return 6;
                }
            default:
                return 7;
        }
    }
}
