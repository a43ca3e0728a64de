using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RegisterAndLog;
using TS.Common.Communacation;
using TS.Common.JsonModels;
using WindowsBackUp;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Manager;
using TS.Common;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using UpdateCom;

public sealed partial class BackupViewModel2 : DiskViewModel
{
    #region method

    /// <summary>
    /// 清除log
    /// </summary>
    private int DeleteAllBackupLogs()
    {
        // Returns 0 when there are no logs, -1 on failure, and otherwise the number of logs
        // deleted.
        try
        {
            var logs = BackupLogManager.Instance.LogCollection;
            if (logs == null || !logs.Any())
            {
                return 0;
            }


            // Only the Id values found in the collection at this point are deleted.
            var ids = logs.Select(x => x.Id).ToList();
            var delCount = BackupLogManager.Instance.DeleteLogsByIds(ids);
            AppLogger3.LogInfo(string.Format(ExecutionGuard.ExcutingString(249343089), delCount));
            return delCount;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343042) + e.Message);
            return -1;
        }
    }

    /// <summary>
    /// 清除用户import日志
    /// </summary>
    /// <returns></returns>
    private int DeleteUserImportLogs()
    {
        try
        {
            // Returns -1 on failure, so callers can tell a failure apart from having nothing to
            // delete.
            var delCount = BackupLogManager.Instance.DeleteLogsByStatus(BackupLogType.UserImport);
            AppLogger3.LogInfo(string.Format(ExecutionGuard.ExcutingString(249343009), delCount));
            return delCount;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343214) + e.Message);
            return -1;
        }
    }

    /// <summary>
    /// 清除任务log
    /// </summary>
    private int DeleteLogsForTask(int taskId)
    {
        try
        {
            // Returns -1 on failure, otherwise the count reported by the log manager.
            var delCount = BackupLogManager.Instance.DeleteLogsByTaskId(taskId);
            AppLogger3.LogInfo(string.Format(ExecutionGuard.ExcutingString(249343177), taskId, delCount));
            return delCount;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(string.Format(ExecutionGuard.ExcutingString(249343118), taskId, e.Message));
            return -1;
        }
    }

    private void RefreshExecutingTasks()
    {
        try
        {
            // Tasks without completion info are left out of the scroll list, but the pause check
            // below still looks at the whole collection.
            var excutingTasks = ExcutingBackupTasks?
                .Where(x => x != null && x.BackupTaskCompleteInfo != null).ToList();

            //单独任务执行也要监听
            if (dispatcherTimer != null && dispatcherTimer.IsEnabled && excutingTasks != null && excutingTasks.Count > 0)
            {
                // The timer is already cycling, so only the display is refreshed and scrollIndex
                // is kept.
                ShowCurrentTask(excutingTasks);
                AppLogger3.LogDebug(string.Format(ExecutionGuard.ExcutingString(249343323), excutingTasks.Count));
                return;
            }

            StopProgressTimer();

            // The pause text shows only when there is at least one task and every task is paused.
            if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() &&
                ExcutingBackupTasks.All(i => i.IsPauseTask))
                IsShowPauseText = true;
            else
                IsShowPauseText = false;

            if (excutingTasks == null || excutingTasks.Count == 0)
            {
                CurrentScrollingTaskName = string.Empty;
                CurrentTaskCounter = string.Empty;
                return;
            }

            // Start from the first task so the new timer cycles from the beginning.
            scrollIndex = 0;
            ShowCurrentTask(excutingTasks);
            //定时切换
            if (excutingTasks.Count > 0)
            {
                dispatcherTimer = new DispatcherTimer();
                // The task shown changes every 4 seconds.
                dispatcherTimer.Interval = TimeSpan.FromSeconds(4);
                dispatcherTimer.Tick += OnTaskListChanged;
                dispatcherTimer.Start();
            }

            AppLogger3.LogInfo(string.Format(ExecutionGuard.ExcutingString(249343270), excutingTasks.Count));
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343479) + e.Message);
        }
    }

    private void StopProgressTimer()
    {
        try
        {
            if (dispatcherTimer != null)
            {
                // Setting the field to null lets RefreshExecutingTasks create a new timer the next
                // time it runs.
                dispatcherTimer.Tick -= OnTaskListChanged;
                dispatcherTimer.Stop();
                dispatcherTimer = null;

                if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() &&
                    ExcutingBackupTasks.All(i => i.IsPauseTask))
                {
                    IsShowPauseText = true;
                }
            }

            scrollIndex = 0;
            AppLogger3.LogInfo(ExecutionGuard.ExcutingString(249343442));
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343419) + e.Message);
        }
    }

    private void AdvanceToNextTask()
    {
        try
        {
            var excutingTasks = ExcutingBackupTasks?
                .Where(x => x != null && x.BackupTaskCompleteInfo != null).ToList();
            // When every task is paused, the method returns before StopProgressTimer, so the timer
            // keeps ticking and the pause text stays.
            if (excutingTasks == null || excutingTasks.Count == 0)
            {
                if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() &&
                    ExcutingBackupTasks.All(i => i.IsPauseTask))
                {
                    IsShowPauseText = true;
                    return;
                }

                StopProgressTimer();
                return;
            }
            else
            {
                // For example, with 3 tasks the index goes 0, 1, 2 and then back to 0.
                scrollIndex =
                    (scrollIndex + 1) % excutingTasks.Count; // Cycle display with wrap-around
                IsShowPauseText = false;
                ShowCurrentTask(excutingTasks);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343382) + ex.Message);
        }
    }

    private void ShowCurrentTask(List<BackupTaskModel> excutingTasks)
    {
        try
        {
            // The list can shrink between ticks and leave scrollIndex past its end. In that case
            // the display is cleared instead of indexing out of range.
            if (excutingTasks == null || excutingTasks.Count == 0 || scrollIndex >= excutingTasks.Count)
            {
                CurrentScrollingTaskName = string.Empty;
                CurrentTaskCounter = string.Empty;
                return;
            }

            var currentTask = excutingTasks[scrollIndex];
            CurrentScrollingTaskName = currentTask.BackupTaskCompleteInfo.Task.TaskName ?? string.Empty;
            // The counter shows the task's own TaskIndex against the list size, not the scroll
            // position.
            CurrentTaskCounter = string.Format(ExecutionGuard.ExcutingString(249305268), currentTask.TaskIndex,
                excutingTasks.Count);
            AppLogger3.LogDebug(ExecutionGuard.ExcutingString(249343601) + CurrentScrollingTaskName +
                                       ExecutionGuard.ExcutingString(249351674) +
                                       CurrentTaskCounter + ExecutionGuard.ExcutingString(249316964));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343574) + ex.Message);
        }
    }

    private double CalculateBackedUpSize(DiskBackUpPipeMsgSendInfo msgDataSend, DiskInfo disk)
    {
        if (msgDataSend?.Disk_infos == null || disk?.Partitions == null)
        {
            return 0;
        }

        double totalSize = 0;
        try
        {
            var ALlPartitions = disk.Partitions.Where(p =>
                DiskServerHelper.IsSupportedSystem(p.Dpt_type, p.Dpt_fs, p.Disk_size, p.Free_size)).Select(
                p => new Tuple<long, long, long>(p.Disk_offset, (long)p.Total_size, (long)p.Used_size)).ToList();
            foreach (var msgDataPipeLine in msgDataSend.Disk_infos)
            {
                if (msgDataPipeLine?.Part_infos == null)
                {
                    continue;
                }

                foreach (var msgBackupPartition in msgDataPipeLine.Part_infos)
                {
                    // Partitions are matched by start offset only, against every supported
                    // partition of this one disk, whichever message disk the partition came from.
                    var matchPartition = ALlPartitions.FirstOrDefault(p => p.Item1 == msgBackupPartition.Offset);
                    if (matchPartition != null)
                    {
                        // This overwrites Used_size on the message object itself, so the caller's
                        // msgDataSend carries the local value afterwards. Unmatched partitions
                        // keep the size the message sent.
                        msgBackupPartition.Used_size = matchPartition.Item3;
                    }

                    // A sector backup copies the whole partition, so it counts Total_size;
                    // otherwise only Used_size counts. For example, a 100 GB partition with 30 GB
                    // used adds 100 in sector mode and 30 otherwise.
                    totalSize += msgBackupPartition.Is_sector_backup
                        ? msgBackupPartition.Total_size
                        : msgBackupPartition.Used_size;
                }
            }
        }
        catch (Exception e)
        {
            // On an exception the sum gathered so far is returned, not zero.
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343504) + e.Message);
        }

        return totalSize;
    }

    /// <summary>
    /// 保存基础信息
    /// </summary>
    /// <returns></returns>
    private bool TryBuildBackupContent(List<DiskInfo> diskInfoSyses,
        BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> diskbackupLibRes,
        long taskId)
    {
        // This is all or nothing. Any disk or partition without a match returns false and leaves
        // diskContentsByTask unchanged. Disks are matched by device path, and partitions by
        // Disk_offset against Start_addr, among supported partitions only. The partition order
        // follows the message.
        try
        {
            if (diskbackupLibRes?.Data?.Disk_infos == null ||
                !diskbackupLibRes.Data.Disk_infos.Any())
            {
                return false;
            }

            var diskBackupInfos = new List<BackupContentDiskInfo>();
            foreach (var optDisk in diskbackupLibRes.Data.Disk_infos)
            {
                var matchDiskInfo = diskInfoSyses.FirstOrDefault(x => x.Device_id == optDisk.Disk_path);
                if (matchDiskInfo == null || matchDiskInfo.Partitions == null ||
                    diskbackupLibRes?.Data?.Disk_infos == null)
                {
                    return false;
                }

                if (optDisk == null || optDisk.Part_infos == null)
                {
                    return false; ;
                }

                var excuteDiskInfo = new BackupContentDiskInfo
                {
                    Device_ID = matchDiskInfo.Device_id,
                    Dpt_Type = matchDiskInfo.Dpt_type,
                    Name = matchDiskInfo.Name,
                    Total_Size = matchDiskInfo.Total_size
                };
                var allSupportedMatchPartitions = matchDiskInfo.Partitions
                    .Where(p => DiskServerHelper.IsSupportedSystem(p.Dpt_type, p.Dpt_fs, p.Disk_size, p.Free_size))
                    .ToList();
                var partitionInfos = new List<BackupContentPartitionInfo>();

                foreach (var parInfo in optDisk.Part_infos)
                {
                    var matchPartition =
                        allSupportedMatchPartitions.FirstOrDefault(p => p.Disk_offset == parInfo.Offset);
                    if (matchPartition == null)
                    {
                        return false;
                    }

                    var excutePartition = new BackupContentPartitionInfo()
                    {
                        Index = matchPartition.Index,
                        Mount_Point = matchPartition.Mount_point,
                        Name = matchPartition.Name,
                        Used_Size = matchPartition.Used_size,
                        Part_Offset = matchPartition.Disk_offset,
                        Total_Size = matchPartition.Total_size,
                    };
                    partitionInfos.Add(excutePartition);
                }

                excuteDiskInfo.Partition_Info = partitionInfos;

                diskBackupInfos.Add(excuteDiskInfo);
            }

            // A rebuilt entry replaces the one stored earlier for the same task.
            if (diskContentsByTask.ContainsKey(taskId))
                diskContentsByTask[taskId] = diskBackupInfos;
            else
                diskContentsByTask.Add(taskId, diskBackupInfos);

            return true;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343537) + e.Message);
            return false;
        }
    }

    private double CalculateBackedUpSizeFromDisks(DiskBackUpPipeMsgSendInfo msgDataSend, List<DiskInfo> Disks)
    {
        if (!(msgDataSend?.Disk_infos?.Any() ?? false))
        {
            return 0;
        }

        if (Disks == null || !Disks.Any())
        {
            return 0;
        }


        double totalSize = 0;
        try
        {
            foreach (var msgDataPipeLine in msgDataSend.Disk_infos)
            {
                if (msgDataPipeLine?.Part_infos == null)
                {
                    continue;
                }

                // Unlike CalculateBackedUpSize, the disk is matched by Device_id first, and
                // partitions are looked up only on that disk. Message disks with no local match
                // add nothing.
                var disk = Disks.FirstOrDefault(d => d.Device_id == msgDataPipeLine.Disk_path);
                if (disk == null)
                {
                    continue;
                }


                var allPartitions = disk.Partitions.Where(p => DiskServerHelper.IsSupportedSystem(p.Dpt_type,
                        p.Dpt_fs, p.Disk_size, p.Free_size)).Select(p =>
                        new Tuple<long, long, long>(p.Disk_offset, (long)p.Total_size, (long)p.Used_size))
                    .ToList();
                foreach (var msgBackupPartition in msgDataPipeLine.Part_infos)
                {
                    var matchPartition = allPartitions.FirstOrDefault(p => p.Item1 == msgBackupPartition.Offset);
                    if (matchPartition != null)
                    {
                        msgBackupPartition.Used_size = matchPartition.Item3;
                    }

                    totalSize += msgBackupPartition.Is_sector_backup
                        ? msgBackupPartition.Total_size
                        : msgBackupPartition.Used_size;
                }
            }
        }
        catch (Exception e)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343504) + e.Message);
        }

        return totalSize;
    }

    /// <summary>
    /// 尝试删除缓存目录
    /// </summary>
    /// <param name="excutingBackupTask"></param>
    private void CleanUpTaskTarget(BackupTaskModel excutingBackupTask)
    {
        try
        {
            var tmpDir = GetTargetDirPath(excutingBackupTask);
            // An empty path means no folder is known for this task type, so nothing is deleted.
            if (string.IsNullOrWhiteSpace(tmpDir))
            {
                AppLogger3.LogWarn(ExecutionGuard.ExcutingString(249343628));
                return;
            }

            if (!Directory.Exists(tmpDir))
            {
                AppLogger3.LogWarn(ExecutionGuard.ExcutingString(249343855) + tmpDir);
                return;
            }

            // This allows up to 5 attempts, 1000 ms apart.
            if (TryDeleteDirectory(tmpDir, 5, 1000))
            {
                AppLogger3.LogInfo(ExecutionGuard.ExcutingString(249343834) + tmpDir);
            }
            else
            {
                AppLogger3.LogError(ExecutionGuard.ExcutingString(249343805) + tmpDir);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.ExcutingString(249343776) + ex.Message);
        }
    }

    private string GetTargetDirPath(BackupTaskModel excutingBackupTask)
    {
        switch (excutingBackupTask.BackupTaskCompleteInfo.Task.TaskType)
        {
            case BackupType.Disk:
                return excutingBackupTask?.BackupTaskCompleteInfo?.DiskTaskInfo?.TargetDirPath;
            case BackupType.Files:
                return excutingBackupTask?.BackupTaskCompleteInfo?.FileTaskInfo?.TargetDirPath;
            case BackupType.System:
                return excutingBackupTask?.BackupTaskCompleteInfo?.SystemTaskInfo?.TargetDirPath;
        }

        // Other task types have no target folder and return an empty string.
        return string.Empty;
    }

    /// <summary>
    /// 尝试删除文件夹
    /// </summary>
    /// <param name="path">文件夹路径</param>
    /// <param name="attempts">尝试次数</param>
    /// <param name="delay">尝试时间间隔</param>
    private bool TryDeleteDirectory(string path, int attempts, int delay)
    {
        // Each attempt clears read-only attributes and deletes recursively. The delay runs only
        // between failed attempts, so 5 attempts at 1000 ms wait at most 4 s in all. The final
        // return false is reached only when attempts is zero or less.
        for (var i = 0; i < attempts; i++)
        {
            try
            {
                ClearReadOnlyAttributes(path);
                Directory.Delete(path, true);

                //确认删除
                const int maxRetries = 5;
                // The folder can still be listed briefly after Delete returns, so this polls up to
                // 5 times at 200 ms, about 1 s. Whatever the last check says is returned; this
                // path does not go back to the outer loop.
                for (var retry = 0; retry < maxRetries; retry++)
                {
                    if (!Directory.Exists(path))
                    {
                        return true;
                    }

                    System.Threading.Thread.Sleep(200);
                }

                return !Directory.Exists(path);
            }
            catch (Exception ex)
            {
                AppLogger3.LogWarn(string.Format(ExecutionGuard.ExcutingString(249343757), i + 1, attempts, ex.Message));

                if (i != attempts - 1)
                {
                    Thread.Sleep(delay);
                }
                else
                {
                    AppLogger3.LogError(ExecutionGuard.ExcutingString(249343966) + path);
                    return false;
                }
            }
        }

        return false;
    }

    #endregion
}
