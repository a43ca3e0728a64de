/*
 * Turns a saved file-backup job into a start request, launches the run on a background task, and
 * puts the job back to its earlier status when it cannot start. BuildFileBackupRequest prepares
 * the request. BeginBackupTask marks the job Running and hands it off, and HandleBackupCompletion
 * later either resets the job or records its progress report. GetUniqueBackupDirectory picks
 * target folders and reserves each task's path in bit under stateLock until RemoveReservedPath
 * frees it. ProcessBackupTask is the user entry point: it logs, checks the target path, asks for
 * confirmation and calls ExecuteBackupTask, while the pause and continue commands send file jobs
 * to SendTaskCommand and other jobs to a stop request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

#pragma warning disable 1591
public sealed partial class BackupManager : ViewModelBase2
{
    /// <summary>
    /// Builds a start request from the job's stored JSON, or returns null after logging and showing
    /// a warning. Each call deserializes a fresh object, so editing the result never touches the
    /// saved BackupMsgSendInfo string.
    /// </summary>
    private BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> BuildFileBackupRequest(BackupTaskModel backupTask)
    {
        // A missing task id becomes -1, which is only used in the log messages.
        var taskId = backupTask?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1;
        var fileInfo = backupTask?.BackupTaskCompleteInfo?.FileTaskInfo;
        var sendBaseInfo = fileInfo?.BackupMsgSendInfo == null ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(fileInfo.BackupMsgSendInfo);
        if (sendBaseInfo?.Data == null)
        {
            AppLogger3.LogError(string.Format(StringResources.eco(1380056035), taskId));
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055449)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            return null;
        }
        var sourcePaths = sendBaseInfo.Data.Selected_source_paths;
        // Takes Selected_source_paths when byh accepts them, and otherwise flattens the nested
        // Source_paths groups. Blank entries are dropped and duplicates are removed without regard
        // to case, keeping the first one seen. For example, [["C:\A","c:\a"],[" "]] gives
        // ["C:\A"].
        var flatSources = (sourcePaths != null && CollectionHelpers.HasItems<string>(sourcePaths) ? (IEnumerable<string>)sendBaseInfo.Data.Selected_source_paths : (sendBaseInfo.Data.Source_paths ?? new List<List<string>>()).SelectMany(paths => (IEnumerable<string>)paths)).Where(path => !string.IsNullOrWhiteSpace(path)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // If no usable source path is left, the request is refused rather than starting an empty
        // backup.
        if (flatSources.Count == 0)
        {
            AppLogger3.LogWarn(string.Format(StringResources.eco(1380055992), taskId));
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380055449)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            return null;
        }
        // The header fields and the compression and threading values are fixed here.
        // ConvertToWireInfo writes the same header values again when it builds the wire copy.
        sendBaseInfo.Request_cmd = (int)RequestCommand.FileBackup;
        sendBaseInfo.Control_cmd = ControlCommand.Start;
        sendBaseInfo.Module_id = BackupScenario.BackUpAndRestore;
        sendBaseInfo.Has_data = true;
        FileBackUpPipeMsgSendInfo data1 = sendBaseInfo.Data;
        // A new backup guid and session guid are made on every build, so a retried job never
        // reuses an earlier run's identifiers.
        Guid guid1 = Guid.NewGuid();
        string str1 = guid1.ToString();
        data1.Backup_guid = str1;
        FileBackUpPipeMsgSendInfo data2 = sendBaseInfo.Data;
        guid1 = Guid.NewGuid();
        string str2 = guid1.ToString();
        data2.Session_guid = str2;
        // Any earlier backup file list is cleared, and the sources are stored as a single group
        // holding the flattened list.
        sendBaseInfo.Data.Backup_file_paths = new List<string>();
        sendBaseInfo.Data.Source_paths = new List<List<string>>()
        {
          flatSources
        };
        sendBaseInfo.Data.Compression_level = 4;
        sendBaseInfo.Data.Use_multi_thread = true;

        return sendBaseInfo;
    }

    /// <summary>
    /// Returns true once the run has been queued, not when it ends. previousExcuteType is captured
    /// first so that a failure, here or reported later, can put the job back to its earlier status.
    /// </summary>
    private bool BeginBackupTask(
      BackupTaskModel backupTask,
      BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> sendBaseInfoLoc,
      bool isResumeTask)
    {
        long taskId = backupTask?.BackupTaskCompleteInfo?.Task?.TaskId ?? -1L;
        TaskStatus2 previousExcuteType = backupTask?.BackupTaskExcuteType ?? TaskStatus2.Ready;
        // A null request or missing file info is rejected before any task state is changed.
        if (sendBaseInfoLoc?.Data == null || backupTask?.BackupTaskCompleteInfo?.FileTaskInfo == null)
        {
            AppLogger3.LogError(string.Format(StringResources.eco(1380055934), taskId));
            return false;
        }
        try
        {
            // The job is shown as Running with zeroed progress before the background work starts.
            // Backup_Guid is set here, and the non-file pause and continue commands need it.
            backupTask.BackupTaskExcuteType = TaskStatus2.Running;
            backupTask.Progress = 0;
            backupTask.BackupedSize = 0L;
            backupTask.ResetTimeInfo();
            backupTask.StartTime = new DateTime?(DateTime.Now);
            backupTask.Backup_Guid = sendBaseInfoLoc.Data.Backup_guid;
            // Stale per-task data and a registered cleaner from an earlier run are dropped, so
            // they cannot mix with the new run.
            TaskDataByTaskId.Remove(taskId);
            FileTaskCleaner.Unregister(taskId);
            MultipleMatchWarned = false;
            RefreshBackupTaskList();
            UpdateTaskStatus();
            BackupFileTaskInfo fileInfo = backupTask.BackupTaskCompleteInfo.FileTaskInfo;
            // The run goes to the thread pool. Only exceptions thrown while scheduling reach the
            // catch below; failures inside RunBackupAsync do not.
            Task.Run(() => this.RunBackupAsync(taskId, sendBaseInfoLoc.Data.Backup_guid, fileInfo, sendBaseInfoLoc, isResumeTask, previousExcuteType));
            return true;
        }
        catch (Exception ex)
        {
            // Rolls the job back to the status it had before this call.
            this.ResetBackupTask(backupTask, previousExcuteType);
            AppLogger3.LogError(string.Format(StringResources.eco(1380055858), taskId, ex.Message));
            DialogService.ShowAsyncMessage(Localizer.Translate(StringResources.eco(1380056258)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            return false;
        }
    }

    /// <summary>
    /// Background part of a file run: the task's record is read and its target folder made, a
    /// free backup folder is reserved, the request (the stored one when it has data, with this
    /// run's guids) is saved back to the record and sent, and HandleBackupCompletion gets the
    /// outcome.
    /// </summary>
    private async Task RunBackupAsync(
      long taskId,
      string targetName,
      BackupFileTaskInfo fileInfo,
      BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> sendInfo,
      bool isResumeTask,
      TaskStatus2 previousExcuteType)
    {
        bool isStarted = false;
        string reason = null;
        bool isPathTooLong = false;
        try
        {
            fileInfo = await WindowsBackUp.Manager.BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(taskId).ConfigureAwait(false);
            if (fileInfo == null || string.IsNullOrWhiteSpace(fileInfo.TargetDirPath))
                throw new IOException(StringResources.eco(1380052467));
            Directory.CreateDirectory(fileInfo.TargetDirPath);
            if (!Directory.Exists(fileInfo.TargetDirPath))
                throw new IOException(StringResources.eco(1380052374) + fileInfo.TargetDirPath);
            string backupPath = GetUniqueBackupDirectory(taskId, targetName, fileInfo.TargetDirPath, true);
            BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> stored = fileInfo.BackupMsgSendInfo == null
                ? null
                : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(fileInfo.BackupMsgSendInfo);
            BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> message = stored?.Data != null ? stored : sendInfo;
            message.Request_cmd = (int)RequestCommand.FileBackup;
            message.Control_cmd = ControlCommand.Start;
            message.Module_id = BackupScenario.BackUpAndRestore;
            message.Has_data = true;
            message.Data.Backup_guid = sendInfo.Data.Backup_guid;
            message.Data.Session_guid = sendInfo.Data.Session_guid;
            message.Data.Backup_file_paths = new List<string>() { backupPath };
            BaseLibCommunicationSendInfo<FileBackUpPipeWireSendInfo> wireInfo = ConvertToWireInfo(message);
            wireInfo.Data_size = System.Text.Encoding.UTF8.GetByteCount(SerializableHelper.SerializeJsonCaseName(wireInfo.Data));
            message.Data_size = wireInfo.Data_size;
            fileInfo.BackupMsgSendInfo = PageJson.ReplacePages(SerializableHelper.SerializeJsonCaseName(message), fileInfo.BackupMsgSendInfo);
            await WindowsBackUp.Manager.BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(fileInfo).ConfigureAwait(false);
            isStarted = SharedMemoryPipeClient.GetInstance().SendSucceeded(wireInfo);
        }
        catch (Exception ex)
        {
            reason = ex.Message;
            isPathTooLong = ex is PathTooLongException;
        }
        BackupFileTaskInfo savedInfo = fileInfo;
        TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(() => HandleBackupCompletion(taskId, isStarted, previousExcuteType, isStarted, reason, isPathTooLong, -1L, savedInfo));
    }

    /// <summary>
    /// Final step for a run. When isStarted is false, the reserved path is freed and the job is
    /// restored to previousExcuteType. When isStarted is true, the task is only updated and
    /// reported, and its reserved path is left in bit.
    /// </summary>
    private void HandleBackupCompletion(
      long taskId,
      bool isSuccess,
      TaskStatus2 previousExcuteType,
      bool isStarted,
      string reason,
      bool isPathTooLong,
      long linkedTaskId,
      BackupFileTaskInfo fileTaskInfo)
    {
        // This flag is only ever set here, never cleared.
        if (isStarted)
            IsBaseLibraryStarted = true;
        BackupTaskModel backupTask = BackupTasks?.FirstOrDefault(task => task?.BackupTaskCompleteInfo?.Task?.TaskId == taskId);
        // The task may have been removed from the list in the meantime, so only its path
        // reservation is released.
        if (backupTask == null)
        {
            RemoveReservedPath(taskId);
            AppLogger3.LogWarn(string.Format(StringResources.eco(1380056303), taskId));
            return;
        }
        if (isStarted && fileTaskInfo != null)
            backupTask.BackupTaskCompleteInfo.FileTaskInfo = fileTaskInfo;
        // A negative linkedTaskId means there is no link, so nothing is recorded.
        if (linkedTaskId >= 0L)
            LinkedTaskIds[taskId] = linkedTaskId;
        if (!isStarted)
        {
            RemoveReservedPath(taskId);
            // The failure is logged with the linked ids before this task's link is removed,
            // because TrySendEventMessage receives the whole LinkedTaskIds map.
            BackupLogCommon.TrySendEventMessage(false, backupTask, LinkedTaskIds);
            LinkedTaskIds.Remove(taskId);
            this.ResetBackupTask(backupTask, previousExcuteType);
            AppLogger3.LogError(string.Format(StringResources.eco(1380056146), taskId, reason));
            // The message shown depends on isPathTooLong; every other cause shares one generic
            // message.
            DialogService.ShowAsyncMessage(Localizer.Translate(isPathTooLong ? StringResources.eco(1380025122) : StringResources.eco(1380056258)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
            return;
        }
        // Each successful task id is added to ReportedTaskIds at most once.
        if (isSuccess && !ReportedTaskIds.Contains(taskId))
            ReportedTaskIds.Add(taskId);
        BackupFileTaskInfo fileInfo = backupTask.BackupTaskCompleteInfo.FileTaskInfo;
        // When the file info is missing, the report sends zero counts and sizes and a null message
        // instead of failing.
        BackupEventLogger.LogTaskProgressReport(taskId, isSuccess, backupTask.BackupTaskCompleteInfo.Task.TaskName, fileInfo == null ? 0L : fileInfo.Id, fileInfo == null ? 0 : fileInfo.TotalSelectCount, fileInfo == null ? 0L : (long)fileInfo.TotalItemSize, fileInfo?.BackupMsgSendInfo);
    }

    /// <summary>
    /// Puts a job back to the given status and clears its run data. Clearing Backup_Guid makes the
    /// non-file pause and continue commands refuse the job afterwards. A null task is ignored.
    /// </summary>
    private void ResetBackupTask(
      BackupTaskModel backupTask,
      TaskStatus2 backupTaskExcuteType)
    {
        if (backupTask == null)
            return;
        backupTask.BackupTaskExcuteType = backupTaskExcuteType;
        backupTask.Progress = 0;
        backupTask.BackupedSize = 0L;
        backupTask.ResetTimeInfo();
        backupTask.Backup_Guid = string.Empty;
        RefreshBackupTaskList();
        UpdateTaskStatus();
    }

    private string GetUniqueBackupDirectory(
      long taskId,
      string taskName,
      string containFolderPath,
      bool isCreateQuickFolder)
    {
        // A blank name falls back to a localized default. Every character that is not valid in a
        // file name becomes '_', so "a:b" becomes "a_b".
        string oldValue = string.IsNullOrWhiteSpace(taskName) ? Localizer.Translate(StringResources.eco(1380023219)) : taskName;
        foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            oldValue = oldValue.Replace(invalidFileNameChar, '_');
        // The whole search runs under stateLock, so two tasks cannot both pick the same free
        // candidate before one of them reserves it.
        lock (stateLock)
        {
            // Tries the name with suffixes 1, 2, 3 and so on. If the folder for suffix 1 already
            // exists, suffix 2 is tried next. The loop only ends on a return or a throw.
            int num = 1;
            while (true)
            {
                string path2 = oldValue + StringResources.eco(1379993592) + (object)num;
                string fullPath = Path.GetFullPath(Path.Combine(containFolderPath, path2));
                string destFilePath = Path.Combine(fullPath, path2 + StringResources.eco(1380054734));
                // A candidate is free when the folder does not exist, the file inside it does not
                // exist, and no other task has reserved the same file path (ignoring case). The
                // task's own reservation does not count, so asking again for the same task can
                // return its current path.
                if (!Directory.Exists(fullPath) && !File.Exists(destFilePath) && !bit.Where(pair => pair.Key != taskId).Any(pair => string.Equals(pair.Value, destFilePath, StringComparison.OrdinalIgnoreCase)))
                {
                    // The first free candidate that IsValidDirectoryPath rejects throws at once; no later suffix is
                    // tried.
                    if (!FileEnumeration.IsValidDirectoryPath(destFilePath))
                        throw new PathTooLongException(StringResources.eco(1380052683) + destFilePath);
                    // Only when isCreateQuickFolder is true is the folder created and the path
                    // reserved in bit. Otherwise the path is just computed and returned.
                    if (isCreateQuickFolder)
                    {
                        Directory.CreateDirectory(fullPath);
                        bit[taskId] = destFilePath;
                    }
                    return destFilePath;
                }
                ++num;
            }
        }
    }

    private void RemoveReservedPath(long taskId)
    {
        // Uses the same lock as the reservation, so a removal cannot interleave with a search.
        lock (stateLock)
            bit.Remove(taskId);
    }

    /// <summary>
    /// Copies the request into the wire type. Each list is copied into a new list, and null lists
    /// or null inner groups become empty lists, so the result shares no list objects with the
    /// input. Returns null when there is no data.
    /// </summary>
    private static BaseLibCommunicationSendInfo<FileBackUpPipeWireSendInfo> ConvertToWireInfo(
      BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> sendBaseInfoLoc)
    {
        FileBackUpPipeMsgSendInfo data = sendBaseInfoLoc?.Data;
        if (data == null)
            return null;
        BaseLibCommunicationSendInfo<FileBackUpPipeWireSendInfo> file = new BaseLibCommunicationSendInfo<FileBackUpPipeWireSendInfo>()
        {
            Request_cmd = (int)RequestCommand.FileBackup,
            Control_cmd = ControlCommand.Start,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true
        };
        FileBackUpPipeWireSendInfo pipeWireSendInfo1 = new FileBackUpPipeWireSendInfo();
        pipeWireSendInfo1.Backup_guid = data.Backup_guid;
        pipeWireSendInfo1.Session_guid = data.Session_guid;
        pipeWireSendInfo1.Backup_file_paths = data.Backup_file_paths == null ? new List<string>() : new List<string>((IEnumerable<string>)data.Backup_file_paths);
        FileBackUpPipeWireSendInfo pipeWireSendInfo2 = pipeWireSendInfo1;
        pipeWireSendInfo2.Source_paths = data.Source_paths != null ? data.Source_paths.Select(paths => paths == null ? new List<string>() : new List<string>((IEnumerable<string>)paths)).ToList() : new List<List<string>>();
        pipeWireSendInfo2.Compression_level = data.Compression_level;
        pipeWireSendInfo2.Use_multi_thread = data.Use_multi_thread;
        file.Data = pipeWireSendInfo2;
        return file;
    }

    /// <summary>
    /// Handles a message whose value chooses whether the log view is open. Values that are not
    /// strings are ignored. Any string other than the one resource value counts as closing the
    /// view.
    /// </summary>
    private void HandleBackupLogMessage(object isOpenBackupLog)
    {
        string value = isOpenBackupLog as string;
        if (value == null)
            return;
        this.IsBackupLog = value == StringResources.eco(1380056162);
        if (this.IsBackupLog)
        {
            // Opening the view records a usage event and reloads the logs. Closing it only records
            // the event.
            AppLogger2.LogEvent(UsageEventType.Open, UiEventType.BackupLog, StringResources.eco(1380004812));
            RefreshBackupLogs();
            return;
        }
        AppLogger2.LogEvent(UsageEventType.Close, UiEventType.BackupLog, StringResources.eco(1380004812));
    }

    /// <summary>
    /// Handles a start request from the UI. The task event is logged before the user is asked
    /// anything. All exceptions end in the log entry at the bottom and are never thrown to the
    /// caller.
    /// </summary>
    private void ProcessBackupTask(object backupTask)
    {
        try
        {
            BackupTaskModel task = backupTask as BackupTaskModel;
            if (task == null)
            {
                AppLogger3.LogError(StringResources.eco(1380056340));
                return;
            }
            if (task.BackupTaskCompleteInfo?.Task == null)
            {
                string message = StringResources.eco(1380056168);
                AppLogger3.LogError(message);
                return;
            }
            string taskInfo = string.Format(StringResources.eco(1380056121), task.BackupTaskCompleteInfo.Task.TaskId, task.BackupTaskCompleteInfo.Task.TaskName);
            AppLogger3.LogInfo(taskInfo);

            switch (task.BackupTaskCompleteInfo.Task.TaskType)
            {
                case BackupType.Disk:
                    BackupEventLogger.LogDiskTaskCompleted(task);
                    break;
                case BackupType.Files:
                    BackupFileTaskInfo taskInfoData = task.BackupTaskCompleteInfo.FileTaskInfo;
                    long lastSuccessTime = task.BackupTaskCompleteInfo.Task.LastSuccessTime;
                    long taskId = task.BackupTaskCompleteInfo.Task.TaskId;
                    int totalSelectCount = taskInfoData == null ? 0 : taskInfoData.TotalSelectCount;
                    long totalItemSize = taskInfoData == null ? 0L : (long)taskInfoData.TotalItemSize;
                    string savePath = task.BackupTaskCompleteInfo.Task.FileSavePath;
                    string backupMsgSendInfo = taskInfoData?.BackupMsgSendInfo;
                    BackupEventLogger.LogTaskUpdate(lastSuccessTime, taskId, totalSelectCount, totalItemSize, savePath, backupMsgSendInfo);
                    break;
                case BackupType.System:
                    BackupEventLogger.LogSuccessDocuments(task);
                    break;
            }

            // For file jobs, the target path is checked for length before the prompt. The call
            // passes false, so it neither creates a folder nor reserves a path, and its returned
            // path is discarded.
            if (task.BackupTaskCompleteInfo.Task.TaskType == BackupType.Files)
            {
                BackupFileTaskInfo fileInfo = task.BackupTaskCompleteInfo.FileTaskInfo;
                if (!string.IsNullOrWhiteSpace(fileInfo?.TargetDirPath))
                {
                    try
                    {
                        this.GetUniqueBackupDirectory(
                            task.BackupTaskCompleteInfo.Task.TaskId,
                            task.BackupTaskCompleteInfo.Task.TaskName,
                            fileInfo.TargetDirPath,
                            false);
                    }
                    catch (PathTooLongException)
                    {
                        // The path is too long, so a warning is shown and the job is not started.
                        DialogService.ShowConfirmDialog(Localizer.Translate(StringResources.eco(1380025122)), Localizer.Translate(StringResources.eco(1379994538)), null, MessageLevel.Warning);
                        return;
                    }
                }
            }

            DialogChoice choice = DialogService.ShowChoiceDialog(Localizer.Translate(StringResources.eco(1380056515)), Localizer.Translate(StringResources.eco(1379994538)), Localizer.Translate(StringResources.eco(1379993552)), MessageLevel.Warning);
            // Only Yes starts the job; every other choice goes to the decline logging below.
            if (choice == DialogChoice.Yes)
            {
                switch (task.BackupTaskCompleteInfo.Task.TaskType)
                {
                    case BackupType.Disk:
                        AppLogger2.LogEvent(UsageEventType.Click, UiEventType.DiskBackup, StringResources.eco(1380023432));
                        break;
                    case BackupType.Files:
                        BackupEventLogger.LogTriStateValue(choice);
                        break;
                    case BackupType.System:
                        AppLogger2.LogEvent(UsageEventType.Click, UiEventType.SystemBackup, StringResources.eco(1380023432));
                        break;
                }
                // Saves the status from before the reset so it can be put back if the start fails.
                TaskStatus2 taskBackupExcuteType = task.BackupTaskExcuteType;
                // Failed and Cancelled jobs are reset to Ready with cleared progress and error
                // before they are started again. Other statuses are passed on unchanged.
                if (task.BackupTaskExcuteType == TaskStatus2.Failed || task.BackupTaskExcuteType == TaskStatus2.Cancelled)
                {
                    AppLogger3.LogInfo(string.Format(StringResources.eco(1380056572), taskBackupExcuteType));
                    task.BackupTaskExcuteType = TaskStatus2.Ready;
                    task.Progress = 0;
                    task.BackupedSize = 0L;
                    task.ResetTimeInfo();
                    task.FailedResult = ErrorCode.None;
                }
                if (this.ExecuteBackupTask(task.BackupTaskCompleteInfo.Task.TaskId, false))
                    return;
                AppLogger3.LogWarn(string.Format(StringResources.eco(1380056463), taskBackupExcuteType));
                // Only the status is restored. Progress, times and FailedResult stay reset after a
                // failed restart.
                task.BackupTaskExcuteType = taskBackupExcuteType;
                return;
            }

            AppLogger3.LogInfo(StringResources.eco(1380056432));
            switch (task.BackupTaskCompleteInfo.Task.TaskType)
            {
                case BackupType.Disk:
                    AppLogger2.LogEvent(UsageEventType.Click, UiEventType.DiskBackup, StringResources.eco(1380031773));
                    break;
                case BackupType.Files:
                    BackupEventLogger.LogTriStateValue(choice);
                    break;
                case BackupType.System:
                    AppLogger2.LogEvent(UsageEventType.Click, UiEventType.SystemBackup, StringResources.eco(1380031773));
                    break;
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1380056367) + ex.Message);
        }
    }

    /// <summary>
    /// File jobs go straight to SendTaskCommand. Other jobs need a Backup_Guid, which
    /// ResetBackupTask clears and BeginBackupTask sets.
    /// </summary>
    public void PauseBackupCommand(object backupTask)
    {
        try
        {
            BackupTaskModel task = backupTask as BackupTaskModel;
            if (task != null)
            {
                if (task.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files)
                {
                    SendTaskCommand(task, ControlAction2.Paused);
                    return;
                }
                if (string.IsNullOrEmpty(task.Backup_Guid))
                {
                    AppLogger3.LogError(StringResources.eco(1380056802));
                    return;
                }
                AppLogger3.LogInfo(StringResources.eco(1380056756) + task.Backup_Guid);
                // Sends the load signal before the stop request is built. It is turned off again
                // here only when the job is no longer Running, or when an exception occurs.
                Messenger.Default.Send(true, MsgType.Load);
                PauseRunContext pauseContext = new PauseRunContext
                {
                    Holder = new LockedTaskHolder { Task = task, LockState = this },
                    StopInfo = this.BuildStopRequest(task, ControlAction2.Paused)
                };
                // Blocks the calling thread for 200 ms, and then checks the job status again.
                Thread.Sleep(200);
                if (task.BackupTaskExcuteType == TaskStatus2.Running)
                {
                    // The stop request is sent on the thread pool only if the job is still Running
                    // after the wait.
                    Task.Run(new Action(pauseContext.StopAndSend));
                }
                else
                {
                    Messenger.Default.Send(false, MsgType.Load);
                }
                AppLogger3.LogInfo(StringResources.eco(1380056656) + task.Backup_Guid);
                return;
            }
            AppLogger3.LogError(StringResources.eco(1380056692));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.eco(1380056586) + ex.Message);
            Messenger.Default.Send(false, MsgType.Load);
        }
    }

    /// <summary>
    /// Works like the pause command but for resuming: file jobs go to SendTaskCommand, and other
    /// jobs need a Backup_Guid and must be Paused.
    /// </summary>
    public void ContinueBackupCommand(object backupTask)
    {
        try
        {
            BackupTaskModel task = backupTask as BackupTaskModel;
            if (task != null)
            {
                if (task.BackupTaskCompleteInfo?.Task?.TaskType == BackupType.Files)
                {
                    SendTaskCommand(task, ControlAction2.Continue);
                    return;
                }
                if (string.IsNullOrEmpty(task.Backup_Guid))
                {
                    AppLogger3.LogError(StringResources.eco(1380057040));
                    return;
                }
                AppLogger3.LogInfo(string.Concat(StringResources.eco(1380057071), task.Backup_Guid));
                ContinueRunContext continueContext = new ContinueRunContext
                {
                    Owner = new ContinueContext { Task = task, Owner = this },
                    StopMessage = this.BuildStopRequest(task, ControlAction2.Continue)
                };
                // The continue request is only sent for a Paused job. For any other status, the
                // load signal is sent as false, and nothing else happens.
                if (task.BackupTaskExcuteType == TaskStatus2.Paused)
                {
                    Task.Run(new Action(continueContext.SendStop));
                    return;
                }
                Messenger.Default.Send(false, MsgType.Load);
                return;
            }
            AppLogger3.LogError(StringResources.eco(1380056968));
        }
        catch (Exception ex)
        {
            // Unlike the pause command, an exception here only logs and does not send a load-off
            // signal.
            AppLogger3.LogError(StringResources.eco(1380056896) + ex.Message);
        }
    }
}
