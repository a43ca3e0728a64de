using CommonRegister.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.ViewModels;
using WindowsBackUp.Views;

/// <summary>
/// 备份页面模型 - 整合备份页面所需的全部数据
/// </summary>
public sealed partial class BackupViewModel2 : DiskViewModel
{
    /// <summary>
    /// 清理只读文件
    /// </summary>
    /// <param name="folderPath"></param>
    private void ClearReadOnlyAttributes(string folderPath)
    {
        // A missing folder is a no-op, not an error.
        if (!Directory.Exists(folderPath))
        {
            return;
        }

        // Only .json files are touched, in every subfolder.
        var allFiles = Directory.GetFiles(folderPath, "*.json", SearchOption.AllDirectories);
        foreach (var file in allFiles)
        {
            try
            {
                // Setting Normal replaces every attribute, including hidden or archive, not just
                // read-only. A failure on one file is logged and the loop goes on.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                AppLogger3.LogWarn($"设置文件 {file} 可写失败: {ex.Message}");
            }
        }
    }

    private void RefreshBackupSummary()
    {
        try
        {
            AppLogger3.LogInfo(ExecutionGuard.aup(249343918));
            // This list includes deleted tasks. Only TotalMissions filters them out; the last
            // backup time and archive lookups use every task.
            var allTasks = BackupDataAccessHelper.Instance.GetAllBackupTasksContainDeleteAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            if (allTasks != null && CollectionHelpers.HasItems(allTasks))
            {
                TotalMissions = allTasks.Count(task => task.IsDeleted == 0);
                AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249343875), TotalMissions, allTasks.Count));

                // Max over nullable values returns null when no task has a LastSuccessTime, so
                // the else branch handles that case without throwing.
                long? lastEndTime = allTasks.Where(task => task.LastSuccessTime > 0).Max(task => (long?)task.LastSuccessTime);
                if (lastEndTime.HasValue)
                {
                    DateTime lastTime = TimeStampToDateTime(lastEndTime.Value);
                    LastBackupTime = lastTime.ToString(ExecutionGuard.aup(249342026));
                    AppLogger3.LogInfo(ExecutionGuard.aup(249342002) + LastBackupTime);
                }
                else
                {
                    LastBackupTime = LanguageManager.Translate(ExecutionGuard.aup(249341964));
                    AppLogger3.LogInfo(ExecutionGuard.aup(249342189));
                }
            }
            else
            {
                TotalMissions = 0;
                LastBackupTime = LanguageManager.Translate(ExecutionGuard.aup(249341964));
                AppLogger3.LogInfo(ExecutionGuard.aup(249342151));
            }

            var successDocuments = new List<SuccessDocument>();
            if (allTasks != null && CollectionHelpers.HasItems(allTasks))
            {
                // A failure for one task is logged and skipped, so the remaining tasks still add
                // their documents.
                foreach (var task in allTasks)
                {
                    try
                    {
                        var documents = BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(task.TaskId).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (documents != null && CollectionHelpers.HasItems(documents))
                        {
                            successDocuments.AddRange(documents);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError(string.Format(ExecutionGuard.aup(249342123), task.TaskId, ex.Message));
                    }
                }
            }

            if (successDocuments != null && CollectionHelpers.HasItems(successDocuments))
            {
                ArchiveCount = successDocuments.Count();
                AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249342332), ArchiveCount));

                double totalSize = 0d;
                // Size is summed once per distinct task, not per document. Three documents from
                // one task give ArchiveCount 3 but add that task's size only once.
                var taskIds = successDocuments.Select(document => document.TaskId).Distinct().ToList();
                AppLogger3.LogDebug(string.Format(ExecutionGuard.aup(249342294), taskIds.Count));

                foreach (long taskId in taskIds)
                {
                    try
                    {
                        var completeInfo = BackupDataAccessHelper.Instance.GetCompleteTaskInfoAsync(taskId).GetAwaiter().GetResult();
                        if (completeInfo?.SystemTaskInfo != null)
                        {
                            // When a task has both system and disk info, both sizes are added.
                            totalSize += completeInfo.SystemTaskInfo.TotalItemSize;
                        }
                        if (completeInfo?.DiskTaskInfo != null)
                        {
                            totalSize += completeInfo.DiskTaskInfo.TotalItemSize;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogError(string.Format(ExecutionGuard.aup(249342250), taskId, ex.Message));
                    }
                }

                TotalBackupSize = FormatFileSize(totalSize);
                AppLogger3.LogInfo(ExecutionGuard.aup(249342446) + TotalBackupSize);
            }
            else
            {
                ArchiveCount = 0;
                TotalBackupSize = ExecutionGuard.aup(249342409);
                AppLogger3.LogInfo(ExecutionGuard.aup(249342399));
            }

            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249342368), TotalMissions, LastBackupTime, TotalBackupSize, ArchiveCount));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.aup(249342533) + ex.Message);
            TotalMissions = 0;
            LastBackupTime = LanguageManager.Translate(ExecutionGuard.aup(249341964));
            TotalBackupSize = ExecutionGuard.aup(249342409);
            ArchiveCount = 0;
        }
    }

    private bool EnsureRegistered(string source)
    {
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            Logger.Info(ExecutionGuard.aup(249362460));
            DialogService.ShowSingleInstanceDialog(source);
            // The flag is read again after the dialog call, so true comes back if registration
            // happened by then.
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                return false;
            }
        }
        return true;
    }

    private bool RequireRegistration()
    {
        // Unlike EnsureRegistered, this returns false whenever the user starts out unregistered,
        // even if they register in the dialog. The message is sent before the dialog is shown.
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            Logger.Info(ExecutionGuard.aup(249362460));
            Messenger.Default.Send<MsgType>(MsgType.UnRegisterActive, MsgType.UnRegisterActive);
            DialogService.ShowSingleInstanceDialog(string.Format(ExecutionGuard.aup(249320048), NavigationTarget.TaskListRun));
            return false;
        }
        return true;
    }

    private void HandleStringMessage(BaseLibCommunicationInfo<string> message)
    {
        OnPipeMessageReceived(message);
    }

    private void OnScheduledTaskAdded(long value)
    {
        StartScheduledTaskOnUi(value);
    }

    private void ReloadBackupTasks()
    {
        isRefreshing = true;
        // The failure count starts at zero for every reload.
        FailTaskCount = 0;

        // Running progress is copied out before the list is cleared, because clearing discards the
        // models that hold it. The snapshot is keyed by TaskId, and a repeated id keeps the last
        // entry.
        var savedStates = new Dictionary<long, TaskExecutionState>();
        if (BackupTasks != null && BackupTasks.Any())
        {
            foreach (var taskModel in BackupTasks)
            {
                // A model without task info is not saved, so after the reload it comes back as
                // Ready.
                if (taskModel.BackupTaskCompleteInfo?.Task != null)
                {
                    savedStates[taskModel.BackupTaskCompleteInfo.Task.TaskId] = new TaskExecutionState
                    {
                        ExcuteType = taskModel.BackupTaskExcuteType,
                        Progress = taskModel.Progress,
                        BackupedSize = taskModel.BackupedSize,
                        ElapsedTime = taskModel.ElapsedTime,
                        RemainingTime = taskModel.RemainingTime,
                        BackupGuid = taskModel.Backup_Guid,
                        StartTime = taskModel.StartTime
                    };
                }
            }
            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249342477), savedStates.Count));
        }

        if (BackupTasks == null)
        {
            BackupTasks = new ObservableCollection<BackupTaskModel>();
            AppLogger3.LogInfo(ExecutionGuard.aup(249342690));
        }
        else
        {
            BackupTasks.Clear();
            AppLogger3.LogInfo(ExecutionGuard.aup(249342648));
        }

        var allTasks = BackupDataAccessHelper.Instance.GetAllBackupTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        if (allTasks != null && CollectionHelpers.HasItems(allTasks))
        {
            // Deleted tasks are still filtered out here, and the log reports valid tasks against
            // the total.
            var validTasks = allTasks.Where(task => task.IsDeleted == 0).ToList();
            AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249343875), validTasks.Count, allTasks.Count));

            foreach (var task in validTasks)
            {
                try
                {
                    var completeInfo = BackupDataAccessHelper.Instance.GetCompleteTaskInfoAsync(task.TaskId).GetAwaiter().GetResult();
                    // A task with no complete info, or one whose lookup throws, is logged and left
                    // out of the list, so the list can be shorter than validTasks.
                    if (completeInfo != null)
                    {
                        var taskModel = new BackupTaskModel
                        {
                            BackupTaskCompleteInfo = completeInfo,
                            BackupTaskExcuteType = TaskStatus2.Ready,
                            Progress = 0,
                            BackupedSize = 0L,
                            TotalSize = GetTaskTotalItemSize(completeInfo),
                            RemainingTime = TimeSpan.Zero,
                            ElapsedTime = TimeSpan.Zero,
                            IsContainDocument = completeInfo.SuccessDocuments != null && CollectionHelpers.HasItems(completeInfo.SuccessDocuments)
                        };

                        // Only tasks present before the reload get their previous state back.
                        // Newly found tasks stay Ready with zero progress.
                        if (savedStates.ContainsKey(task.TaskId))
                        {
                            var state = savedStates[task.TaskId];
                            taskModel.BackupTaskExcuteType = state.ExcuteType;
                            taskModel.Progress = state.Progress;
                            taskModel.BackupedSize = state.BackupedSize;
                            taskModel.ElapsedTime = state.ElapsedTime;
                            taskModel.RemainingTime = state.RemainingTime;
                            taskModel.Backup_Guid = state.BackupGuid;
                            taskModel.StartTime = state.StartTime;
                            AppLogger3.LogDebug(string.Format(ExecutionGuard.aup(249342601), task.TaskId));
                        }

                        BackupTasks.Add(taskModel);
                    }
                    else
                    {
                        AppLogger3.LogWarn(string.Format(ExecutionGuard.aup(249342813), task.TaskId));
                    }
                }
                catch (Exception ex)
                {
                    AppLogger3.LogError(string.Format(ExecutionGuard.aup(249342766), task.TaskId, ex.Message));
                }
            }
        }
        else
        {
            AppLogger3.LogInfo(ExecutionGuard.aup(249342973));
        }
    }

    private int CompareBackupTasks(BackupTaskModel first, BackupTaskModel second)
    {
        // Tasks are ordered by ascending state code first.
        int firstState = MapTaskStateToCode(first.BackupTaskExcuteType);
        int secondState = MapTaskStateToCode(second.BackupTaskExcuteType);
        if (firstState != secondState)
        {
            return firstState.CompareTo(secondState);
        }

        // Within the same state, newer CreateTime comes first. A missing create time counts as 0,
        // so those tasks sort last.
        long firstCreateTime = first.BackupTaskCompleteInfo?.Task?.CreateTime ?? 0L;
        long secondCreateTime = second.BackupTaskCompleteInfo?.Task?.CreateTime ?? 0L;
        return secondCreateTime.CompareTo(firstCreateTime);
    }

    private void OnRefreshRequested(object parameter)
    {
        RefreshTaskPlanStates();
    }

    private bool IsSelectedLog(BackupLogModel log)
    {
        // SelectLogTask must be set before this is called.
        return log.TaskId == SelectLogTask.TaskId;
    }

    private void OnTaskListChanged(object sender, EventArgs e)
    {
        AdvanceToNextTask();
    }

    private void OnLogListChanged(object sender, EventArgs e)
    {
        AdvanceToNextTask();
    }
}
