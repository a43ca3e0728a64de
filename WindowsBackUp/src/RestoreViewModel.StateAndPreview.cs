/*
 * Holds the state of the backup restore screen. ResetRestoreState sets every field and bound
 * property back to a starting state, and the loaders fetch saved backup records synchronously from
 * the data helper. MarkAvailableDocuments then enables only the records whose file still exists.
 * Progress messages feed UpdateRestoreProgress, which turns byte counts into a capped fraction and
 * an elapsed time. UpdateRestoreToSituState compares the previewed backup's partitions and disk
 * hash with the live disk list to decide whether restoring to the original disk, and moving to the
 * next step, are allowed. The disk-partition helpers sum the checked source partition sizes into
 * SourceItemSize, and UpdateDiskSelectionState reads that sum to enable target disks and
 * partitions, so the sum has to be refreshed first.
 */
using CommonRegister.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : ViewModelBase2
{
    /// <summary>
    /// Sets isReturningToMain to true, which makes UpdateRestoreToSituState and
    /// NavigateToRestorePage return at once until the flag is cleared again.
    /// SelectSuccessDocumentsID starts at -1 instead of a record ID, and the collections are
    /// replaced with new empty instances rather than cleared.
    /// </summary>
    public void ResetRestoreState()
    {
        logger.Info("进入页面，初始化信息开始");
        isReturningToMain = true;
        backUpFilePath = string.Empty;
        previewDisk = null;
        selectedDisk = null;
        hasPartitionMismatch = false;
        isImportPending = false;
        isCancelRequested = false;
        restoreSendInfo = null;
        restoreSituData = null;
        restoreTotalBytes = 0L;
        pendingBackUpName = string.Empty;
        RestoreViewProcessStateType = RestoreViewProcessType.BackUpIsNull;
        RestoreSelectStateViewType = DataLoadingState.BackUpDataLoading;
        IsImportRestoreProccess = false;
        IsNotEnableRestoreToSitu = false;
        SysDiskIsDynamic = false;
        IsNotBackupParsing = false;
        IsEnabledNextStepBtn = true;
        DiskPartRestoreNextBtnIsEnabled = false;
        BackupSuccessDocuments = new List<SuccessDocument>();
        SelectSuccessDocumentsID = -1L;
        SystemBackUpDiskPartitionData = new ObservableCollection<PreviewPartitionInfoItem>();
        DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>();
        DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
        SourceItemSize = 0L;
        ImportBackUpName = string.Empty;
        BackUpDocumentsName = string.Empty;
        IsEnabledBackHomeBtn = true;
        CurrentRestoreLetterStr = string.Empty;
        CurrentRestorePartNameStr = string.Empty;
        NeedRestoreTotalSize = 0L;
        HaveRestoredSize = 0L;
        RestoreProgressValue = 0.0;
        CancelRestoreBtnIsEnabled = true;
        RestoreErrorCode = ErrorCode.None;
        // Clears the shared disk service's executing flag, so this reset also changes state held
        // outside this view model.
        PipeClient.GetInstance().IsExcuting = false;
        logger.Info("进入页面，初始化信息结束");
    }
    /// <summary>
    /// Blocks the calling thread until the async lookup ends. It returns an empty list when no
    /// record has that ID and a one-item list otherwise, so callers can treat its result like the
    /// list from LoadSuccessDocumentsByTask.
    /// </summary>
    public List<SuccessDocument> LoadSuccessDocument(long docID)
    {
        List<SuccessDocument> list = new List<SuccessDocument>();
        // ConfigureAwait(false) lets the continuation run without the captured context, so the
        // blocking GetResult wait does not need that context to be free.
        SuccessDocument successDocument = BackupDataAccessHelper.Instance.GetSpecifiedSuccessDocumentsByDocumentIdAsync(docID).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
        if (successDocument != null)
        {
            list.Add(successDocument);
        }
        return list;
    }
    public List<SuccessDocument> LoadSuccessDocumentsByTask(long taskID)
    {
        // Also blocks until the query finishes, and hands back the helper's list as it is, without
        // a null check.
        return BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(taskID).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
    }
    /// <summary>
    /// Sets IsEnabled on each record to true only when FilePath is non-empty and that file exists
    /// right now. A record whose file has since been deleted becomes disabled. A null source or
    /// null items are skipped.
    /// </summary>
    private void MarkAvailableDocuments(IEnumerable<SuccessDocument> source)
    {
        if (source != null)
        {
            foreach (SuccessDocument item in source)
            {
                SuccessDocument successDocument = item;
                if (successDocument != null)
                {
                    successDocument.IsEnabled = (!string.IsNullOrEmpty(successDocument.FilePath) && File.Exists(successDocument.FilePath));
                }
            }
        }
    }
    /// <summary>
    /// Returns true at once for a registered user. Otherwise it shows a prompt formatted with
    /// Import_Restore for an import invocation and Restore for any other, then checks registration
    /// again, so registering while the dialog is open lets the caller go on.
    /// </summary>
    private bool EnsureRegistered()
    {
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            logger.Info("Is not registed");
            string txt = string.Format(StringResources.eco(1380007575), ActionSource.Restore);
            if (SystemRestoreInvokeType.ImportInvoke == invokeType)
            {
                txt = string.Format(StringResources.eco(1380007575), ActionSource.Import_Restore);
            }
            DialogService.ShowPromptDialog(txt);
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Reads a value from a read-only key under HKLM. It returns true only when the lowercased
    /// value contains a given marker. A missing key, a missing or empty value, or any exception all
    /// give false, and each case is logged.
    /// </summary>
    public bool CheckRegistryFlag()
    {
        string text = null;
        try
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringResources.eco(1380049261), writable: false))
            {
                if (registryKey != null)
                {
                    // GetValue returns null for a missing value; the null-conditional call and the
                    // next check turn that into an empty string.
                    string text2 = registryKey.GetValue("SystemStartOptions")?.ToString();
                    if (text2 == null)
                    {
                        text2 = string.Empty;
                    }
                    text = text2;
                    if (!string.IsNullOrEmpty(text))
                    {
                        logger.Info(StringResources.eco(1380049195) + text);
                        // Only the value is lowercased, so the match ignores the value's case.
                        return text.ToLower().Contains(StringResources.eco(1380049612));
                    }
                    return false;
                }
                logger.Info(StringResources.eco(1380049662));
                return false;
            }
        }
        catch (Exception ex)
        {
            logger.Info(ex, ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Works from the raw byte counts in the progress message. For example, 512 of 1024 gives 0.5;
    /// 1018 of 1024 gives 0.994, which rounds to 0.99 and is shown; 1023 of 1024 rounds to 1.0 and
    /// is not shown, so this method never moves the bar above 0.99. Any exception is swallowed and
    /// that update is dropped.
    /// </summary>
    public void UpdateRestoreProgress(DiskRestorePipeProgressReceiveInfo receiveInfo)
    {
        try
        {
            // A zero total gives NaN or infinity here rather than an exception, and both fail the
            // 0.99 test below, so the bar keeps its previous value.
            double num = (double)receiveInfo.Restore_size / (double)receiveInfo.Restore_total_size;
            HaveRestoredSize = receiveInfo.Restore_size;
            NeedRestoreTotalSize = receiveInfo.Restore_total_size;
            CurrentRestoreLetterStr = receiveInfo.Source_letter;
            CurrentRestorePartNameStr = receiveInfo.Source_volume_name;
            double num2 = Math.Round(num, 2);
            if (num2 <= 0.99)
            {
                RestoreProgressValue = num2;
            }
            // Elapsed time is measured in UTC from restoreStartTime, so it is meaningful only once
            // that start time has been set for the current restore.
            ConsumedTime = DateTime.UtcNow - restoreStartTime;
        }
        catch
        {
        }
    }
    /// <summary>
    /// Logs first, then waits on the awaitable from PipeClient.GetInstance().LoadDisksAsync() and calls
    /// RemoteMessageContext.NotifyOnUI with the same message after it completes.
    /// </summary>
    private void HandleRemoteMessage(BaseLibCommunicationInfo<string> baseLibInfo)
    {
        logger.Info(StringResources.eco(1380049419));
        RemoteMessageContext context = new RemoteMessageContext { owner = this, response = baseLibInfo };
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(context.NotifyOnUI);
    }
    /// <summary>
    /// For each chosen preview item, it finds the live system disk (Is_system_disk) and, on that
    /// disk, the partition whose Disk_letter equals the item's Drive_letter. Disk_Id and
    /// Sector_Size are overwritten on every match, so the last matching item decides them. Items
    /// without a matching disk or partition are skipped.
    /// </summary>
    private SystemDiskRestoreToSituData GetRestoreToSituForDiskData(List<PreviewPartitionInfoItem> selectRestoreInfos)
    {
        SystemDiskRestoreToSituData systemDiskRestoreToSituData = new SystemDiskRestoreToSituData();
        foreach (PreviewPartitionInfoItem rinfo in selectRestoreInfos)
        {
            PreviewPartitionInfoItem rInfo = rinfo;
            // The live disk list is fetched again for every item.
            List<DiskInfo> diskInfoList = PipeClient.GetInstance().CloneDisks();
            DiskInfo diskInfo = diskInfoList?.FirstOrDefault((DiskInfo m) => m.Is_system_disk);
            if (diskInfo != null)
            {
                systemDiskRestoreToSituData.Disk_Id = diskInfo.Device_id;
                systemDiskRestoreToSituData.Sector_Size = diskInfo.Sector_size;
                PartitionInfo partitionInfo = diskInfo.Partitions.FirstOrDefault((PartitionInfo m) => m.Disk_letter == rInfo.Drive_letter);
                if (partitionInfo != null)
                {
                    systemDiskRestoreToSituData.Restore_Partition_Data.Add(partitionInfo);
                }
            }
        }
        return systemDiskRestoreToSituData;
    }
    /// <summary>
    /// Decides two flags: IsNotEnableRestoreToSitu, which is set from hasSysPart at the end, and
    /// IsEnabledNextStepBtn. Each missing input turns both off and returns early: no preview
    /// partitions, no live disks, no preview disk, no matching disk, or no system
    /// (BootType.System) partition. The missing-disk case also sets SysDiskIsDynamic.
    /// </summary>
    private void UpdateRestoreToSituState(ObservableCollection<PreviewPartitionInfoItem> preData)
    {
        if (isReturningToMain)
        {
            return;
        }
        // Cleared first, so it ends up true only when the disk lookup below fails.
        SysDiskIsDynamic = false;
        if (preData == null || preData.Count() == 0)
        {
            logger.Info(StringResources.eco(1380049444));
            IsNotEnableRestoreToSitu = false;
            IsEnabledNextStepBtn = false;
            return;
        }
        logger.Info(StringResources.eco(1380049811));
        bool hasSysPart = true;
        List<DiskInfo> diskInfoList = PipeClient.GetInstance().CloneDisks();
        if (diskInfoList == null || diskInfoList.Count() == 0)
        {
            logger.Info(StringResources.eco(1380049849));
            IsNotEnableRestoreToSitu = false;
            IsEnabledNextStepBtn = false;
            return;
        }
        if (previewDisk == null)
        {
            logger.Info(StringResources.eco(1380049780));
            IsNotEnableRestoreToSitu = false;
            IsEnabledNextStepBtn = false;
            return;
        }
        // The live disk is the running system disk (Is_system_disk); none found counts as a
        // dynamic system disk.
        DiskInfo diskInfo = diskInfoList.FirstOrDefault((DiskInfo d) => d.Is_system_disk);
        if (diskInfo == null)
        {
            logger.Info(StringResources.eco(1380049727));
            IsNotEnableRestoreToSitu = false;
            IsEnabledNextStepBtn = false;
            SysDiskIsDynamic = true;
            return;
        }
        if (preData.Count((PreviewPartitionInfoItem p) => p.Boot_type == (int)BootType.System) == 0)
        {
            logger.Info(StringResources.eco(1380050152));
            IsNotEnableRestoreToSitu = false;
            IsEnabledNextStepBtn = false;
            return;
        }
        // flag is true when a preview partition's drive letter contains the running system's disk
        // letter. flag2 is true when the stored disk hash equals a hash computed from the live
        // disk's sector size, total size, table type and identity fields.
        bool flag = preData.Count((PreviewPartitionInfoItem p) => StrLib.Contains(p.Drive_letter, SystemVariable.SystemDiskLetter)) > 0;
        string disk_md = previewDisk.Disk_md5;
        string text = DiskHashCalculator.ComputeDiskMd5(diskInfo.Sector_size, diskInfo.Total_size, diskInfo.Dpt_type, diskInfo.Name, diskInfo.Vendor_name, diskInfo.Serial_number, diskInfo.Product_name, diskInfo.Uuid);
        bool flag2 = disk_md == text;
        // This branch covers a backup that is not of the running system but was taken from this
        // same disk. Each non-system partition must match a live partition on offset, size, file
        // system and original partition type. The first miss turns both flags off and stops the
        // loop. If there are no non-system partitions, hasSysPart stays true and the next-step
        // button keeps its previous value.
        if (!flag && flag2)
        {
            logger.Info(StringResources.eco(1380050060));
            IEnumerable<PreviewPartitionInfoItem> enumerable = from p in preData
                                                               where p.Boot_type != (int)BootType.System
                                                               select p;
            if (enumerable.Count() > 0)
            {
                logger.Info(StringResources.eco(1380050082));
            }
            using (IEnumerator<PreviewPartitionInfoItem> enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PreviewPartitionInfoItem current = enumerator.Current;
                    PreviewPartitionInfoItem rinfo = current;
                    if (diskInfo.Partitions.FirstOrDefault((PartitionInfo pinfo) => pinfo.Part_offset == rinfo.Part_offset && pinfo.Part_size == rinfo.Part_size && pinfo.Filesys_type == rinfo.Filesys_type && pinfo.Origin_partition_type == rinfo.Origin_partition_type) == null)
                    {
                        logger.Info($"checkpreitem-part-offset:{rinfo?.Part_offset}, size:{rinfo?.Part_size}, fs:{rinfo?.Filesys_type}, orUPT:{rinfo?.Origin_partition_type}, UPT{rinfo?.Partition_type}");
                        IsEnabledNextStepBtn = false;
                        hasSysPart = false;
                        break;
                    }
                    IsEnabledNextStepBtn = true;
                    hasSysPart = true;
                }
            }
        }
        else
        {
            // Reached when the hashes differ or the backup holds the system letter.
            logger.Info(StringResources.eco(1380050387) + disk_md + StringResources.eco(1380050380) + text);
            // With the system letter, only system (BootType.System) partitions are checked. A miss
            // disables restoring to the original disk, but the next step stays enabled either way.
            if (flag)
            {
                hasSysPart = true;
                IEnumerable<PreviewPartitionInfoItem> enumerable2 = from p in preData
                                                                    where p.Boot_type == (int)BootType.System
                                                                    select p;
                using (IEnumerator<PreviewPartitionInfoItem> enumerator = enumerable2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        PreviewPartitionInfoItem current = enumerator.Current;
                        PreviewPartitionInfoItem rinfo2 = current;
                        if (diskInfo.Partitions.FirstOrDefault((PartitionInfo pinfo) => pinfo.Part_offset == rinfo2.Part_offset && pinfo.Part_size == rinfo2.Part_size && pinfo.Filesys_type == rinfo2.Filesys_type && pinfo.Origin_partition_type == rinfo2.Origin_partition_type) == null)
                        {
                            logger.Info($"checkpreitem-part-offset:{rinfo2?.Part_offset}, size:{rinfo2?.Part_size}, fs:{rinfo2?.Filesys_type}, orUPT:{rinfo2?.Origin_partition_type}, UPT{current?.Partition_type}");
                            hasSysPart = false;
                            break;
                        }
                    }
                }
                IsEnabledNextStepBtn = true;
            }
            else
            {
                // The disk hash differs and the backup does not hold the system letter, so both
                // are turned off.
                hasSysPart = false;
                IsEnabledNextStepBtn = false;
            }
        }
        IsNotEnableRestoreToSitu = hasSysPart;
    }
    /// <summary>
    /// Builds display items numbered from 1 in list order. An empty drive letter is replaced with a
    /// resource text, and otherwise a suffix is appended unless the letter already contains it.
    /// Free_size is Part_size minus Used_size, so 100 GiB with 40 GiB used gives 60 GiB. A
    /// Boot_type of 0 on an MSR partition becomes 4. A null list throws.
    /// </summary>
    public ObservableCollection<PreviewPartitionInfoItem> ConvertPartitionInfoListToViewItem(List<PreviewPartitionInfo> previewPartition)
    {
        ObservableCollection<PreviewPartitionInfoItem> observableCollection = new ObservableCollection<PreviewPartitionInfoItem>();
        int num = 0;
        foreach (PreviewPartitionInfo item in previewPartition)
        {
            string text = item.Drive_letter;
            string text2 = item.Part_name;
            num++;
            observableCollection.Add(new PreviewPartitionInfoItem
            {
                Part_ID = num,
                Drive_letter = (string.IsNullOrEmpty(text) ? StringResources.eco(1379995105) : (text.Contains(StringResources.eco(1380018096)) ? text : (text + StringResources.eco(1380018096)))),
                Part_offset = item.Part_offset,
                Used_size = item.Used_size,
                Part_size = item.Part_size,
                Free_size = item.Part_size - item.Used_size,
                Part_name = (string.IsNullOrEmpty(text2) ? StringResources.eco(1380003944) : text2),
                Windows_version = item.Windows_version,
                Filesys_type = item.Filesys_type,
                Partition_type = item.Partition_type,
                Origin_partition_type = item.Origin_partition_type,
                Boot_type = ((item.Boot_type == 0 && item.Partition_type == PartitionType.MSR) ? 4 : item.Boot_type),
                Bitlocker_status = item.Bitlocker_status
            });
        }
        return observableCollection;
    }
    /// <summary>
    /// Sleeps 600 ms on the calling thread, then sends one navigation message. isReturningToMain is
    /// set before sending, so any later call returns early. An archive invocation also passes the
    /// selected record ID and uses the back-navigation type.
    /// </summary>
    public void NavigateToRestorePage()
    {
        Thread.Sleep(600);
        if (isReturningToMain)
        {
            return;
        }
        if (invokeType == SystemRestoreInvokeType.BackupArchiveInvoke)
        {
            isReturningToMain = true;
            ArchiveManageInovkeParameter obj = new ArchiveManageInovkeParameter
            {
                PageInovkeType = ArchiveManageInovkeType.EnterRestorePageBackInovke,
                Task_ID = restoreTotalBytes,
                Archive_ID = SelectSuccessDocumentsID
            };
            Messenger.Default.Send(obj, MsgType.BackupArchiveManage);
        }
        else
        {
            isReturningToMain = true;
            ArchiveManageInovkeParameter obj = new ArchiveManageInovkeParameter
            {
                PageInovkeType = ArchiveManageInovkeType.RestorePageInovke,
                Task_ID = restoreTotalBytes
            };
            Messenger.Default.Send(obj, MsgType.BackupArchiveManage);
        }
    }
    /// <summary>
    /// Enabled only when some source item lists at least one partition and some target disk has
    /// IsSelectedCheck set. Any exception is logged and leaves the button disabled.
    /// </summary>
    private void UpdateDiskPartNextButton()
    {
        try
        {
            DiskPartRestoreNextBtnIsEnabled = (DiskPartManagerItemCollection.Any((DiskPartitionManagerItem p) => p.PartitionManagerItems.Any()) && DiskPartInfoItemCollection.Any((DiskInfo d) => d.IsSelectedCheck == true));
        }
        catch (Exception ex)
        {
            logger.Info(StringResources.eco(1380050363) + ex.Message);
            DiskPartRestoreNextBtnIsEnabled = false;
        }
    }
    /// <summary>
    /// Adds up PartSize for every checked partition across all source items. For example, checked
    /// 50 GB and 30 GB partitions give 80 GB, and unchecked ones are ignored. Run this before
    /// UpdateDiskSelectionState, which reads the result.
    /// </summary>
    private void UpdateSourceItemSize()
    {
        long num = 0L;
        foreach (DiskPartitionManagerItem diskPartManagerItem in DiskPartManagerItemCollection)
        {
            foreach (PartitionItem item in diskPartManagerItem.PartitionManagerItems)
            {
                if (item.IsChecked)
                {
                    num += item.PartSize;
                }
            }
        }
        SourceItemSize = num;
    }
    /// <summary>
    /// With a selected source item, every target disk and partition is re-enabled by size, and
    /// every check mark is cleared. Without one, everything is enabled, unchecked and marked not
    /// extendable.
    /// </summary>
    private void UpdateDiskSelectionState()
    {
        DiskPartitionManagerItem diskPartitionManagerItem = DiskPartManagerItemCollection.FirstOrDefault((DiskPartitionManagerItem m) => m.IsChecked == true);
        if (diskPartitionManagerItem != null)
        {
            long sourceItemSize = SourceItemSize;
            foreach (DiskInfo diskPartInfoItem in DiskPartInfoItemCollection)
            {
                DiskInfo diskInfo = diskPartInfoItem;
                bool isSameDiskType = diskInfo.Dpt_type == diskPartitionManagerItem.DptType;
                // Both branches below come down to the same test, so a target disk is enabled when
                // its total size is at least the source sum, whatever its table type.
                bool canHoldSource = isSameDiskType && diskInfo.Total_size >= sourceItemSize;
                if (isSameDiskType)
                {
                    diskInfo.IsEnabled = canHoldSource;
                }
                else
                {
                    diskInfo.IsEnabled = (diskInfo.Total_size >= sourceItemSize);
                }
                diskInfo.IsSelectedCheck = false;
                foreach (PartitionInfo partition in diskInfo.Partitions)
                {
                    // On MBR targets of the same table type, CheckTargetPartitionFit decides each
                    // partition from the count of checked source partitions, the source sum and a
                    // final argument of 0.
                    if (diskInfo.Dpt_type == PartitionTableType.MBR && isSameDiskType)
                    {
                        (bool IsEnable, TargetPartType TarPartType) tuple = CheckTargetPartitionFit(diskInfo, partition, diskPartitionManagerItem.PartitionManagerItems.Count((PartitionItem p) => p.IsChecked), sourceItemSize, 0);
                        partition.IsEnabled = tuple.IsEnable;
                        partition.IsCanExtend = !isSameDiskType;
                        partition.IsChecked = false;
                    }
                    else
                    {
                        // On other targets, a partition is enabled when it holds at least the
                        // source sum. For example, with an 80 GB sum and an MBR source, a 100 GB
                        // partition on a 500 GB GPT disk is enabled, and it is marked extendable
                        // because the table types differ.
                        partition.IsEnabled = ((isSameDiskType || diskInfo.Total_size >= sourceItemSize) && partition.Total_size >= SourceItemSize);
                        partition.IsCanExtend = !isSameDiskType;
                        partition.IsChecked = false;
                    }
                }
            }
        }
        else
        {
            foreach (DiskInfo diskPartInfoItem2 in DiskPartInfoItemCollection)
            {
                diskPartInfoItem2.IsEnabled = true;
                diskPartInfoItem2.IsSelectedCheck = false;
                foreach (PartitionInfo partition2 in diskPartInfoItem2.Partitions)
                {
                    partition2.IsEnabled = true;
                    partition2.IsCanExtend = false;
                    partition2.IsChecked = false;
                }
            }
        }
    }
}
