using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
using WindowsBackUp.Views;

/// <summary>
/// 备份任务管理类，负责操作磁盘备份文件的状态，可使磁盘备份停止、暂停、继续进行
/// </summary>
public sealed partial class BackupViewModel2 : DiskViewModel
{
    #region 方法

    /// <summary>
    /// 管道下载进度接受方法
    /// </summary>
    /// <param name="msgInfo">收到的数据</param>
    private void OnPipeMessageReceived(BaseLibCommunicationInfo<string> msgInfo)
    {
        try
        {
            switch ((PipeMessageType)msgInfo.Data_type)
            {
                case PipeMessageType.Notification:
                    if (msgInfo.Error_code != ErrorCode.Success) return;
                    DiskBackUpProgressReceiveInfo taskProgressInfo = msgInfo.Data.DerializeJson<DiskBackUpProgressReceiveInfo>();
                    if (taskProgressInfo != null)
                    {
                        BackupTaskModel needSetProgressTask = BackupTasks.FirstOrDefault(x => x.Backup_Guid == taskProgressInfo.Backup_guid);
                        if (needSetProgressTask != null)
                        {
                            needSetProgressTask.BackupedSize = taskProgressInfo.Backup_size; //设置进度大小

                            //重新设置备份总大小
                            if (needSetProgressTask.BackupedSize > needSetProgressTask.TotalSize)
                            {
                                // The reported size can exceed the estimated total. For example,
                                // with a total of 10 GB and 10.4 GB reported, the total becomes
                                // 10.4 GB, so progress never goes past 100%.
                                needSetProgressTask.TotalSize = needSetProgressTask.BackupedSize;
                            }
                        }
                    }

                    break;
                //磁盘备份 暂停/继续
                case PipeMessageType.Pause_or_continue:
                    // The pending-pause flag is cleared before the error check, so a failed reply
                    // still releases the pause request.
                    isPauseRequested = false;
                    if (msgInfo.Error_code != ErrorCode.Success) return;
                    DiskBackUpPauseOrContinueSendInfo pauseOrContinueInfo = msgInfo.Data.DerializeJson<DiskBackUpPauseOrContinueSendInfo>();
                    if (pauseOrContinueInfo != null)
                    {
                        BackupTaskModel needSetProgressTask = BackupTasks.FirstOrDefault(x => x.Backup_Guid == pauseOrContinueInfo.Backup_guid);
                        if (needSetProgressTask != null)
                        {
                            // This reply always marks the task Paused. Resume replies arrive as
                            // Continue.
                            needSetProgressTask.BackupTaskExcuteType = TaskStatus2.Paused; //暂停
                            RefreshBackupTaskList();
                            UpdateExecutingBackupTasks(BackupTasks.ToList());
                            Messenger.Default.Send<bool>(false, MsgType.Load); //发送隐藏加载框信息

                            // Any() is required because All() is true on an empty list. The pause
                            // text shows only when at least one task runs and every one of them is
                            // paused.
                            if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() && ExcutingBackupTasks.All(x => x.BackupTaskExcuteType == TaskStatus2.Paused))
                            {
                                IsShowPauseText = true;
                            }
                        }

                    }
                    break;
                case PipeMessageType.Continue:
                    // The pending-pause flag is cleared before the error check here too, so a
                    // failed reply still releases the request.
                    isPauseRequested = false;
                    if (msgInfo.Error_code != ErrorCode.Success) return;

                    DiskBackUpPauseOrContinueSendInfo continueInfo = msgInfo.Data.DerializeJson<DiskBackUpPauseOrContinueSendInfo>();
                    if (continueInfo != null)
                    {
                        BackupTaskModel needSetProgressTask = BackupTasks.FirstOrDefault(x => x.Backup_Guid == continueInfo.Backup_guid);
                        if (needSetProgressTask != null)
                        {
                            needSetProgressTask.BackupTaskExcuteType = TaskStatus2.Running; //开始备份
                            RefreshBackupTaskList();
                            UpdateExecutingBackupTasks(BackupTasks.ToList());
                            RefreshExecutingTasks();
                        }

                    }
                    break;
                // This message carries a task's final result. A non-success error code goes down
                // the failure path, and Success goes down the success path, which stores a success
                // document.
                case PipeMessageType.Exception:
                    DiskBackUpPipeFailReceiveInfo pipeFailReceiveInfo = msgInfo.Data.DerializeJson<DiskBackUpPipeFailReceiveInfo>();
                    if (pipeFailReceiveInfo != null)
                    {
                        //从备份任务集合中查找该出错的备份任务
                        BackupTaskModel needSetProgressTask = BackupTasks.FirstOrDefault(x => x.Backup_Guid == pipeFailReceiveInfo.Backup_guid);
                        if (needSetProgressTask != null)
                        {
                            // Whether the id was in pendingTaskIds is captured before it is
                            // removed, and this flag is passed to both completion reports on the
                            // failure and success paths.
                            bool has = pendingTaskIds.Contains(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                            if (has)
                            {
                                pendingTaskIds.Remove(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                            }
                            if (msgInfo.Error_code != ErrorCode.Success)
                            {
                                // A cancelled task keeps its Cancelled state, and its result
                                // becomes Stop, so the log and report record a stop instead of the
                                // engine's error code.
                                if (needSetProgressTask.BackupTaskExcuteType == TaskStatus2.Cancelled)
                                {
                                    needSetProgressTask.FailedResult = ErrorCode.Stop;
                                    SetBackupLogFlag(needSetProgressTask);
                                }
                                else
                                {
                                    // Any other task is marked Failed and keeps the engine's own
                                    // error code as its result.
                                    needSetProgressTask.BackupTaskExcuteType = TaskStatus2.Failed;
                                    needSetProgressTask.FailedResult = msgInfo.Error_code;
                                    IsWaitCheck = true;
                                }

                                //失败记录日志
                                switch (needSetProgressTask.BackupTaskCompleteInfo.Task.TaskType)
                                {
                                    case BackupType.Disk:
                                        BackupReports.ReportBackupCompletion(needSetProgressTask.FailedResult, needSetProgressTask, has);
                                        BackupLogManager.Instance.AddBackupFailedLog(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId, Path.Combine(needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.TargetDirPath, needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.TargetDirPath.GetCurComputerName()) + ".bsb", needSetProgressTask.TotalSize, needSetProgressTask.FailedResult, new List<string>() { string.Format("{0}:[{1}]-[{2}]", pipeFailReceiveInfo?.Failed_part_letter, "磁盘偏移", pipeFailReceiveInfo?.Failed_part_offset) });
                                        break;
                                    case BackupType.System:
                                        BackupReports.ReportBackupCompletion(needSetProgressTask.FailedResult, needSetProgressTask, has);
                                        BackupLogManager.Instance.AddBackupFailedLog(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId, Path.Combine(needSetProgressTask.BackupTaskCompleteInfo.SystemTaskInfo.TargetDirPath, needSetProgressTask.BackupTaskCompleteInfo.SystemTaskInfo.TargetDirPath.GetCurComputerName()) + ".bsb", needSetProgressTask.TotalSize, needSetProgressTask.FailedResult, null);
                                        break;
                                    default:
                                        break;
                                }

                                // The tip is shown at most once per task, because the id is
                                // removed from taskTipTaskIds right after it is shown.
                                if (taskTipTaskIds.Contains(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId))
                                {
                                    BackupReports.ReportErrorCode(msgInfo.Error_code);
                                    DialogService.ShowTaskTip(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.Failed);
                                    taskTipTaskIds.Remove(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                                }

                                // Retry or reset runs before the list refresh, so the refreshed
                                // and executing lists see the task's new state.
                                RetryOrResetTask(needSetProgressTask);
                                RefreshBackupTaskList();
                                UpdateExecutingBackupTasks(BackupTasks.ToList());
                                CleanUpTaskTarget(needSetProgressTask);
                                // HandleTaskCompletion receives taskBackupIds while this task's id
                                // is still in it. The id is removed only on the next line, so
                                // these two steps must stay in this order.
                                AutoClearHelper.HandleTaskCompletion(false, needSetProgressTask, taskBackupIds);
                                taskBackupIds.Remove(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                                // The engine module is released before the shutdown check, and
                                // both run only after this task's state is final.
                                ReleaseBackupModuleIfIdle();
                                HandleShutdownRequest();
                            }
                            else //任务成功则调用添加文档的方法添加文档
                            {
                                needSetProgressTask.BackupTaskExcuteType = TaskStatus2.Completed;
                                SuccessDocument successDocument = new SuccessDocument()
                                {
                                    TaskId = needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId,
                                    BackupExtent = BackUpAttr.FullBackUp,
                                    BackupGuid = needSetProgressTask.Backup_Guid,
                                    IsDeleted = 0,//未删除
                                    SuccessTime = FileNameValidator.UnixTimeNow()
                                };
                                // The upload below starts before the insert and waits here for the
                                // document id that the insert returns.
                                var documentIdSource = new TaskCompletionSource<long>();

                                switch (needSetProgressTask.BackupTaskCompleteInfo.Task.TaskType)
                                {
                                    case BackupType.Disk:
                                        successDocument.Name = needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.TargetDirPath.GetCurComputerName();
                                        successDocument.FilePath = Path.Combine(needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.TargetDirPath, successDocument.Name) + ".bsb";
                                        //调用上传磁盘备份文件的接口
                                        if (diskContentsByTask != null && diskContentsByTask.Any())
                                        {
                                            // The upload runs on a background task that the
                                            // handler does not wait for. Its own try block logs
                                            // upload errors, because they never reach the outer
                                            // catch.
                                            Task.Factory.StartNew(async () =>
                                            {
                                                try
                                                {

                                                    long document_id = await documentIdSource.Task;
                                                    ErrorCode errorCode = ErrorCode.SystemUnknow;
                                                    // The existing backup GUID is reused only when quick
                                                    // upload is allowed and the file size exceeds
                                                    // BackupFilePostSize. Otherwise, DiskConfigId as a
                                                    // string is sent as the GUID.
                                                    if ((needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.DiskcanuploadToquick && needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.FileSize > BackupConstant.BackupFilePostSize)) //快照备份大于 <风险规避>
                                                    {
                                                        //重用GUID
                                                        if (diskContentsByTask.TryGetValue(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId, out List<BackupContentDiskInfo> diskInfos))
                                                        {
                                                            errorCode = await MobileBackupManager.Instance.UploadFileInfo(document_id, needSetProgressTask.Backup_Guid, diskInfos);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //生成新的GUID
                                                        string newGuid = needSetProgressTask.BackupTaskCompleteInfo.DiskTaskInfo.DiskConfigId.ToString();
                                                        if (diskContentsByTask.TryGetValue(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId, out List<BackupContentDiskInfo> diskInfos))
                                                        {
                                                            errorCode = await MobileBackupManager.Instance.UploadFileInfo(document_id, newGuid, diskInfos);
                                                        }
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger.Error(ex, ex.Message);
                                                }

                                            });
                                        }
                                        BackupReports.ReportBackupCompletion(needSetProgressTask.FailedResult, needSetProgressTask, has);
                                        break;
                                    case BackupType.System:
                                        successDocument.Name = needSetProgressTask.BackupTaskCompleteInfo.SystemTaskInfo.TargetDirPath.GetCurComputerName();
                                        successDocument.FilePath = Path.Combine(needSetProgressTask.BackupTaskCompleteInfo.SystemTaskInfo.TargetDirPath, successDocument.Name) + ".bsb";
                                        BackupReports.ReportBackupCompletion(msgInfo.Error_code, needSetProgressTask, has);
                                        break;
                                    default:
                                        break;
                                }

                                //调用数据库插入语句
                                long needSetDocId = BackupDataAccessHelper.Instance.CreateSuccessDocumentAsync(successDocument).ConfigureAwait(false).GetAwaiter().GetResult();
                                documentIdSource.SetResult(needSetDocId);
                                Logger.Info($"插入成功文档ID - {needSetDocId}");

                                //更新上次成功备份的时间
                                try
                                {

                                    // The last success time is updated in its own try block, so a
                                    // failed update is only logged and the success log and cleanup
                                    // below still run.
                                    BackupTask backupTask = needSetProgressTask.BackupTaskCompleteInfo.Task;
                                    backupTask.LastSuccessTime = FileNameValidator.UnixTimeNow();
                                    if (BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(backupTask).ConfigureAwait(false).GetAwaiter().GetResult())
                                    {
                                        AppLogger3.LogInfo($"更新备份任务表,ID - {backupTask.TaskId}  lastTime - {backupTask.LastSuccessTime}");
                                    }
                                    else
                                    {
                                        AppLogger3.LogError($"更新备份任务失败,ID - {backupTask.TaskId}");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    AppLogger3.LogError($"更新备份任务失败 - {ex.Message}");
                                }

                                // The success log uses the document id returned by the insert.
                                BackupLogManager.Instance.AddBackupSuccessLog(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId, needSetDocId, successDocument.FilePath, needSetProgressTask.TotalSize, "备份成功！", null);

                                IsWaitCheck = true;
                                needSetProgressTask.IsContainDocument = true;
                                AutoClearHelper.HandleTaskCompletion(true, needSetProgressTask, taskBackupIds);
                                if (taskTipTaskIds.Contains(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId))
                                {
                                    BackupReports.ReportErrorCode(msgInfo.Error_code);
                                    DialogService.ShowTaskTip(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.Success);
                                    taskTipTaskIds.Remove(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                                }
                                // On success the id leaves taskBackupIds before RetryOrResetTask.
                                // On failure it leaves after CleanUpTaskTarget.
                                taskBackupIds.Remove(needSetProgressTask.BackupTaskCompleteInfo.Task.TaskId);
                                RetryOrResetTask(needSetProgressTask);
                                RefreshBackupTaskList();
                                UpdateExecutingBackupTasks(BackupTasks.ToList());
                                RefreshBackupSummary();
                                ReleaseBackupModuleIfIdle();
                                HandleShutdownRequest();
                            }
                        }
                    }

                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Parse, database or UI errors are logged and swallowed, so one bad message does not
            // break the pipe callback.
            Logger.Error(ex, ex.Message);
        }
    }

    private void ReleaseBackupModuleIfIdle()
    {
        // Only Completed and Failed count as idle, so running, ready, paused or cancelled tasks
        // keep the module alive. An empty list also passes All() and sends Exit.
        if (ExcutingBackupTasks.All(x => x.BackupTaskExcuteType == TaskStatus2.Completed || x.BackupTaskExcuteType == TaskStatus2.Failed))
        {
            BaseLibCommunicationSendInfo<string> sendInfo = new BaseLibCommunicationSendInfo<string>()
            {
                Request_cmd = 1,
                Control_cmd = ControlCommand.Exit,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = false
            };
            // The payload is set to an empty string even though Has_data is false.
            sendInfo.Data = string.Empty;
            SharedMemoryPipeClient.GetInstance().SendSucceeded<string>(sendInfo);
            // Once Exit is sent, nothing is marked as executing and the base library is marked as
            // not started.
            IsExcuting = false;
            IsBaseLibraryStarted = false;
        }
    }

    private void HandleShutdownRequest()
    {
        // Shutdown is considered only when the option is on, at least one task exists, and no
        // shutdown prompt is already open.
        if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() && IsShutDown && !isPageLoaded)
        {
            // If every task completed, the flow goes straight to the shutdown prompt.
            if (ExcutingBackupTasks.All(x => x.BackupTaskExcuteType == TaskStatus2.Completed))
            {
                ShutdownSystem();
                return;
            }

            // When the tasks are mixed, for example 2 completed and 1 failed, the user is first
            // asked with a failed count of 1. If every task failed, no shutdown is offered.
            if (ExcutingBackupTasks.All(x => x.BackupTaskExcuteType == TaskStatus2.Completed || x.BackupTaskExcuteType == TaskStatus2.Failed))
            {
                if (ExcutingBackupTasks.Any(x => x.BackupTaskExcuteType == TaskStatus2.Failed))
                {
                    if (ExcutingBackupTasks.Any(x => x.BackupTaskExcuteType == TaskStatus2.Completed))
                    {
                        int failedCount = ExcutingBackupTasks.Count(x => x.BackupTaskExcuteType == TaskStatus2.Failed);
                        if (DialogService.ShowSyncBoolDialog(string.Format(LanguageManager.Translate(ExecutionGuard.aup(249338127)), failedCount), LanguageManager.Translate(ExecutionGuard.aup(249312246)), LanguageManager.Translate(ExecutionGuard.aup(249326176)), MessageLevel.Warning))
                        {
                            ShutdownSystem();
                            return;
                        }
                    }
                }
            }
        }
    }

    private void ShutdownSystem()
    {
        try
        {
            // isPageLoaded stays true while the prompt is open, so completions that arrive
            // meanwhile do not open a second shutdown prompt through HandleShutdownRequest.
            isPageLoaded = true;
            if (DialogService.ShowSyncIntDialog(LanguageManager.Translate(ExecutionGuard.aup(249338315)), LanguageManager.Translate(ExecutionGuard.aup(249326176)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), MessageLevel.Warning, 60))
            {
                AppLogger3.LogInfo(ExecutionGuard.aup(249338287));
                AppInfo.SendReportSync(TrackingEvent.Backup, PageEvent.ShutdownAfterBackup, ExecutionGuard.aup(249323360));
                Process.Start(new ProcessStartInfo()
                {
                    FileName = ExecutionGuard.aup(249338494),
                    Arguments = ExecutionGuard.aup(249338479),
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
            }
            // The flag is cleared whether the user confirmed or declined the prompt.
            isPageLoaded = false;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.aup(249338465) + ex.Message);
        }
    }

    private void SendArchiveManageRequest(object parameter)
    {
        // The command parameter must be a BackupTaskModel, and anything else is ignored.
        BackupTaskModel task = parameter as BackupTaskModel;
        if (task == null)
        {
            return;
        }
        AppInfo.SendReport(TrackingEvent.ArchiveManage, PageEvent.OpenArchiveManage, ExecutionGuard.aup(249323360));
        ArchiveManageInovkeParameter invokeParameter = new ArchiveManageInovkeParameter();
        invokeParameter.PageInovkeType = ArchiveManageInovkeType.NormalProccessInovke;
        invokeParameter.Task_ID = task.BackupTaskCompleteInfo.Task.TaskId;
        Messenger.Default.Send<ArchiveManageInovkeParameter>(invokeParameter, MsgType.BackupArchiveManage);
    }

    private void SendCreateBackupMessage()
    {
        Messenger.Default.Send<string>(ExecutionGuard.aup(249338438), MsgType.CreateBackup);
    }

    private void SendRescueUsbRequest()
    {
        AppInfo.SendReport(TrackingEvent.RescueUsb, PageEvent.MakeRescueUsb, ExecutionGuard.aup(249338423));
        Messenger.Default.Send<string>(string.Empty, MsgType.MakeRescueUSBPage);
    }

    private void ImportBackupFile()
    {
        try
        {
            // The flag is set for the whole import and cleared in finally, even on cancel, early
            // return or exception.
            FeatureFlags.SetImporting(true);
            Logger.Info(ExecutionGuard.aup(249353466));
            AppInfo.SendReport(TrackingEvent.ImportBackup, PageEvent.ImportClick, ExecutionGuard.aup(249338408));
            string filePath = string.Empty;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.Multiselect = false;
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.Filter = ExecutionGuard.aup(249353441);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = dialog.FileName;
                }
                else
                {
                    filePath = string.Empty;
                }
            }

            // An empty path means the user closed the file dialog without choosing a file.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // Windows MAX_PATH is 260 characters including the terminating null, so paths of 260
            // or more characters are rejected with a warning.
            if (filePath.Length >= 260)
            {
                DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249353421)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
                return;
            }

            AppInfo.SendReport(TrackingEvent.ImportBackup, PageEvent.ImportConfirm, ExecutionGuard.aup(249323360));
            CustomDialogResult dialogResult = DialogService.ShowCustomDialog(filePath, false);
            if (dialogResult.DialogResult)
            {
                // Only system and disk backups open the restore page, and any other parsed type is
                // dropped without a message.
                if (dialogResult.Import_BackUp_Type == BackupType.System || dialogResult.Import_BackUp_Type == BackupType.Disk)
                {
                    ImportBackUpRestoreParameter importParameter = new ImportBackUpRestoreParameter()
                    {
                        BackUp_File_Name = Path.GetFileNameWithoutExtension(filePath),
                        BackUp_File_Path = filePath,
                        Backup_Import_Time = File.GetLastWriteTime(filePath),
                        Backup_Type = dialogResult.Import_BackUp_Type,
                        Backup_Preview_Data = dialogResult.ParseData
                    };
                    RestorePageParameter pageParameter = new RestorePageParameter();
                    pageParameter.InvokeType = SystemRestoreInvokeType.ImportInvoke;
                    pageParameter.InvokeParameter = importParameter;
                    Messenger.Default.Send<RestorePageParameter>(pageParameter, MsgType.BackupRestoreAllType);
                }
            }
        }
        finally
        {
            FeatureFlags.SetImporting(false);
        }
    }

    private void ToggleShutDown()
    {
        IsShutDown = !IsShutDown;
    }

    private void RefreshBackupTaskList()
    {
        try
        {
            // An empty task list also empties the executing list, so the two never disagree.
            if (BackupTasks == null || BackupTasks.Count == 0)
            {
                AppLogger3.LogDebug(ExecutionGuard.aup(249338391));
                if (ExcutingBackupTasks != null)
                {
                    ExcutingBackupTasks.Clear();
                    AppLogger3.LogDebug(ExecutionGuard.aup(249338368));
                }
                return;
            }

            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249338583), BackupTasks.Count));
            // A sorted copy is numbered from 1. For example, three tasks get TaskIndex 1, 2 and 3
            // in CompareBackupTasks order.
            List<BackupTaskModel> tasks = BackupTasks.ToList();
            tasks.Sort(CompareBackupTasks);
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].TaskIndex = i + 1;
            }
            // The same collection instance is cleared and refilled on the UI thread, so anything
            // holding BackupTasks sees the new order.
            DispatcherHelper.SyncRunOnUI(() =>
            {
                BackupTasks.Clear();
                foreach (BackupTaskModel task in tasks)
                {
                    BackupTasks.Add(task);
                }
            });
            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249338529), tasks.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.aup(249338721) + ex.Message);
        }
    }

    private void UpdateExecutingBackupTasks(List<BackupTaskModel> tasks)
    {
        try
        {
            if (ExcutingBackupTasks == null)
            {
                ExcutingBackupTasks = new ObservableCollection<BackupTaskModel>();
            }

            // Only these six states count as executing, and a task in any other state is left out
            // of the executing list.
            List<BackupTaskModel> excutingTasks = tasks.Where(x => x.BackupTaskExcuteType == TaskStatus2.Running
                || x.BackupTaskExcuteType == TaskStatus2.Ready
                || x.BackupTaskExcuteType == TaskStatus2.Paused
                || x.BackupTaskExcuteType == TaskStatus2.Cancelled
                || x.BackupTaskExcuteType == TaskStatus2.Completed
                || x.BackupTaskExcuteType == TaskStatus2.Failed).ToList();
            // The executing list is rebuilt in place, so its instance stays the same.
            ExcutingBackupTasks.Clear();
            foreach (BackupTaskModel task in excutingTasks)
            {
                ExcutingBackupTasks.Add(task);
            }
            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249338661), excutingTasks.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.aup(249338862) + ex.Message);
        }
    }

    /// <summary>
    /// These codes do not follow state order: Ready maps to 8 and 2 is never returned.
    /// </summary>
    private int MapTaskStateToCode(TaskStatus2 type)
    {
        switch (type)
        {
            case TaskStatus2.Running:   //正在执行
                return 1;   //开始备份
            case TaskStatus2.Ready:    //准备
                return 8;   //排队中
            case TaskStatus2.Paused:   //暂停
                return 3;   //暂停
            case TaskStatus2.Cancelled:    //取消
                return 4;   //取消中
            case TaskStatus2.Completed:    //完成
                return 5;   //备份成功
            case TaskStatus2.Failed:   //失败
                return 6;   //备份失败
            default:
                break;
        }

        // Any state not listed above maps to 7.
        return 7;
    }
    #endregion
}
