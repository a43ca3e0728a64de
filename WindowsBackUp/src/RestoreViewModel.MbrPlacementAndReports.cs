/*
 * Decides, for MBR target disks, whether a chosen partition slot can take a restored partition and
 * whether it becomes a primary or a logical partition, adding 1 MiB per restored partition for
 * alignment gaps through CalculateLeadingOffset. Other members clear the check and enable state of
 * the two disk collections, rebuild the disk list from PipeClient, and chain work after an
 * asynchronous disk load by handing a loader or handler object the continuation. The Report
 * methods turn the invocation source and the current selections into key/value usage events for
 * AppLogger2, and each one swallows its own exceptions. StartSystemDiskRestore builds an in-place
 * restore request, keeps it and the target data in fields, switches the view into the restoring
 * state and sends the request over the shared-memory pipe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;

public sealed partial class RestoreViewModel : ViewModelBase2
{
    /// <summary>
    /// Returns whether the slot is large enough and what kind of partition the restored data
    /// becomes there. partIndex counts restored partitions including the initRestoreCount already
    /// planned, so their difference is the number placed so far. Any non-MBR disk always fits with
    /// TargetPartType.None, and its size is not checked.
    /// </summary>
    private ValueTuple<bool, TargetPartType> CheckTargetPartitionFit(DiskInfo diskInfo, PartitionInfo partitionInfo, int partIndex, long restoreSize, int initRestoreCount)
    {
        if (diskInfo.Dpt_type == PartitionTableType.MBR)
        {
            //已恢复的分区数量
            int restoredPartCount = partIndex - initRestoreCount;

            // Normal partitions already on the disk plus the planned ones. For example, two Normal
            // partitions and initRestoreCount 1 give 3.
            int totalPartCount = diskInfo.Partitions.Count(p => p.Partition_type == PartitionType.Normal) + initRestoreCount;
            // True if any listed entry came from an extended partition, whatever its
            // Partition_type.
            bool isExistExtended = diskInfo.Partitions.Any(p => p.Origin_partition_type == OriginPartitionType.EXTENDED);
            // Only primary and unpartitioned-primary slots go through the MBR slot rules. Every
            // other origin type falls through to the logical size check at the end.
            if (partitionInfo.Origin_partition_type == OriginPartitionType.PRIMARY || partitionInfo.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
            {
                // With nothing on the disk and nothing planned, the slot is treated as logical and
                // must also hold the leading gaps.
                if (totalPartCount == 0)
                {
                    return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize + CalculateLeadingOffset(diskInfo, partitionInfo, restoredPartCount), TargetPartType.LogicalPart);
                }
                else if (totalPartCount == 1 || totalPartCount == 2 || totalPartCount == 3)
                {
                    // The first restored partition that lands on an existing primary stays primary
                    // and needs no extra gap room.
                    if (restoredPartCount == 1 && partitionInfo.Origin_partition_type == OriginPartitionType.PRIMARY)
                    {
                        return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize, TargetPartType.MainPart);
                    }
                    else
                    {
                        // An MBR table has four primary entries. While placed plus existing
                        // partitions stay at three or fewer, the slot is used as a primary.
                        // Example: 1 existing and 2 placed gives 3, so it is primary.
                        if (restoredPartCount + totalPartCount <= 3)
                        {
                            return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize, TargetPartType.MainPart);
                        }
                        else if (!isExistExtended)
                        {
                            // No extended container exists yet, so the partition becomes logical
                            // and must also hold restoredPartCount MiB of gaps, less one when a
                            // gap already exists.
                            return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize + CalculateLeadingOffset(diskInfo, partitionInfo, restoredPartCount), TargetPartType.LogicalPart);
                        }
                        else
                        {
                            // An extended container exists, so a logical partition only fits if no
                            // primary partition separates the target from the run of extended
                            // partitions.
                            var firstExtendedPartition = diskInfo.Partitions.FirstOrDefault(p => p.Origin_partition_type == OriginPartitionType.EXTENDED);
                            var lastExtendedPartition = diskInfo.Partitions.LastOrDefault(p => p.Origin_partition_type == OriginPartitionType.EXTENDED);
                            // Index is compared here, but the scans below walk list positions
                            // found with IndexOf.
                            if (partitionInfo.Index > lastExtendedPartition.Index)
                            {
                                var startExtIndex = diskInfo.Partitions.IndexOf(lastExtendedPartition) + 1;
                                var targetIndex = diskInfo.Partitions.IndexOf(partitionInfo);
                                // Walks the entries strictly between the last extended partition
                                // and the target. A primary among them makes the slot unusable.
                                for (var i = startExtIndex; i < targetIndex; i++)
                                {
                                    if (diskInfo.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                    {
                                        return new ValueTuple<bool, TargetPartType>(false, TargetPartType.None);
                                    }
                                }
                            }
                            if (partitionInfo.Index < firstExtendedPartition.Index)
                            {
                                var startExtIndex = diskInfo.Partitions.IndexOf(firstExtendedPartition) - 1;
                                var targetIndex = diskInfo.Partitions.IndexOf(partitionInfo);
                                // Walks backwards from just before the first extended partition
                                // down to, but not including, the target.
                                for (var i = startExtIndex; i > targetIndex; i--)
                                {
                                    if (diskInfo.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                    {
                                        return new ValueTuple<bool, TargetPartType>(false, TargetPartType.None);
                                    }
                                }
                            }
                            // The target borders the extended run, so it is checked as a logical
                            // partition with its gap room.
                            return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize + CalculateLeadingOffset(diskInfo, partitionInfo, restoredPartCount), TargetPartType.LogicalPart);
                        }
                    }
                }
                else if (totalPartCount == 4)
                {
                    //经典磁盘分区 或者 目标磁盘存在拓展分区(待恢复数据没有拓展分区)
                    if (partitionInfo.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED || isExistExtended)
                    {
                        return new ValueTuple<bool, TargetPartType>(false, TargetPartType.None);  //不可用
                    }
                    // All four entries are used but none of them is extended, so the slot is
                    // checked as logical with gap room.
                    return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize + CalculateLeadingOffset(diskInfo, partitionInfo, restoredPartCount), TargetPartType.LogicalPart);
                }
                else
                {
                    // Any other count, such as five or more, makes the slot unusable.
                    return new ValueTuple<bool, TargetPartType>(false, TargetPartType.None);      //不可用
                }
            }
            // Slots that did not come from a primary partition are always checked as logical with
            // gap room.
            return new ValueTuple<bool, TargetPartType>(partitionInfo.Total_size >= restoreSize + CalculateLeadingOffset(diskInfo, partitionInfo, restoredPartCount), TargetPartType.LogicalPart);
        }
        return new ValueTuple<bool, TargetPartType>(true, TargetPartType.None);
    }

    /// <summary>
    /// Returns the extra bytes a logical target needs: restoredPartCount MiB, or one MiB less when
    /// free space already lies in front of the partition. The neighbour is the previous entry in
    /// diskInfo.Partitions, not the partition with the next lower offset.
    /// </summary>
    private long CalculateLeadingOffset(DiskInfo diskInfo, PartitionInfo partitionInfo, int restoredPartCount)
    {
        var partitionIndex = diskInfo.Partitions.IndexOf(partitionInfo);
        PartitionInfo prePartInfo = null;
        // IndexOf returns 0 for the first entry and -1 for an entry that is not listed. Both leave
        // prePartInfo null.
        if (partitionIndex > 0)
        {
            prePartInfo = diskInfo.Partitions[partitionIndex - 1];
        }

        if(prePartInfo == null && partitionInfo.Disk_offset < 1048576L)
        {
            // The partition has no predecessor and starts within the first MiB, so the full restoredPartCount MiB is needed. For
            // example, 3 restored partitions need 3145728 bytes.
            return restoredPartCount * 1048576L;
        }

        // Free space before the partition already covers one of the gaps.
        if (prePartInfo != null && prePartInfo.Partition_type == PartitionType.Unallocated)
        {
            return (restoredPartCount - 1) * 1048576L;
        }
        if (prePartInfo == null && partitionInfo.Disk_offset >= 1048576L)       //如果该分区前面没有临接分区，并且分区间空闲大于1MB
        {
            return (restoredPartCount - 1) * 1048576L;
        }
        if (prePartInfo.Disk_offset + prePartInfo.Total_size + 1048576d <= partitionInfo.Disk_offset)       //该分区和之前的分区有间隙足够放1MB则+1
        {
            // Example: the previous partition ends at 100 MiB and this one starts at 102 MiB. The
            // 2 MiB gap is at least 1 MiB, so with restoredPartCount 3 this returns 2 MiB.
            return (restoredPartCount - 1) * 1048576L;
        }
        // The partition sits right after its neighbour, with less than 1 MiB between them, so
        // every gap must come out of its own size.
        return restoredPartCount * 1048576L;
    }

    /// <summary>
    /// Re-enables and unchecks every disk and partition in both the partition-manager list and the
    /// disk-info list, so a new selection starts from a clean state.
    /// </summary>
    private void ResetItemSelections()
    {
        foreach (var item in DiskPartManagerItemCollection)
        {
            item.IsEnabled = true;
            item.IsChecked = false;
            foreach (var d in item.PartitionManagerItems)
            {
                d.IsEnabled = true;
                d.IsChecked = false;
            }
        }

        foreach (var item in DiskPartInfoItemCollection)
        {
            item.IsEnabled = true;
            item.IsSelectedCheck = false;
            foreach (var p in item.Partitions)
            {
                p.IsEnabled = true;
                p.IsCanExtend = false;  //设置 是否可以拓展标志为false
                p.IsChecked = false;
            }
        }
    }

    /// <summary>
    /// Does the same as the first half of ResetItemSelections but leaves DiskPartInfoItemCollection
    /// and the IsCanExtend flags untouched.
    /// </summary>
    private void ResetPartitionManagerItems()
    {
        foreach (var diskItem in DiskPartManagerItemCollection)
        {
            diskItem.IsEnabled = true;
            diskItem.IsChecked = false;
            foreach (var partItem in diskItem.PartitionManagerItems)
            {
                partItem.IsEnabled = true;
                partItem.IsChecked = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds DiskPartInfoItemCollection from PipeClient after clearing the manager selections.
    /// It replaces the whole collection instead of editing it in place.
    /// </summary>
    private void ReloadTargetDisks()
    {
        ResetPartitionManagerItems();

        List<DiskInfo> allDiskInfos = PipeClient.GetInstance().CloneDisks();
        // A null or empty result still assigns an empty collection, so bound views show no disks
        // rather than the previous list.
        if (allDiskInfos == null || allDiskInfos.Count() <= 0)
        {
            DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
            return;
        }

        // Keeps only disks that are online, have a known partition table and are writable, ordered
        // by Index. The Select step clears IsSelectedCheck on the DiskInfo objects returned by the
        // service, and it runs when the ObservableCollection constructor enumerates the query.
        DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(allDiskInfos.Where(d => d.Is_online && d.Dpt_type != PartitionTableType.Unknown && d.Hardware_type != HardwareType.ReadOnly)
            .Select(d => { d.IsSelectedCheck = false; return d; }).OrderBy(d => d.Index));
    }

    /// <summary>
    /// Starts a disk reload and registers the loader's LoadDiskItems, which holds the preview disks
    /// and this view model, to run once the load completes. This method returns without waiting.
    /// </summary>
    private void AwaitPreviewDisks(List<PreviewDiskInfo> data)
    {
        var loader = new DiskItemsLoader
        {
            PreviewDisks = data,
            Owner = this
        };
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(loader.LoadDiskItems);
    }

    /// <summary>
    /// Handles the backup library's restore response. It logs the completion and reports a
    /// disk-restore-complete usage event, then reloads the disks and only afterwards lets the
    /// handler schedule its work through ScheduleOnUi.
    /// </summary>
    private void HandleLibResponse(BaseLibCommunicationInfo<string> result)
    {
        var handler = new RestoreResponseHandler
        {
            Owner = this,
            Response = result
        };
        Logger.Info(StringResources.GetString(1380050253));
        // The event detail names external or internal disks based on the isExternalDisk field. A
        // null lookup result becomes an empty string.
        var diskTypeString = isExternalDisk ? StringResources.GetString(1380022488) : StringResources.GetString(1380022060);
        AppLogger2.SetDetailUILog(UsageEventType.CATE_DISK_RESTORE, UiEventType.DiskRestoreComplete, diskTypeString ?? string.Empty);
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(handler.ScheduleOnUi);
    }

    ///应用场景：专业版会话统计--系统恢复预览数据
    public void ReportInvokeByBackupType(SystemRestoreInvokeType invokSourceType, BackupType backupType)
    {
        // Any failure in the reporting is written to the log only and never reaches the caller.
        try
        {
            string resuorseType = string.Empty;
            // Invocation types not listed here, such as NullValueInvoke, leave resuorseType as an
            // empty string.
            switch (invokSourceType)
            {
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    resuorseType = StringResources.GetString(1380050202);
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    resuorseType = StringResources.GetString(1380050183);
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    resuorseType = StringResources.GetString(1380050225);
                    break;
            }

            switch (backupType)
            {
                case BackupType.Disk:
                    AppLogger2.SetDetailUILog(UsageEventType.CATE_DISK_RESTORE, UiEventType.EnterPageDiskRestorePreView, resuorseType);
                    break;
                case BackupType.Files:
                    // For file backups, no usage event is sent. The source text is compared back
                    // against the same three lookups to pick the FileRestoreWorkspace mode, and
                    // ArchiveSource.None is used when none of them matches. Nothing happens when
                    // FileRestoreWorkspace is null.
                    FileRestoreWorkspace?.SetOperationMode(resuorseType == StringResources.GetString(1380050225) ? ArchiveSource.Import : resuorseType == StringResources.GetString(1380050183) ? ArchiveSource.Archive :
                        (resuorseType == StringResources.GetString(1380050202) ? ArchiveSource.Task : ArchiveSource.None));
                    break;
                case BackupType.System:
                    AppLogger2.SetDetailUILog(UsageEventType.CATE_SYSTEM_RESTORE, UiEventType.EnterPageSystemRestorePreView, resuorseType);
                    break;
            }
        }
        catch
        {
            Logger.Info(StringResources.GetString(1380050236));
        }
    }

    /// <summary>
    /// Sends a usage event with the invocation source and, when data holds items, a summary of how
    /// many MBR partitions are marked as contained.
    /// </summary>
    public void ReportPartitionSelection(SystemRestoreInvokeType invokSourceType, ObservableCollection<DiskPartitionManagerItem> data)
    {
        try
        {
            var dicAction = new Dictionary<string, string>();
            switch (invokSourceType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380004812));
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050202));
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050183));
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050225));
                    break;
                default:
                    break;
            }
            // data is only tested for being non-empty. The counts come from
            // DiskPartManagerItemCollection.
            if (data != null && data.Any())
            {
                // Picks the first disk whose partition table type is MBR.
                var mbrItem = DiskPartManagerItemCollection.Where(d => d.DptType == PartitionTableType.MBR).FirstOrDefault();
                if (mbrItem != null)
                {
                    // The format gets two numbers: checked partitions on that MBR disk, and
                    // partition items across all disks. For example, 2 of 5 gives arguments 2 and
                    // 5. A null PartitionManagerItems on the MBR disk counts as 0.
                    dicAction.Add(StringResources.GetString(1379992417), string.Format(StringResources.GetString(1379994257), mbrItem.PartitionManagerItems?.Count(d => d.IsChecked) ?? 0, DiskPartManagerItemCollection.SelectMany(d => d.PartitionManagerItems).Count()));
                }
            }
            // The event is sent even when the dictionary holds only the source key, or nothing for
            // an unlisted invocation type.
            AppLogger2.SetDetailUILog(UsageEventType.CATE_DISK_RESTORE, UiEventType.ReportTargetDiskPartitionCount, dicAction);
        }
        catch (Exception)
        {
            Logger.Info(StringResources.GetString(1380050648));
        }
    }

    /// 上报系统恢复期间设置信息
    public void ReportSystemDiskSizes()
    {
        try
        {
            // logTag is a field. An invokeType not listed below keeps whatever value logTag held
            // before.
            switch (invokeType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    logTag = StringResources.GetString(1380004812);
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    logTag = StringResources.GetString(1380050202);
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    logTag = StringResources.GetString(1380050183);
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    logTag = StringResources.GetString(1380050225);
                    break;
            }

            // Boot types 1 to 4 are summed as system-protected space, and all other boot types as
            // common data. Each partition falls into exactly one of the two sums.
            double systemProtectSize = SystemBackUpDiskPartitionData.Where(d => d.Boot_type == 1 || d.Boot_type == 2 || d.Boot_type == 3 || d.Boot_type == 4).Select(d => d.Part_size).Sum();
            double restoreCommonDataSize = SystemBackUpDiskPartitionData.Where(d => d.Boot_type != 1 && d.Boot_type != 2 && d.Boot_type != 3 && d.Boot_type != 4).Select(d => d.Part_size).Sum();
            // Both sums are divided by 1048576 and truncated by the int cast. For example,
            // 629145600 becomes 600, and 1.5 MiB becomes 1.
            string allSizeInfo = string.Format(StringResources.GetString(1380022023), (int)(systemProtectSize / 1048576d), (int)(restoreCommonDataSize / 1048576d));
            System.Collections.Generic.Dictionary<string, string> dicAction = new Dictionary<string, string>();
            dicAction.Add(StringResources.GetString(1379992438), logTag);
            dicAction.Add(StringResources.GetString(1379992417), allSizeInfo);
            AppLogger2.SetDetailUILog(UsageEventType.CATE_SYSTEM_RESTORE, UiEventType.SetSystemRestoreProcess, dicAction);
        }
        catch
        {
            Logger.Info(StringResources.GetString(1380050685));
        }
    }

    /// 应用场景：专业版系统恢复--点击开始恢复
    public void ReportSelectedBackup(string imagePath, string diskMd5)
    {
        try
        {
            var detailDic = new Dictionary<string, string>();
            // The first value depends on IsSystemRestorePEPreccess. The image path and disk md5
            // are passed through as given.
            detailDic.Add(StringResources.GetString(1379992438), IsSystemRestorePEPreccess ? StringResources.GetString(1379999854) : StringResources.GetString(1379999764));
            detailDic.Add(StringResources.GetString(1379992417), imagePath);
            detailDic.Add(StringResources.GetString(1379994331), diskMd5);
            AppLogger2.SetDetailUILog(UsageEventType.CATE_SYSTEM_RESTORE, UiEventType.SetSystemRestoreBeforePreFinish, detailDic);
        }
        catch
        {
            Logger.Info(StringResources.GetString(1380050598));
        }
    }

    /// 应用场景：专业版会话统计--点击恢复起始点
    public void ReportSuccessDocumentSelection(SystemRestoreInvokeType invokSourceType)
    {
        try
        {
            System.Collections.Generic.Dictionary<string, string> dicAction = new Dictionary<string, string>();
            switch (invokSourceType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380004812));
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050202));
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050183));
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    dicAction.Add(StringResources.GetString(1379992438), StringResources.GetString(1380050225));
                    break;
            }
            // With no documents, or when the selected ID is not the highest one, the same text is
            // recorded. A distinct text is recorded only when the newest document is selected.
            if (BackupSuccessDocuments.Count() > 0)
            {
                // The largest Archive_Id is taken as a nullable long and compared with
                // SelectSuccessDocumentsID, so the newest document is the one with the highest
                // Archive_Id.
                if (BackupSuccessDocuments.Max(d => (long?)d.Archive_Id) == SelectSuccessDocumentsID)
                {
                    dicAction.Add(StringResources.GetString(1379992417), StringResources.GetString(1379999854));
                }
                else
                {
                    dicAction.Add(StringResources.GetString(1379992417), StringResources.GetString(1380004812));
                }
            }
            else
            {
                dicAction.Add(StringResources.GetString(1379992417), StringResources.GetString(1380004812));
            }
            AppLogger2.SetDetailUILog(UsageEventType.CATE_DISK_RESTORE, UiEventType.SetSystemRestoreStartRevertPoint, dicAction);
        }
        catch (Exception ex)
        {
            Logger.Info(StringResources.GetString(1380050500) + ex.Message);
        }
    }

    /// <summary>
    /// Builds a one-disk restore request that writes each source partition back at its own offset
    /// on the target disk identified by dataInfo. It then puts the view into the restoring state
    /// and sends the request.
    /// </summary>
    private void StartSystemDiskRestore(string backupPath, List<PreviewPartitionInfoItem> partitionInfos, string diskMd5, SystemDiskRestoreToSituData dataInfo)
    {
        Logger.Info(StringResources.GetString(1380050541));
        // Clears any error left from an earlier restore before the new one starts.
        RestoreErrorCode = ErrorCode.None;
        //组装恢复的数据
        var restoreDiskInfos = new List<RestoreDiskInfo>();
        // Target_del_part_offsets lists the disk offset of every allocated partition in the
        // target's Restore_Partition_Data. Unallocated space is left out.
        var restoreDiskInfo = new RestoreDiskInfo
        {
            Disk_md5 = diskMd5,
            Target_disk_path = dataInfo.Disk_Id,
            Target_sector_size = dataInfo.Sector_Size,
            Init_disk_type = InitDiskTableState.NONE,
            Is_repair_boot = false,
            Target_del_part_offsets = dataInfo.Restore_Partition_Data.Where(p => p.Partition_type != PartitionType.Unallocated).Select(p => (long)p.Disk_offset).ToList()
        };
        restoreDiskInfo.Part_infos = new List<RestorePartitionInfo>();
        foreach (var item in partitionInfos)
        {
            // Source and target offsets are equal, so each partition lands at its original
            // position. A drive letter is kept only for Normal partitions whose letter differs
            // from one resource string; every other partition gets an empty target letter.
            restoreDiskInfo.Part_infos.Add(new RestorePartitionInfo
            {
                Source_volume_name = item.Part_name,
                Source_letter = item.Drive_letter,
                Source_part_offset = (long)item.Part_offset,
                Target_part_offset = (long)item.Part_offset,
                Target_letter = item.Partition_type == PartitionType.Normal && item.Drive_letter != StringResources.GetString(1380003944) ?
                    item.Drive_letter : string.Empty,
                Target_part_type = TargetPartType.None
            });
        }
        restoreDiskInfos.Add(restoreDiskInfo);
        //发送数据
        var pipeMsgModel = new DiskRestorePipeMsgSendInfo
        {
            Backup_file_path = backupPath,
            Disk_infos = restoreDiskInfos
        };

        // The request and the target data are kept in fields so that code outside this method can
        // reach the last request sent.
        restoreSendInfo = pipeMsgModel;
        restoreSituData = dataInfo;
        //组装发送管道数据模型数据
        var sendModel = SerializableHelper.SerializeJsonCaseName(pipeMsgModel);
        // Data_size is the byte count of that JSON in Encoding.Default, which is the system ANSI
        // code page on .NET Framework.
        var pipeMsgSendModel = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
        {
            Request_cmd = 3,
            Control_cmd = ControlCommand.Start,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(sendModel),
            Data = pipeMsgModel
        };
        // The pending flag, the restoring state, the UTC start time and zeroed progress and
        // elapsed time are all set before the request goes out.
        isImportPending = true;
        RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessRestoring;
        restoreStartTime = DateTime.UtcNow;
        ConsumedTime = TimeSpan.Zero;
        RestoreProgressValue = 0d;
        Logger.Info(StringResources.GetString(1380050487));
        // Sends the start command for the backup-and-restore module. OnEnter(20000) is then called
        // with no further check in this method.
        SharedMemoryPipeClient.GetInstance().SendSucceeded(pipeMsgSendModel);
        OnEnter(20000);
    }
}
