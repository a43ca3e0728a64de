#region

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
#endregion

public sealed partial class RestoreViewModel : DiskViewModel
{
    #region 统计信息

    /// <summary>
    /// Both the manager items and the disk info items are returned to enabled and unchecked.
    /// Partitions also lose IsCanExtend, so no earlier extend choice survives a reset.
    /// </summary>
    private void ResetDiskSelection()
    {
        foreach (var diskPartitionManagerItem in DiskPartManagerItemCollection)
        {
            diskPartitionManagerItem.IsEnabled = true;
            diskPartitionManagerItem.IsChecked = false;
            foreach (var partitionManagerItem in diskPartitionManagerItem.PartitionManagerItems)
            {
                partitionManagerItem.IsEnabled = true;
                partitionManagerItem.IsChecked = false;
            }
        }
        foreach (var diskInfo in DiskPartInfoItemCollection)
        {
            diskInfo.IsEnabled = true;
            diskInfo.IsSelectedCheck = false;
            foreach (var partitionInfo in diskInfo.Partitions)
            {
                partitionInfo.IsEnabled = true;
                partitionInfo.IsCanExtend = false;
                partitionInfo.IsChecked = false;
            }
        }
    }

    private void ResetPartitionManagerItems()
    {
        foreach (var diskPartitionManagerItem in DiskPartManagerItemCollection)
        {
            diskPartitionManagerItem.IsEnabled = true;
            diskPartitionManagerItem.IsChecked = false;
            foreach (var partitionManagerItem in diskPartitionManagerItem.PartitionManagerItems)
            {
                partitionManagerItem.IsEnabled = true;
                partitionManagerItem.IsChecked = false;
            }
        }
    }

    private void LoadDiskPartitions()
    {
        ResetPartitionManagerItems();
        // A null or empty scan result becomes an empty collection, never null, so bindings always
        // have a list.
        var diskInfos = PipeClient.GetInstance().CloneDisks();
        if (diskInfos == null || diskInfos.Count() <= 0)
        {
            DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
            return;
        }
        // Disks are filtered by supported type and given localized names, then ordered by
        // PhysicalDrive so the displayed order stays stable between loads.
        DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(
             diskInfos
             .Where(CacheConstant.IsSupportShowDiskInstanceType())
             .Select(CacheConstant.HandleUnSupportShowDiskLocalLanguageResource())
              .OrderBy(c => c.PhysicalDrive));
    }

    #endregion 统计信息

    #region 数据加载

    private void BuildRestoreToSituData(List<PreviewDiskInfo> tempArray)
    {
        var previewLoader = new PreviewLoader { previewDisks = tempArray, owner = this };
        // GetAwaiter().OnCompleted does not block: this method returns at once, and
        // LoadPreviewDisks runs only after a fresh disk scan finishes. PreviewLoader carries the
        // preview list and this view model because the callback takes no arguments. When called on
        // the UI thread, the continuation resumes there through the captured synchronization
        // context.
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(previewLoader.LoadPreviewDisks);
    }

    #endregion 数据加载

    private void HandleRestoreCommunication(BaseLibCommunicationInfo<string> response)
    {
        var restoreResultHandler = new RestoreResultHandler { Owner = this, Response = response };
        Logger.Info("HandleRestoreCommunication.");
        string bootMode = (isBootPeMode ? "BootPe" : "Windows") ?? string.Empty;
        AppInfo.SendReport(TrackingEvent.DiskRestore, PageEvent.DiskRestorePipeResult, bootMode);
        // The response is handled only after a new disk scan completes, so the handler sees the
        // disk list as it stands when the pipe result arrives, not the list from before the
        // restore.
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(restoreResultHandler.DispatchToUi);
    }

    public void ReportRestoreInvoke(SystemRestoreInvokeType systemRestoreInvokeType, BackupType backupType)
    {
        try
        {
            // NullValueInvoke and unknown values both send an empty label.
            string GetAllDiskPartitionTips;
            switch (systemRestoreInvokeType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    GetAllDiskPartitionTips = string.Empty;
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    GetAllDiskPartitionTips = "SystemDiskRestoreErrorSystemBackupTask";
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    GetAllDiskPartitionTips = "SystemDiskRestoreErroSystemArchive";
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    GetAllDiskPartitionTips = "SystemDiskRestoreErroSystemImport";
                    break;
                default:
                    GetAllDiskPartitionTips = string.Empty;
                    break;
            }
            // Backup types other than Disk and System send no report.
            switch (backupType)
            {
                case BackupType.Disk:
                    AppInfo.SendReport(TrackingEvent.DiskRestore, PageEvent.DiskRestoreIntoPartitionInfoView, GetAllDiskPartitionTips);
                    break;
                case BackupType.System:
                    AppInfo.SendReport(TrackingEvent.SystemRestore, PageEvent.SystemRestoreIntoPartitionInfoView, GetAllDiskPartitionTips);
                    break;
            }
        }
        catch
        {
            Logger.Info("DisplaySystemBackupSivewTip错误。");
        }
    }

    public void ReportDiskPartitionSummary(SystemRestoreInvokeType systemRestoreInvokeType, ObservableCollection<DiskPartitionManagerItem> diskPartitionManagerItems)
    {
        try
        {
            Dictionary<string, string> GetAllDiskPartitionTipsMap = new Dictionary<string, string>();

            // Any other invoke type adds no entrance_name key, so the report goes out without it.
            switch (systemRestoreInvokeType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    GetAllDiskPartitionTipsMap.Add("entrance_name", "UploadFailed");
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    GetAllDiskPartitionTipsMap.Add("entrance_name", "SystemDiskRestoreErrorSystemBackupTask");
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    GetAllDiskPartitionTipsMap.Add("entrance_name", "SystemDiskRestoreErroSystemArchive");
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    GetAllDiskPartitionTipsMap.Add("entrance_name", "SystemDiskRestoreErroSystemImport");
                    break;
            }
            if (diskPartitionManagerItems != null && diskPartitionManagerItems.Any())
            {
                // The selected disk comes from DiskPartManagerItemCollection, not from the
                // parameter. The parameter only decides whether the partition count is added.
                var SelectedDiskPartitionManagerItem = DiskPartManagerItemCollection.Where(x => x.IsChecked == true).FirstOrDefault();

                if (default != SelectedDiskPartitionManagerItem)
                {
                    // The count covers checked partitions on the first checked disk, against all
                    // partitions across every disk.
                    GetAllDiskPartitionTipsMap.Add("restore_sum_partition_num", string.Format("{0}/{1}", SelectedDiskPartitionManagerItem.PartitionManagerItems?.Count(x => x.IsChecked) ?? 0, DiskPartManagerItemCollection.SelectMany(x => x.PartitionManagerItems).Count()));
                }
            }
            AppInfo.SendMultiLabelReport(TrackingEvent.DiskRestore, PageEvent.DiskAndSystemRestoreSelectDisk, GetAllDiskPartitionTipsMap);
        }
        catch (Exception e)
        {
            Logger.Info("DisplayAllDiskPartitiontip错误。");
        }
    }

    public void ReportPartitionSizes()
    {
        try
        {
            // invokeSourceName is a field. An invoke type outside these four cases leaves it
            // holding whatever an earlier call set.
            switch (invokeType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    invokeSourceName = "UploadFailed";
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    invokeSourceName = "SystemDiskRestoreErrorSystemBackupTask";
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    invokeSourceName = "SystemDiskRestoreErroSystemArchive";
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    invokeSourceName = "SystemDiskRestoreErroSystemImport";
                    break;
            }
            double systemPartitionSize = 0d;
            double dataPartitionSize = 0d;
            foreach (var partitionItem in SystemBackUpDiskPartitionData)
            {
                // Only Boot_type 1 to 4 count toward the system total. Every other value,
                // including 0, is added to the data total.
                if (partitionItem.Boot_type == 1 || partitionItem.Boot_type == 2 || partitionItem.Boot_type == 3 || partitionItem.Boot_type == 4)
                {
                    systemPartitionSize += partitionItem.Part_size;
                }
                else
                {
                    dataPartitionSize += partitionItem.Part_size;
                }
            }
            // Bytes are divided by 1048576 (1024 * 1024), and the cast truncates toward zero. For
            // example, 3,145,727 bytes gives 2 MB and 3,145,728 gives 3 MB.
            int systemPartitionSizeMb = (int)(systemPartitionSize / 1048576d);
            int dataPartitionSizeMb = (int)(dataPartitionSize / 1048576d);
            string partitionSizeTips = string.Format("system:{0}MB data:{1}MB", systemPartitionSizeMb, dataPartitionSizeMb);
            Dictionary<string, string> partitionSizeTipsMap = new Dictionary<string, string>();
            partitionSizeTipsMap.Add("entrance_name", invokeSourceName);
            partitionSizeTipsMap.Add("restore_sum_partition_num", partitionSizeTips);
            AppInfo.SendMultiLabelReport(TrackingEvent.SystemRestore, PageEvent.SystemRestorePartitionSize, partitionSizeTipsMap);
        }
        catch
        {
            Logger.Info("ReportPartitionSizes错误。");
        }
    }

    public void ReportRestoreStatus(string restoreResult, string restoreDetail)
    {
        try
        {
            Dictionary<string, string> restoreStatusMap = new Dictionary<string, string>();
            // entrance_name here carries whether the restore is running in the PE process, not the
            // invoke source.
            restoreStatusMap.Add("entrance_name", IsSystemRestorePEPreccess ? "Yes" : "No");
            restoreStatusMap.Add("restore_sum_partition_num", restoreResult);
            restoreStatusMap.Add("restore_detail", restoreDetail);
            AppInfo.SendMultiLabelReport(TrackingEvent.SystemRestore, PageEvent.SystemRestoreStatus, restoreStatusMap);
        }
        catch
        {
            Logger.Info("ReportRestoreStatus错误。");
        }
    }

    public void ReportBackupSourceSummary(SystemRestoreInvokeType systemRestoreInvokeType)
    {
        try
        {
            Dictionary<string, string> backupSourceMap = new Dictionary<string, string>();
            switch (systemRestoreInvokeType)
            {
                case SystemRestoreInvokeType.NullValueInvoke:
                    backupSourceMap.Add("entrance_name", "UploadFailed");
                    break;
                case SystemRestoreInvokeType.BackupTaskInvoke:
                    backupSourceMap.Add("entrance_name", "SystemDiskRestoreErrorSystemBackupTask");
                    break;
                case SystemRestoreInvokeType.BackupArchiveInvoke:
                    backupSourceMap.Add("entrance_name", "SystemDiskRestoreErroSystemArchive");
                    break;
                case SystemRestoreInvokeType.ImportInvoke:
                    backupSourceMap.Add("entrance_name", "SystemDiskRestoreErroSystemImport");
                    break;
            }
            // "Yes" is reported only when the selected document is the one with the highest Id. An
            // empty list and any older choice both report "UploadFailed".
            if (BackupSuccessDocuments.Count() > 0)
            {
                long? latestDocumentId = BackupSuccessDocuments.Select(x => x.Id)?.Max();
                if (SelectSuccessDocumentsID == latestDocumentId)
                {
                    backupSourceMap.Add("restore_sum_partition_num", "Yes");
                }
                else
                {
                    backupSourceMap.Add("restore_sum_partition_num", "UploadFailed");
                }
            }
            else
            {
                backupSourceMap.Add("restore_sum_partition_num", "UploadFailed");
            }
            AppInfo.SendMultiLabelReport(TrackingEvent.DiskRestore, PageEvent.DiskRestoreBackupSource, backupSourceMap);
        }
        catch (Exception ex)
        {
            Logger.Info("ReportBackupSourceSummary错误。" + ex.Message);
        }
    }

    private void StartDiskRestore(string tempFilePath, List<PreviewPartitionInfoItem> restoreList, string DiskMD5, SystemDiskRestoreToSituData systemDiskRestoreToSituData)
    {
        Logger.Info("StartDiskRestore.");
        RestoreErrorCode = ErrorCode.None;
        var restoreDiskInfos = new List<RestoreDiskInfo>();
        var restoreDiskInfo = new RestoreDiskInfo()
        {
            Disk_md5 = DiskMD5,
            Target_disk_path = systemDiskRestoreToSituData.Disk_Id,
            Target_sector_size = systemDiskRestoreToSituData.Sector_Size,
            Init_disk_type = InitDiskTableState.NONE,
            Is_repair_boot = false,
            Target_del_part_offsets = systemDiskRestoreToSituData.Restore_Partition_Data
                .Where(x => x.IsChecked)
                .Select(x => x.Offset)
                .ToList(),
            Part_infos = new List<RestorePartitionInfo>()
        };
        foreach (var previewPartitionInfoItem in restoreList)
        {
            restoreDiskInfo.Part_infos.Add(new RestorePartitionInfo()
            {
                Source_volume_name = previewPartitionInfoItem.Part_name,
                Source_letter = previewPartitionInfoItem.Drive_letter,
                Source_part_offset = (long)previewPartitionInfoItem.Part_offset,
                Target_part_offset = (long)previewPartitionInfoItem.Part_offset,
                Target_letter = previewPartitionInfoItem.Partition_type == PartitionType.Normal && previewPartitionInfoItem.Drive_letter != "▼" ? previewPartitionInfoItem.Drive_letter : string.Empty,
                Target_part_type = TargetPartType.None
            });
        }
        restoreDiskInfos.Add(restoreDiskInfo);

        var sendInfo = new DiskRestorePipeMsgSendInfo()
        {
            Backup_file_path = tempFilePath,
            Disk_infos = restoreDiskInfos
        };
        // The request and the in-situ data are kept on the instance before the send so that later
        // handling can read what was asked for.
        diskRestoreSendInfo = sendInfo;
        systemDiskRestoreData = systemDiskRestoreToSituData;
        string sendInfoJson = SerializableHelper.SerializeJsonCaseName(sendInfo);
        var communicationSendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
        {
            Request_cmd = 3,
            Control_cmd = ControlCommand.Start,
            Module_id = TaskKind.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(sendInfoJson),
            Data = sendInfo
        };
        isDiskPartRestoreStarted = true;
        RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessRestoring;
        // UtcNow keeps the elapsed-time measurement free of local clock shifts such as daylight
        // saving changes.
        restoreStartTime = DateTime.UtcNow;
        ConsumedTime = TimeSpan.Zero;
        RestoreProgressValue = 0d;
        Logger.Info("Send disk restore request.");
        SharedMemoryPipeClient.GetInstance().SendSucceeded(communicationSendInfo);
        StartTimer(20000);
    }
}
