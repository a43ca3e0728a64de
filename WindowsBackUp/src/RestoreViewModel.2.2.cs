using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : DiskViewModel
{

    /// <summary>
    /// 下一步，数据分区选择区域选中项操做事件
    /// </summary>
    /// <param name="param"></param>
    private void ToggleDiskSelection(object param)
    {
        var backupDiskData = param as DiskInfo;//视图Model绑定数据类型
        // Checkbox changes are accepted only while the view is in the read-and-select or
        // import-select state. In any other state the click is logged and ignored, and the Next
        // button is not refreshed.
        if (RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect
            && RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            Logger.Info("DiskPartitionExpanderCeheckCommandExecute:View not readed");
            return;
        }

        //找到视图Model
        DiskInfo diskInfo = DiskPartInfoItemCollection.FirstOrDefault(item => item == backupDiskData);
        // The lookup uses reference equality, so a null or non-DiskInfo parameter finds nothing
        // and only the Next button is refreshed.
        if (diskInfo != null)
        {
            diskInfo.IsExpanded = true;
            //若父节点已勾选，子节点仍全部被取消勾选
            if (diskInfo.IsSelectedCheck == true)
            {
                // The disk checkbox cycles like this: true clears the disk and all its partitions.
                // Both false and null (partly checked) check the disk and every partition, so a
                // partly checked disk becomes fully checked rather than cleared.
                diskInfo.IsSelectedCheck = false;

                foreach (var partition in diskInfo.Partitions)
                {
                    partition.IsChecked = false;
                }
            }
            else if (diskInfo.IsSelectedCheck == false)
            {
                diskInfo.IsSelectedCheck = true;

                foreach (var partition in diskInfo.Partitions)
                {
                    partition.IsChecked = true;
                }
            }
            else if (diskInfo.IsSelectedCheck == null)
            {
                diskInfo.IsSelectedCheck = true;
                foreach (var partition in diskInfo.Partitions)
                {
                    partition.IsChecked = true;
                }
            }
        }

        UpdateDiskPartRestoreNextButton();
    }

    /// <summary>
    /// 下一步，恢复到分区,选中项状态改变事件
    /// </summary>
    /// <param name="param"></param>
    private void TogglePartitionManagerItem(object param)
    {
        var backupDiskData = param as DiskPartitionManagerItem;//视图Model绑定数据类型

        if (RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect
            && RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            Logger.Info("DiskPartitionExpanderManagerItemCheckCommandExecute:View not readed");
            return;
        }

        if (backupDiskData == null)
        {
            return;
        }

        DiskPartitionManagerItem manager = DiskPartManagerItemCollection.FirstOrDefault(item => item == backupDiskData);//找到视图Model
        if (manager != null)
        {
            // When restoring in place, only this manager's tri-state is recomputed; the enabled
            // state of other disks is not touched.
            if (IsRestoreToSitu)
            {
                // The tri-state follows the checked count. For example, 3 partitions with 2
                // checked gives null. A manager with no partitions has a count of 0 and ends up
                // false.
                var partitionsCounts = manager.PartitionManagerItems.Count();
                var checkedCounts = manager.PartitionManagerItems.Where(item => item.IsChecked == true).Count();
                //IsCheck: false:没有勾选任何子项; null:部分勾选; true:全部勾选
                if (checkedCounts == 0)
                {
                    manager.IsChecked = false;
                }
                else if (checkedCounts == partitionsCounts)
                {
                    manager.IsChecked = true;
                }
                else
                {
                    manager.IsChecked = null;
                }
            }
            else//恢复到硬盘
            {
                // Restoring to a disk allows only one source disk. As soon as any partition of
                // this disk is checked, partly or fully, every other disk and its partitions are
                // disabled. Unchecking the last partition enables them again.
                var partitionsCounts = manager.PartitionManagerItems.Count();
                var checkedCounts = manager.PartitionManagerItems.Where(item => item.IsChecked == true).Count();
                //IsCheck: false:没有勾选任何子项; null:部分勾选; true:全部勾选
                if (checkedCounts == 0)
                {
                    manager.IsChecked = false;

                    // Only the other disks are re-enabled here; the enabled state of this manager
                    // and its own partitions is left as it was.
                    foreach (var item in DiskPartManagerItemCollection)
                    {
                        if (item != manager)
                        {
                            item.IsEnabled = true;
                            foreach (PartitionItem manageritem in item.PartitionManagerItems)
                            {
                                manageritem.IsEnabled = true;
                            }
                        }
                    }

                }
                else if (checkedCounts == partitionsCounts)
                {
                    manager.IsChecked = true;
                    //其他磁盘禁用分区子项勾选
                    foreach (var item in DiskPartManagerItemCollection)
                    {
                        if (item != manager)
                        {
                            item.IsEnabled = false;
                            foreach (PartitionItem manageritem in item.PartitionManagerItems)
                            {
                                manageritem.IsEnabled = false;
                            }
                        }
                    }
                }
                else
                {
                    manager.IsChecked = null;

                    foreach (var item in DiskPartManagerItemCollection)
                    {
                        if (item != manager)
                        {
                            item.IsEnabled = false;
                            foreach (PartitionItem manageritem in item.PartitionManagerItems)
                            {
                                manageritem.IsEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        // The size is recalculated on every accepted toggle, even when the item was not found in
        // the collection.
        CalculateSourceItemSize();
        UpdateDiskPartRestoreNextButton();
        // The disk selection state is refreshed only when restoring to a disk.
        if (!IsRestoreToSitu)
        {
            UpdateDiskSelectionState();
        }
    }

    /// <summary>
    /// 下一步，目标区域选择项状态改变事件
    /// </summary>
    /// <param name="param"></param>
    private void TogglePartitionSelection(object param)
    {
        var backupPartitionData = param as PartitionInfo;//视图Model绑定数据类型

        if (RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect
            && RestoreViewProcessStateType != RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            Logger.Info("DiskPartitionExpanderCheckCommandExecute:View not readed");
            return;
        }

        // A null or non-PartitionInfo parameter skips the lookup. A partition is mapped back to
        // the disk that contains it.
        DiskInfo diskinfo = backupPartitionData == null
            ? null
            : DiskPartInfoItemCollection.FirstOrDefault(item => item.Partitions.Contains(backupPartitionData));//找到视图Model       
        if (diskinfo != null)
        {

            if (IsRestoreToSitu)
            {
                var partitionsCounts = diskinfo.Partitions.Count();
                var checkedCounts = diskinfo.Partitions.Where(item => item.IsChecked == true).Count();
                //IsCheck: false:没有勾选任何子项; null:部分勾选; true:全部勾选
                if (checkedCounts == 0)
                {
                    diskinfo.IsSelectedCheck = false;
                }
                else if (checkedCounts == partitionsCounts)
                {
                    diskinfo.IsSelectedCheck = true;
                }
                else
                {
                    diskinfo.IsSelectedCheck = null;
                }
            }
            else//恢复到硬盘
            {
                var partitionsCounts = diskinfo.Partitions.Count();
                var checkedCounts = diskinfo.Partitions.Where(item => item.IsChecked == true).Count();
                //IsCheck: false:没有勾选任何子项; null:部分勾选; true:全部勾选
                if (checkedCounts == 0)
                {
                    // When nothing is checked, every disk and partition is enabled again,
                    // including this disk.
                    diskinfo.IsSelectedCheck = false;
                    foreach (DiskInfo disk in DiskPartInfoItemCollection)
                    {
                        disk.IsEnabled = true;
                        foreach (PartitionInfo partition in disk.Partitions)
                        {
                            partition.IsEnabled = true;
                        }
                    }
                    UpdateDiskSelectionState();
                }
                else if (checkedCounts == partitionsCounts)
                {
                    // With every partition of the target disk checked, all partitions on all disks
                    // are disabled, including this disk's own. Only this disk stays enabled, so
                    // the selection can be changed only through the disk checkbox.
                    diskinfo.IsSelectedCheck = true;

                    foreach (var disk in DiskPartInfoItemCollection)
                    {
                        if (disk == diskinfo)
                        {
                            disk.IsEnabled = true;

                            foreach (var partition in disk.Partitions)
                            {
                                partition.IsEnabled = false;
                            }

                        }
                        else
                        {
                            disk.IsEnabled = false;
                            foreach (var partition in disk.Partitions)
                            {
                                partition.IsEnabled = false;
                            }
                        }
                    }


                }
                else
                {
                    // With a partial selection, the partition just toggled keeps its enabled state
                    // and every other partition and disk is disabled. For example, with partitions
                    // A, B and C, checking B leaves only B usable.
                    diskinfo.IsSelectedCheck = null;

                    foreach (var disk in DiskPartInfoItemCollection)
                    {
                        if (disk == diskinfo)
                        {
                            disk.IsEnabled = true;

                            foreach (var partition in disk.Partitions)
                            {
                                if (partition != backupPartitionData)
                                {
                                    partition.IsEnabled = false;
                                }
                            }

                        }
                        else
                        {
                            disk.IsEnabled = false;
                            foreach (var partition in disk.Partitions)
                            {
                                partition.IsEnabled = false;
                            }
                        }
                    }

                }
            }

        }
        UpdateDiskPartRestoreNextButton();
    }

    /// <summary>
    /// 校验所选源磁盘与目标磁盘后开始恢复
    /// </summary>
    private void ValidateAndRestore()
    {
        // The summary is reported before the registration check, so it is sent even when the
        // restore stops early.
        ReportDiskPartitionSummary(invokeType, DiskPartManagerItemCollection);
        if (!EnsureRegistered())
        {
            return;
        }

        Logger.Info(ExecutionGuard.GetString(249357003));
        // The path was stored when the preview was requested, so the file is checked again at
        // confirm time.
        if (string.IsNullOrWhiteSpace(backupFilePath) || !File.Exists(backupFilePath))
        {
            Logger.Info(ExecutionGuard.GetString(249356973));
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249357855)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageKind.Warning);
            return;
        }

        // The document name is set before the target checks, so it is kept even when a later check
        // rejects the restore.
        BackUpDocumentsName = Path.GetFileNameWithoutExtension(backupFilePath);
        // The first source manager with any checked partition (true or null) and the first target
        // disk that is not unchecked are used. In restore-to-disk mode the toggle rules keep each
        // side to one disk.
        DiskPartitionManagerItem sourceItem = DiskPartManagerItemCollection.Where(item => item.IsChecked != false).FirstOrDefault();
        DiskInfo targetDisk = DiskPartInfoItemCollection.Where(item => item.IsSelectedCheck != false).FirstOrDefault();
        if (sourceItem == null || targetDisk == null)
        {
            Logger.Info(ExecutionGuard.GetString(249357155));
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249357100)), LanguageManager.Translate(ExecutionGuard.GetString(249357302)), string.Empty, MessageKind.Warning);
            return;
        }

        isBootPeMode = targetDisk.Is_external;
        // This is a deferred query, so it is re-evaluated by each Any call below.
        IEnumerable<PartitionInfo> targetPartitions = targetDisk.Partitions.Where(item => item.IsChecked == true);
        // For "D:\bak\x.bak" the letter is "D". A UNC path has a root that starts with "\", so it
        // matches no partition letter.
        string driveLetter = Path.GetPathRoot(backupFilePath).Substring(0, 1);
        //备份文件位于目标分区
        if (targetPartitions.Any(item => string.Equals(item.Letter, driveLetter, StringComparison.OrdinalIgnoreCase)))
        {
            // The target partition may not hold the backup file, because restoring onto it would
            // overwrite the file being read.
            Logger.Info(ExecutionGuard.GetString(249357277));
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249358149)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageKind.Warning);
            return;
        }

        // Checks run in this order: backup location, then system partition, then boot partition.
        // The first match shows its own warning and stops.
        if (targetPartitions.Any(item => item.Is_system))
        {
            Logger.Info(ExecutionGuard.GetString(249357225));
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249358320)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageKind.Warning);
            return;
        }

        if (targetPartitions.Any(item => item.Is_boot))
        {
            Logger.Info(ExecutionGuard.GetString(249363573));
            DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.GetString(249358238)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageKind.Warning);
            return;
        }

        bool confirmed;
        // A partition table type that differs from the target's only changes the confirmation
        // text. Title and button strings are the same in both cases.
        if (sourceItem.DptType != targetDisk.Dpt_type)
        {
            confirmed = DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249363524)), LanguageManager.Translate(ExecutionGuard.GetString(249363464)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageKind.Warning);
        }
        else
        {
            confirmed = DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249363689)), LanguageManager.Translate(ExecutionGuard.GetString(249363464)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageKind.Warning);
        }

        if (!confirmed)
        {
            // Both answers are reported under DiskRestoreConfirm with different values. Declining
            // sends nothing.
            AppInfo.SendReport(TrackingEvent.Restore, PageEvent.DiskRestoreConfirm, ExecutionGuard.GetString(249363702));
            return;
        }

        AppInfo.SendReport(TrackingEvent.Restore, PageEvent.DiskRestoreConfirm, ExecutionGuard.GetString(249363626));
        SendDiskRestoreRequest(sourceItem, targetDisk, backupFilePath);
    }

    /// <summary>
    /// 确认后向服务发送磁盘恢复控制请求
    /// </summary>
    private void SendDiskRestoreRequest()
    {
        // The request is sent only after a second confirmation; declining returns without sending.
        if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249357782)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageKind.Warning))
        {
            return;
        }

        // Request 3 is sent with the Cancel control and no payload: Data is null and Data_size is
        // 0.
        var request = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>();
        request.Request_cmd = 3;
        request.Control_cmd = ControlCommand.Cancel;
        request.Module_id = TaskKind.BackUpAndRestore;
        request.Has_data = true;
        request.Data_size = 0L;
        request.Data = null;
        // The send is fire-and-forget on the thread pool. Exceptions from SendCommand are not
        // observed here.
        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded(request));
    }

    private void RefreshRestoreSelection()
    {
        BeginDiskRestoreAsync();
    }

    /// <summary>
    /// 请求预览备份文件类型
    /// </summary>
    /// <param name="filePath"></param>
    private void RequestBackupFilePreview(string filePath)
    {
        var sendInfo = new BackupFileTypePreviewSendInfo();
        sendInfo.Backup_file_path = filePath;
        string json = SerializableHelper.SerializeJsonCaseName(sendInfo);

        var request = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>();
        request.Request_cmd = 20;
        request.Control_cmd = ControlCommand.Start;
        request.Module_id = TaskKind.BackUpAndRestore;
        request.Has_data = true;
        // Data_size counts the JSON bytes in Encoding.Default, the system ANSI code page, not
        // UTF-8. Non-ASCII characters in the path can therefore count differently from their UTF-8
        // length.
        request.Data_size = Encoding.Default.GetByteCount(json);
        request.Data = sendInfo;

        isDiskPartRestoreStarted = false;
        // The path is stored here and later used by the disk preview requests and by
        // ValidateAndRestore.
        backupFilePath = filePath;
        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded(request));
        // The timer starts right after queuing the send, with a smaller value than the 20000 used
        // by the disk previews.
        StartTimer(10000);
    }

    /// <summary>
    /// 请求预览备份文件中的磁盘
    /// </summary>
    private void RequestDiskPreview()
    {
        Logger.Info(ExecutionGuard.GetString(249363904) + backupFilePath);
        var sendInfo = new DiskPreviewPipeMsgSendInfo();
        sendInfo.Backup_file_path = backupFilePath;
        string json = SerializableHelper.SerializeJsonCaseName(sendInfo);

        var request = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>();
        request.Request_cmd = 10;
        request.Control_cmd = ControlCommand.Start;
        request.Module_id = TaskKind.BackUpAndRestore;
        request.Has_data = true;
        request.Data_size = Encoding.Default.GetByteCount(json);
        request.Data = sendInfo;

        isDiskPartRestoreStarted = false;
        // This send is synchronous, unlike the file type preview. The timer starts only after
        // SendCommand returns.
        SharedMemoryPipeClient.GetInstance().SendSucceeded(request);
        StartTimer(20000);
    }

    /// <summary>
    /// 请求备份文件中磁盘的概要信息
    /// </summary>
    private void RequestDiskPreviewSummary()
    {
        Logger.Info(ExecutionGuard.GetString(249326365) + backupFilePath);
        var sendInfo = new DiskPreviewPipeMsgSendInfo();
        sendInfo.Backup_file_path = backupFilePath;
        string json = SerializableHelper.SerializeJsonCaseName(sendInfo);

        var request = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>();
        // Same payload as the disk preview; only Request_cmd differs.
        request.Request_cmd = 2;
        request.Control_cmd = ControlCommand.Start;
        request.Module_id = TaskKind.BackUpAndRestore;
        request.Has_data = true;
        request.Data_size = Encoding.Default.GetByteCount(json);
        request.Data = sendInfo;

        isDiskPartRestoreStarted = false;
        SharedMemoryPipeClient.GetInstance().SendSucceeded(request);
        StartTimer(20000);
    }

    /// <summary>
    /// 按页面调用参数初始化恢复流程
    /// </summary>
    /// <param name="parameter"></param>
    public void InitializeRestore(RestorePageParameter parameter)
    {
        Logger.Info(ExecutionGuard.GetString(249363866));
        // The state is set to loading first, so the toggle handlers ignore input until backup data
        // has been read.
        RestoreViewProcessStateType = RestoreViewProcessType.BackUpIsNull;
        RestoreSelectStateViewType = DataSelectionPage.BackUpDataLoading;
        // Only messages sent with the BackUpAndRestore token reach HandlePipeError. The final true
        // also delivers messages of derived types.
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, TaskKind.BackUpAndRestore, HandlePipeError, true);
        // Stored before the switch so the closing report uses it.
        invokeType = parameter.InvokeType;

        switch (parameter.CurrentBackupTaskType)
        {
            // None leaves CurrentTaskBackupType at its previous value.
            case CanNoneBackupType.None:
                Logger.Info(ExecutionGuard.GetString(249363845));
                break;
            case CanNoneBackupType.DiskPart:
                CurrentTaskBackupType = BackupType.Disk;
                break;
            case CanNoneBackupType.Files:
                CurrentTaskBackupType = BackupType.Files;
                break;
            case CanNoneBackupType.System:
                CurrentTaskBackupType = BackupType.System;
                break;
        }

        switch (parameter.InvokeType)
        {
            case SystemRestoreInvokeType.HomePageInvoke:
            case SystemRestoreInvokeType.TaskListInvoke:
            case SystemRestoreInvokeType.BackupManageInvoke:
                LoadBackupByTask(parameter.InvokeType, parameter.Task_ID, parameter.Archive_ID);
                break;
            case SystemRestoreInvokeType.ImportInvoke:
                LoadImportedBackup(parameter.InvokeParameter);
                break;
            // Other invoke types load nothing, so the view stays in the loading state.
            default:
                Logger.Info(ExecutionGuard.GetString(249364062));
                break;
        }

        // This is reported for every invoke type, including the ones that loaded nothing.
        ReportRestoreInvoke(invokeType, CurrentTaskBackupType);
    }

    /// <summary>
    /// 重置恢复页面状态
    /// </summary>
    public void ResetRestoreState()
    {
        Logger.Info(ExecutionGuard.GetString(249362540));
        hasSentInvoke = true;
        backupFilePath = string.Empty;
        previewDiskInfo = null;
        selectedDisk = null;
        isPartitionPreviewMode = false;
        isDiskPartRestoreStarted = false;
        isBackupCancelled = false;
        diskRestoreSendInfo = null;
        systemDiskRestoreData = null;
        pendingByteCount = 0L;
        backupSourceText = string.Empty;
        RestoreViewProcessStateType = RestoreViewProcessType.BackUpIsNull;
        RestoreSelectStateViewType = DataSelectionPage.BackUpDataLoading;
        IsImportRestoreProccess = false;
        IsNotEnableRestoreToSitu = false;
        SysDiskIsDynamic = false;
        IsNotBackupParsing = false;
        IsEnabledNextStepBtn = true;
        DiskPartRestoreNextBtnIsEnabled = false;
        // Collections are replaced with new instances rather than cleared. Anything holding the
        // old instances keeps their contents.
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
        RestoreProgressValue = 0d;
        CancelRestoreBtnIsEnabled = true;
        RestoreErrorCode = ErrorCode.None;
        // The shared scan service flag is cleared as part of the reset.
        PipeClient.GetInstance().IsExcuting = false;
        Logger.Info(ExecutionGuard.GetString(249362499));
    }

    /// <summary>
    /// 按备份记录ID获取备份成功记录
    /// </summary>
    /// <param name="documentId"></param>
    /// <returns></returns>
    public List<SuccessDocument> LoadSuccessDocuments(long documentId)
    {
        List<SuccessDocument> documents = new List<SuccessDocument>();
        // This blocks on the async call. ConfigureAwait(false) lets the continuation run without
        // the calling thread, so waiting from the UI thread does not deadlock. The list always has
        // one element, even if the lookup returns null.
        SuccessDocument document = BackupDataAccessHelper.Instance.GetSpecifiedSuccessDocumentsByDocumentIdAsync(documentId).ConfigureAwait(false).GetAwaiter().GetResult();
        documents.Add(document);
        return documents;
    }

    /// <summary>
    /// 按任务ID获取备份成功记录
    /// </summary>
    /// <param name="taskId"></param>
    /// <returns></returns>
    public List<SuccessDocument> LoadSuccessDocumentsSync(long taskId)
    {
        // Same blocking pattern; the caller's thread waits until the query completes.
        return BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
    }
}
