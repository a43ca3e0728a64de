/*
 * Keeps a status banner cycling through scheduled backup tasks, deletes backup log records, totals
 * the sizes of backed-up partitions and deletes a task's backup folder. StartScrolling builds and
 * starts a four-second DispatcherTimer. AdvanceScrolling moves the shared currentTaskIndex forward
 * and hands the filtered list to ShowCurrentTask, which sets the bound banner texts. StopScrolling
 * drops the timer and resets the index. The size and cache methods match disks on Disk_path and partitions on
 * Disk_offset; the summing ones overwrite Used_size on the message objects they are given, and
 * CacheDiskPartitions stores its result in diskInfoByTaskId.
 */
using Newtonsoft.Json;
using RegisterAndLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using TS.VistaHelper;
using UpdateCom;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;
using TS.Language;

public sealed partial class BackupManager : ViewModelBase2
{
    #region 备份完成数据相关

    /// <summary>
    /// 删除全部日志
    /// </summary>
    private int DeleteAllLogs()
    {
        // Callers get -1 on any exception, 0 when there is nothing to delete, and otherwise the
        // count reported by the log manager, so a negative result is the only sign of failure.
        try
        {
            var logs = BackupLogManager.Instance.LogCollection;
            if (logs == null || !logs.Any())
            {
                return 0;
            }

            // Only logs already loaded into the in-memory LogCollection are targeted; their ids
            // are copied into a list before the delete call.
            var ids = logs.Select(x => x.Id).ToList();

            var deletedCount = BackupLogManager.Instance.DeleteLogsByIds(ids);
            AppLogger3.LogInfo(string.Format("通过id删除日志数量:{0}个.", deletedCount));

            return deletedCount;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("通过id删除日志Error:" + ex.Message);
            return -1;
        }
    }

    private int DeleteUserImportLogs()
    {
        try
        {
            // Removes every record whose status is UserImport in one call; the same
            // -1-on-exception convention as DeleteAllLogs applies.
            var deletedCount = BackupLogManager.Instance.DeleteLogsByStatus(BackupLogType.UserImport);
            AppLogger3.LogInfo(string.Format("导入的日志数量:{0}个.", deletedCount));
            return deletedCount;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("导入的日志数量Error:" + ex.Message);
            return -1;
        }
    }

    private int DeleteLogsForTask(int taskId)
    {
        try
        {
            // Deletes all log records tied to one task id; a task with no logs yields whatever
            // count the manager returns, while -1 is reserved for an exception.
            var deletedCount = BackupLogManager.Instance.DeleteLogsByTaskId(taskId);

            AppLogger3.LogInfo(string.Format("通过task删除日志数量,task_id:{0};数量:{1}个.", taskId, deletedCount));
            return deletedCount;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(string.Format("通过task删除日志Error,task_id:{0};相关错误信息:{1}", taskId, ex.Message));
            return -1;
        }

    }

    private void StartScrolling()
    {
        try
        {
            // Tasks whose Task_State is not 2 are the ones the banner cycles through here; a null task
            // collection leaves scheduledTasks null, which the later checks treat like an empty
            // list.
            var scheduledTasks = ExcutingBackupTasks?.Where(p => p.Task_State != 2).ToList();

            // If a timer is already running and there is something to show, only the current entry
            // is refreshed and the existing timer keeps its position, so repeated calls do not
            // reset the rotation.
            if (scrollTimer != null && scrollTimer.IsEnabled && scheduledTasks != null && scheduledTasks.Count > 0)
            {
                ShowCurrentTask(scheduledTasks);
                AppLogger3.LogDebug(string.Format(StringResources.eco(1379934313), scheduledTasks.Count));
                return;
            }

            // From here on any old timer is discarded first, so at most one timer ever ticks the
            // banner.
            StopScrolling();
            // The pause notice appears only when the collection is non-empty and every task has
            // state 2; an empty collection clears it.
            if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() && ExcutingBackupTasks.All(p => p.Task_State == 2))
            {
                IsShowPauseText = true;
            }
            else
            {
                IsShowPauseText = false;
            }

            if (scheduledTasks == null || scheduledTasks.Count == 0)
            {
                CurrentScrollingTaskName = string.Empty;
                CurrentTaskCounter = string.Empty;
                return;
            }

            // A fresh rotation always starts at the first entry, e.g. three tasks show entry 0 now
            // and the timer moves on from there.
            currentTaskIndex = 0;
            ShowCurrentTask(scheduledTasks);

            if (scheduledTasks.Count > 0)
            {
                scrollTimer = new System.Windows.Threading.DispatcherTimer();
                scrollTimer.Interval = TimeSpan.FromSeconds(4);
                // Each tick runs OnLogSelectionChanged on the UI thread every four seconds until
                // StopScrolling clears the timer.
                scrollTimer.Tick += OnLogSelectionChanged;
                scrollTimer.Start();
              
            }
            AppLogger3.LogInfo(string.Format("初始化计划任务数:{0}！", scheduledTasks.Count));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("初始化执行计划Error：" + ex.Message);
        }
    }

    private void ShowCurrentTask(List<BackupTaskModel> backupTask)
    {
        try
        {
            // An index beyond the list, e.g. index 3 after the list shrank to 2 entries, blanks
            // both banner texts instead of throwing.
            if (backupTask == null || backupTask.Count == 0 || currentTaskIndex >= backupTask.Count)
            {
                CurrentScrollingTaskName = string.Empty;
                CurrentTaskCounter = string.Empty;
                return;
            }
            var task = backupTask[currentTaskIndex];
            CurrentScrollingTaskName = task.BackupTaskCompleteInfo.Task.TaskName ?? "";
            // The counter shows the task's own TaskIndex against the list length, not
            // currentTaskIndex, so the number displayed follows the task's stored order.
            CurrentTaskCounter = string.Format(StringResources.eco(1380022023), task.TaskIndex, backupTask.Count);
            AppLogger3.LogDebug("启动计划任务：" + CurrentScrollingTaskName + "  执行顺序:" + CurrentTaskCounter + StringResources.eco(1380002504));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("初始化计划任务Error：" + ex.Message);
        }
    }

    /// <summary>
    /// 停止定时器
    /// </summary>
    private void StopScrolling()
    {
        try
        {
            // Stop and null the timer so StartScrolling knows it must create a new one; the pause
            // notice is only switched on here, never off.
            if (scrollTimer != null)
            {
                scrollTimer.Tick -= OnLogSelectionChanged;
                scrollTimer.Stop();
                scrollTimer = null;
                if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any() && ExcutingBackupTasks.All(p => p.Task_State == 2))
                {
                    IsShowPauseText = true;
                }

            }
            // The index is reset even when no timer existed, so the next rotation always begins at
            // the first entry.
            currentTaskIndex = 0;
            AppLogger3.LogInfo("正在清除执行计划任务.");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("清除执行计划Error:" + ex.Message);
        }
    }

    /// <summary>
    /// 默认更替执行备份
    /// </summary>
    private void AdvanceScrolling()
    {
        try
        {
            // The rotation here cycles through tasks whose Task_State is not 2.
            var runningTasks = ExcutingBackupTasks?.Where(p => p.Task_State != 2).ToList();
            // With nothing left to rotate, a non-empty collection where every task has state 2
            // shows the pause notice and returns with the timer still running; any other case
            // stops the timer.
            if (runningTasks == null || runningTasks.Count==0)
            {
                if (ExcutingBackupTasks != null && ExcutingBackupTasks.Any())
                {
                    if (ExcutingBackupTasks.All(p => p.Task_State == 2))
                    {
                        IsShowPauseText = true;
                        return;
                    }
                }
                StopScrolling();
            }
            else
            {
                // Wraps around the current list length, e.g. index 2 with 3 tasks becomes 0; the
                // length is re-read on every call, so a shrinking list never indexes past its end.
                currentTaskIndex = (currentTaskIndex + 1) % runningTasks.Count;
                IsShowPauseText = false;
                ShowCurrentTask(runningTasks);
            }

        }
        catch (Exception ex)
        {
            AppLogger3.LogError("执行计划task更新Error:" + ex.Message);
        }
    }

    /// <summary>
    /// 计算当前盘符总用量（已用+扇区备份）
    /// </summary>
    /// <param name="backedPartNameList">备份分区表</param>
    /// <param name="diskInfoList">所在盘符</param>
    /// <returns></returns>
    private double SumPartitionSizes(DiskBackUpPipeMsgSendInfo backedPartNameList, DiskInfo diskInfoList)
    {
        // Missing backup or disk data yields 0.0 rather than an exception.
        if (backedPartNameList?.Disk_infos == null || diskInfoList?.Partitions == null)
        {
            return 0.0;
        }
        var totalSize = 0.0;
        try
        {
            // Snapshot of the live backed-up partitions as (Index, Disk_offset, Used_size), used
            // to refresh the sizes stored in the backup message.
            var backedPartList =
                diskInfoList.Partitions.Where(x => x.Is_backup)
                    .Select(x => new Triple<long, long, long>(x.Index, x.Disk_offset, (long)x.Used_size)).ToList();

            // Every partition in every disk of the message is matched against this single
            // DiskInfo's partitions by Disk_offset.
            foreach (var backDiskInfo in backedPartNameList.Disk_infos)
            {
                if (backDiskInfo?.Part_infos != null)
                    foreach (var backPartitionInfo in backDiskInfo.Part_infos)
                    {
                        // A partition without a match keeps the Used_size it already had and is
                        // still counted.
                        var item = backedPartList.FirstOrDefault(p =>
                            p.Item2() == backPartitionInfo.Offset);
                        if (item != null)
                        {
                            //recovery partition source size is Used size
                            backPartitionInfo.Used_size = item.Item3();
                        }
                        // Sector backups count their full Total_size, others only Used_size; e.g.
                        // a sector partition of 100 plus a used-size partition of 30 adds 130. On
                        // an exception the sum gathered so far is returned.
                        totalSize += backPartitionInfo.Is_sector_backup ? backPartitionInfo.Total_size : backPartitionInfo.Used_size;
                    }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("计算当前分区实际扇区（已用+扇区） Error" + ex.Message);
        }

        return totalSize;
    }

    private bool CacheDiskPartitions(List<DiskInfo> diskInfoList, BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> backupInfo, long schemeId)
    {
        DiskInfo rightDiskInfo;
        try
        {
            // No disks in the message means nothing to cache; the existing entry for schemeId is
            // left as it was.
            var hasDiskInfos = backupInfo?.Data?.Disk_infos != null && backupInfo.Data.Disk_infos.Any();

            if (!hasDiskInfos)
            {
                return false;
            }

            var contentDiskInfos = new List<BackupContentDiskInfo>();
            foreach (var item in backupInfo.Data.Disk_infos)
            {
                BackDiskInfo backDiskInfo;
                backDiskInfo = item;
                // The live disk is looked up by Disk_path; a null diskInfoList throws here, which
                // the catch turns into false.
                rightDiskInfo =
                    diskInfoList.FirstOrDefault(p => p.Device_id == backDiskInfo.Disk_path);

                // Any disk or partition that cannot be matched aborts the whole method with false.
                // Because the cache is only written at the end, a failed call never leaves a
                // partial list stored.
                if (rightDiskInfo == null || rightDiskInfo.Partitions == null ||
                    backupInfo?.Data?.Disk_infos == null)
                {
                    return false;
                }

                if (backDiskInfo == null || backDiskInfo.Part_infos == null)
                {
                    return false;
                }

                var contentDiskInfo = new BackupContentDiskInfo()
                {
                    Device_ID = rightDiskInfo.Device_id,
                    Dpt_Type = rightDiskInfo.Dpt_type,
                    Name = rightDiskInfo.Name,
                    Total_Size = rightDiskInfo.Total_size
                };

                // Only partitions flagged Is_backup can match a requested partition.
                var all_partition_info = rightDiskInfo.Partitions.Where(p => p.Is_backup).ToList();

                var partList = new List<BackupContentPartitionInfo>();
                foreach (var part in backDiskInfo.Part_infos)
                {
                    // A requested partition must match on Disk_offset; a partition at a different
                    // offset counts as missing and the method returns false.
                    var rightPart =
                         all_partition_info.FirstOrDefault(p => p.Disk_offset ==
                                                                           part.Offset);
                    if (rightPart == null)
                    {
                        return false;
                    }
                    // The cached entry copies its values from the live partition, not from the
                    // message, so it holds current sizes and mount points.
                    var backupPartInfo = new BackupContentPartitionInfo()
                    {
                        Index = rightPart.Index,
                        Mount_Point = rightPart.Mount_point,
                        Name = rightPart.Name,
                        Used_Size = rightPart.Used_size,
                        Part_Offset = rightPart.Disk_offset,
                        Total_Size = rightPart.Total_size,
                    };
                    partList.Add(backupPartInfo);
                }
                contentDiskInfo.Partition_Info = partList;
                contentDiskInfos.Add(contentDiskInfo);
            }

            // One entry per schemeId: a repeat call replaces the earlier list rather than adding a
            // duplicate key.
            if (diskInfoByTaskId.ContainsKey(schemeId))
            {
                diskInfoByTaskId[schemeId] = contentDiskInfos;
            }
            else
            {
                diskInfoByTaskId.Add(schemeId, contentDiskInfos);
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("更新当前已备份分区Error" + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 计算备份数据总用量（已用+扇区备份）
    /// </summary>
    /// <param name="backupInfo">备份分区表</param>
    /// <param name="windiskInfos">所在盘符</param>
    /// <returns></returns>
    private double SumBackupSizes(DiskBackUpPipeMsgSendInfo backupInfo, List<DiskInfo> windiskInfos)
    {
        // Both the message and the live disk list must be non-empty, otherwise the total is 0.
        var isTrue = backupInfo?.Disk_infos != null && backupInfo.Disk_infos.Any();
        var isValid = windiskInfos != null && windiskInfos.Any();

        if (!isTrue || !isValid)
        {
            return 0;
        }
        var totalSize = 0.0;
        try
        {
            foreach (var item in backupInfo.Disk_infos)
            {
                var backDiskInfo = item;

                // Unlike CacheDiskPartitions, disks with no partition list or no live match are
                // skipped and summing goes on with the rest.
                if (backDiskInfo?.Part_infos == null)
                {
                    continue;
                }
                var diskInfo = windiskInfos.FirstOrDefault(p => p.Device_id == backDiskInfo.Disk_path);
                if (diskInfo == null)
                {
                    continue;
                }
                // Only partitions on the matching live disk are considered; a null Partitions list
                // throws and the catch returns the sum so far.
                var all_partition_info = diskInfo.Partitions.Where(p => p.Is_backup).
                    Select(p => new Triple<long, long, long>(p.Index, p.Disk_offset, (long)p.Used_size)).ToList();

                foreach (var backPartitionInfo in backDiskInfo.Part_infos)
                {
                    var item_ = all_partition_info.FirstOrDefault(p =>
                        p.Item2() == backPartitionInfo.Offset);
                    if (item_ != null)
                    {
                        //recovery partition source size is Used size
                        backPartitionInfo.Used_size = item_.Item3();
                    }
                    // Same rule as SumPartitionSizes: full Total_size for sector backups,
                    // Used_size otherwise, after Used_size has been refreshed from the live
                    // partition.
                    totalSize += backPartitionInfo.Is_sector_backup ? backPartitionInfo.Total_size : backPartitionInfo.Used_size;
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("计算当前分区实际扇区（已用+扇区） Error" + ex.Message);
        }

        return totalSize;
    }

    /// <summary>
    /// 删除备份目录
    /// </summary>
    private void ValidateBackupTarget(BackupTaskModel backupTaskModel)
    {
        // Declared outside the try so the path is still in scope for the logging below.
        string path = null;
        try
        {
            // Task types without a target path, and null task info, give an empty or null path,
            // which ends in a warning and no deletion.
            path = GetTargetDirPath(backupTaskModel);

            if (string.IsNullOrWhiteSpace(path))
            {
                var message = @"要删除的目标文件目录为空";
                AppLogger3.LogWarn(message);

                return;
            }
            // A folder that is already gone is only logged as a warning, so the method can be
            // called repeatedly without error.
            if (!Directory.Exists(path))
            {
                var message = @"要删除的目标文件不存在：" + path;
                AppLogger3.LogWarn(message);

                return;
            }

            // Passes 5 and 1000 to the retry helper; success or failure is only logged, nothing is
            // returned to the caller.
            if (DeleteDirectoryWithRetry(path, 5, 1000))
            {
                AppLogger3.LogInfo("目标文件夹删除成功！" + path);
            }
            else
            {
                AppLogger3.LogError("目标文件夹删除失败！" + path);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("目标文件夹删除失败！" + ex.Message);
        }
    }

    private string GetTargetDirPath(BackupTaskModel backupTaskModel)
    {
        // backupTaskModel and its Task are read without null checks here, so a null model throws,
        // and ValidateBackupTarget's catch logs it.
        switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
        {
            //磁盘
            case BackupType.Disk:
                return backupTaskModel?.BackupTaskCompleteInfo?.DiskTaskInfo?.TargetDirPath;
            //文件
            case BackupType.Files:
                return backupTaskModel?.BackupTaskCompleteInfo?.FileTaskInfo?.TargetDirPath;
            //系统
            case BackupType.System:
                return backupTaskModel?.BackupTaskCompleteInfo?.SystemTaskInfo?.TargetDirPath;
        }
        // Any TaskType other than Disk, Files or System falls through to an empty path.
        return string.Empty;
    }
    #endregion

}
