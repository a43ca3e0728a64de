/*
 * Drives the restore screen's disk and partition selection and the requests it sends to the
 * background service. Click handlers for the source tree (DiskPartManagerItemCollection) and the
 * target tree (DiskPartInfoItemCollection) keep each disk's tri-state check in step with its
 * partitions. When not restoring in place, they also disable other disks so that a choice stays on
 * one disk, and every handler ends by refreshing the Next button. ValidateAndStartRestore reads
 * both selections and the shared backUpFilePath field, runs its checks and a confirmation, then
 * calls DiskPartBeginRestore. Each pipe request method wraps a payload in a
 * BaseLibCommunicationSendInfo envelope, and LoadBackupFilePreview is the one that stores
 * backUpFilePath for the later steps. Initialize registers for pipe replies before it picks how to
 * load the restore source.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Helper;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : ViewModelBase2
{
    #region 接口处理

    //刷新磁盘信息
    private void RefreshDiskList()
    {
        // The message value and the token are both MsgType.RefreshDisk, so only recipients
        // registered under that token receive it.
        Messenger.Default.Send<MsgType>(MsgType.RefreshDisk, MsgType.RefreshDisk);
    }

    /// <summary>
    /// 当选择显示区域视图中任一分区文件的复选框
    /// </summary>
    private void ToggleDiskPartManagerItemCheck(object selected)
    {
        // Selection changes are accepted only in the read-and-select and import-select states. In
        // any other process state the click is logged and ignored, so the checks cannot change.
        if (RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect ||
            RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            DiskPartitionManagerItem item = selected as DiskPartitionManagerItem;

            // The lookup is by reference. An object that is not a DiskPartitionManagerItem, or is
            // not in the collection, leaves diskOne null, and only the Next button refresh below
            // runs.
            var diskOne = DiskPartManagerItemCollection.FirstOrDefault(x => x == item);

            if (diskOne != null)
            {
                diskOne.IsExpanded = true;

                // This cycles the disk's three-state check: checked becomes unchecked, while
                // unchecked or indeterminate (null) becomes checked. Every partition is set to
                // match the disk. Unlike RefreshDiskPartManagerSelection, this does not change
                // which disks are enabled or update the source size.
                if (diskOne.IsChecked == true)
                {
                    diskOne.IsChecked = false;
                    foreach (var d in diskOne.PartitionManagerItems)
                    {
                        d.IsChecked = false;
                    }
                }
                else if (diskOne.IsChecked == false)
                {
                    diskOne.IsChecked = true;
                    foreach (var d in diskOne.PartitionManagerItems)
                    {
                        d.IsChecked = true;
                    }
                }
                else if (diskOne.IsChecked == null)
                {
                    diskOne.IsChecked = true;
                    foreach (var d in diskOne.PartitionManagerItems)
                    {
                        d.IsChecked = true;
                    }
                }
            }

            // This runs even when no disk matched, so the Next button always reflects the current
            // checks.
            UpdateDiskPartNextButton();
        }
        else
        {
            Logger.Info(StringResources.Get(1380031381));
            return;
        }
    }


    /// <summary>
    /// 单选选中DiskPart展示页面的磁盘ITEM
    /// </summary>
    private void ToggleDiskInfoCheck(object selected)
    {
        // The same state guard as the source-tree handler, here applied to the target disks in
        // DiskPartInfoItemCollection, which use IsSelectedCheck instead of IsChecked.
        if (RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect ||
           RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            DiskInfo item = selected as DiskInfo;

            var diskOne = DiskPartInfoItemCollection.FirstOrDefault(x => x == item);

            if (diskOne != null)
            {
                diskOne.IsExpanded = true;
                // This uses the same cycle as the source tree: checked clears the disk and all its
                // Partitions, and unchecked or null checks them all.
                if (diskOne.IsSelectedCheck == true)
                {
                    diskOne.IsSelectedCheck = false;
                    foreach (var d in diskOne.Partitions)
                    {
                        d.IsChecked = false;
                    }
                }
                else if (diskOne.IsSelectedCheck == false)
                {
                    diskOne.IsSelectedCheck = true;
                    foreach (var d in diskOne.Partitions)
                    {
                        d.IsChecked = true;
                    }
                }
                else if (diskOne.IsSelectedCheck == null)
                {
                    diskOne.IsSelectedCheck = true;
                    foreach (var d in diskOne.Partitions)
                    {
                        d.IsChecked = true;
                    }
                }
            }

            UpdateDiskPartNextButton();
        }
        else
        {
            Logger.Info(StringResources.Get(1380031397));
            return;
        }
    }


    /// <summary>
    /// Runs after a source partition's check has changed. It recomputes the owning disk's tri-state
    /// from its partitions and, outside in-place restore, confines the selection to that one disk.
    /// </summary>
    private void RefreshDiskPartManagerSelection(object selected)
    {
        if (RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect ||
            RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            DiskPartitionManagerItem item = selected as DiskPartitionManagerItem;

            // Unlike the toggle handlers, a null or wrong-typed selection returns at once, and
            // nothing is refreshed.
            if (item == null)
            {
                return;
            }

            var diskOne = DiskPartManagerItemCollection.FirstOrDefault(x => x == item);

            if (diskOne != null)
            {
                // In-place restore only derives the disk's tri-state. Other disks stay enabled, so
                // partitions from several disks may be checked.
                if (IsRestoreToSitu)
                {
                    //是否当前磁盘下所有的分区都没有被选择
                    int allItemCount = diskOne.PartitionManagerItems.Count;
                    // Example: with 4 partitions and 2 checked the disk becomes null
                    // (indeterminate). With 4 of 4 checked it becomes true. A disk with no
                    // partitions has a count of 0 and falls into the first branch, so it becomes
                    // false.
                    int selectedPartitionCount = diskOne.PartitionManagerItems.Where(x => x.IsChecked == true).Count();
                    if (selectedPartitionCount == 0)
                    {
                        //如果是，则当前磁盘并没有被选中
                        diskOne.IsChecked = false;
                    }
                    else if (selectedPartitionCount == allItemCount)
                    {
                        //是否当前磁盘下所有的分区都被选择
                        //如果是，则当前磁盘被完全选中
                        diskOne.IsChecked = true;
                    }
                    else
                    {
                        diskOne.IsChecked = null;
                    }
                }
                else
                {
                    int allItemCount = diskOne.PartitionManagerItems.Count;
                    int selectedPartitionCount = diskOne.PartitionManagerItems.Where(x => x.IsChecked == true).Count();
                    // When nothing on this disk is checked any more, every other disk and its
                    // partitions are re-enabled, which releases the one-disk lock.
                    if (selectedPartitionCount == 0)
                    {
                        diskOne.IsChecked = false;
                        foreach (var itemDisk in DiskPartManagerItemCollection)
                        {
                            if (itemDisk != diskOne)
                            {
                                itemDisk.IsEnabled = true;

                                foreach (var itemPM in itemDisk.PartitionManagerItems)
                                {
                                    itemPM.IsEnabled = true;
                                }
                            }
                        }
                    }
                    else if (selectedPartitionCount == allItemCount)
                    {
                        // Once any partition is checked (fully here, partly in the else branch
                        // below), every other disk and all its partitions are disabled. This disk
                        // itself stays enabled.
                        diskOne.IsChecked = true;
                        foreach (var itemDisk in DiskPartManagerItemCollection)
                        {
                            if (itemDisk != diskOne)
                            {
                                itemDisk.IsEnabled = false;

                                foreach (var itemPM in itemDisk.PartitionManagerItems)
                                {
                                    itemPM.IsEnabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        diskOne.IsChecked = null;
                        foreach (var itemDisk in DiskPartManagerItemCollection)
                        {
                            if (itemDisk != diskOne)
                            {
                                itemDisk.IsEnabled = false;

                                foreach (var itemPM in itemDisk.PartitionManagerItems)
                                {
                                    itemPM.IsEnabled = false;
                                }
                            }
                        }
                    }

                }
            }

            // The source size and the Next button are refreshed after the tri-state and enabled
            // flags are final, so both see the new selection.
            UpdateSourceItemSize();
            UpdateDiskPartNextButton();


            // UpdateDiskSelectionState is called only outside in-place restore, the only mode in
            // which this method changes enabled flags.
            if (IsRestoreToSitu == false)
            {
                UpdateDiskSelectionState();
            }
        }
        else
        {
            Logger.Info(StringResources.Get(1380031349));
            return;
        }
    }


    /// <summary>
    /// 单选选中DiskPart展示页面的磁盘ITEM
    /// </summary>
    private void OnPartitionInfoSelected(object selected)
    {
        // Target-tree counterpart of RefreshDiskPartManagerSelection. It derives the tri-state of
        // the disk that holds the clicked PartitionInfo, and outside in-place restore it limits
        // which partitions remain clickable.
        if (RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect ||
           RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect)
        {
            PartitionInfo item = selected as PartitionInfo;

            // The owning disk is found by searching every disk's Partitions for the clicked item.
            // If the item is in none of them, only the Next button refresh runs.
            var partitionOne = DiskPartInfoItemCollection.FirstOrDefault(x => x.Partitions.Contains(item));

            if (partitionOne != null)
            {

                if (IsRestoreToSitu)
                {
                    //是否当前磁盘下所有的分区都没有被选择
                    int allItemCount = partitionOne.Partitions.Count;
                    int selectedPartitionCount = partitionOne.Partitions.Where(x => x.IsChecked == true).Count();
                    if (selectedPartitionCount == 0)
                    {
                        //如果是，则当前磁盘并没有被选中
                        partitionOne.IsSelectedCheck = false;
                    }
                    else if (selectedPartitionCount == allItemCount)
                    {
                        //是否当前磁盘下所有的分区都被选择
                        //如果是，则当前磁盘被完全选中
                        partitionOne.IsSelectedCheck = true;
                    }
                    else
                    {
                        partitionOne.IsSelectedCheck = null;
                    }
                }
                else
                {
                    int allItemCount = partitionOne.Partitions.Count;
                    int selectedPartitionCount = partitionOne.Partitions.Where(x => x.IsChecked == true).Count();
                    // With nothing left checked, every disk and partition, this disk included, is
                    // re-enabled. UpdateDiskSelectionState then runs. That call is made only in
                    // this branch.
                    if (selectedPartitionCount == 0)
                    {
                        partitionOne.IsSelectedCheck = false;
                        foreach (var itemDisk in DiskPartInfoItemCollection)
                        {
                            itemDisk.IsEnabled = true;

                            foreach (var itemPM in itemDisk.Partitions)
                            {
                                itemPM.IsEnabled = true;
                            }
                        }

                        UpdateDiskSelectionState();
                    }
                    else if (selectedPartitionCount == allItemCount)
                    {
                        // All partitions checked: the disk stays enabled so it can still be
                        // toggled as a whole, but its partitions and every other disk are
                        // disabled.
                        partitionOne.IsSelectedCheck = true;
                        foreach (var itemDisk in DiskPartInfoItemCollection)
                        {
                            if (itemDisk == partitionOne)
                            {
                                itemDisk.IsEnabled = true;
                                foreach (var itemPM in itemDisk.Partitions)
                                {
                                    itemPM.IsEnabled = false;
                                }
                            }
                            else
                            {
                                itemDisk.IsEnabled = false;

                                foreach (var itemPM in itemDisk.Partitions)
                                {
                                    itemPM.IsEnabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Partly checked: every partition except the one just clicked is disabled,
                        // so the user can only undo that click. Example: on a disk with partitions
                        // A, B and C, checking B gives 1 of 3, so the disk becomes null and A and
                        // C are disabled. Unchecking B gives 0, and the branch above re-enables
                        // everything.
                        partitionOne.IsSelectedCheck = null;
                        foreach (var itemDisk in DiskPartInfoItemCollection)
                        {
                            if (itemDisk == partitionOne)
                            {
                                itemDisk.IsEnabled = true;
                                foreach (var itemPM in itemDisk.Partitions)
                                {
                                    if (itemPM != item)
                                    {
                                        itemPM.IsEnabled = false;
                                    }
                                }
                            }
                            else
                            {
                                itemDisk.IsEnabled = false;
                                foreach (var itemPM in itemDisk.Partitions)
                                {
                                    itemPM.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
            }

            UpdateDiskPartNextButton();
        }
        else
        {
            Logger.Info(StringResources.Get(1380031247));
            return;
        }
    }

    private void ValidateAndStartRestore()
    {
        // The partition selection is reported before the registration check, so it is recorded
        // even when EnsureRegistered fails and nothing else runs.
        ReportPartitionSelection(invokeType, DiskPartManagerItemCollection);

        if (EnsureRegistered())
        {
            #region 获取对应字符路径

            Logger.Info(StringResources.Get(1380031681));

            // A blank path or a file that no longer exists stops the restore with a warning before
            // any selection is examined.
            if (String.IsNullOrWhiteSpace(backUpFilePath) || !File.Exists(backUpFilePath))
            {
                Logger.Info(StringResources.Get(1380031715));
                DialogService.ShowAsyncMessage(Localizer.Get(StringResources.Get(1380030317)), Localizer.Get(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }

            // Example: a backUpFilePath of D:\Images\sys.img gives BackUpDocumentsName "sys".
            this.BackUpDocumentsName = System.IO.Path.GetFileNameWithoutExtension(backUpFilePath);

            #endregion

            #region 通过映射来填充界面

            // Only a disk whose check is exactly true counts. A partly checked (null) source or
            // target disk is treated as no selection and triggers the warning below. The first
            // match in each collection is used.
            var targetDBitem = this.DiskPartManagerItemCollection.Where(x => x.IsChecked == true).FirstOrDefault();

            var targetItem = this.DiskPartInfoItemCollection.Where(x => x.IsSelectedCheck == true).FirstOrDefault();

            if (targetDBitem == null || targetItem == null)
            {
                Logger.Info(StringResources.Get(1380031657));
                DialogService.ShowAsyncMessage(Localizer.Get(StringResources.Get(1380031586)), Localizer.Get(StringResources.Get(1380031540)), string.Empty, MessageLevel.Warning);
                return;
            }
            // The target's external flag is stored in a field before the checks below, so it is
            // set even if a check later aborts.
            isExternalDisk = targetItem.Is_external;
            //判断是不是特别的分区被选择了
            var specialPartition = targetItem.Partitions.Where(x => x.IsChecked == true);

            // Example: the root of D:\Images\sys.img is "D:\", and its first character "D" is
            // compared case-insensitively with each checked target partition's Drive. A match
            // aborts, because the restore would write over the partition that holds the backup
            // file.
            string driveLetter = Path.GetPathRoot(backUpFilePath).Substring(0, 1);

            if (specialPartition.Any(x => string.Equals(x.Drive, driveLetter, StringComparison.OrdinalIgnoreCase)))
            {
                Logger.Info(StringResources.Get(1380031530));
                DialogService.ShowAsyncMessage(Localizer.Get(StringResources.Get(1380030539)), Localizer.Get(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }
            // Drtype holds the numeric drive type as a string, so each DriverType value is cast to
            // int and formatted before comparing. Checked CD-ROM, removable and network partitions
            // each stop the restore with their own warning.
            if (specialPartition.Any(x => x.Drtype == ((int)DriverType.CDRom).ToString()))
            {
                Logger.Info(StringResources.Get(1380031998));
                DialogService.ShowAsyncMessage(Localizer.Get(StringResources.Get(1380030526)), Localizer.Get(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }
            if (specialPartition.Any(x => x.Drtype == ((int)DriverType.Removable).ToString() || x.Drtype == ((int)DriverType.Network).ToString()))
            {
                Logger.Info(StringResources.Get(1380031922));
                DialogService.ShowAsyncMessage(Localizer.Get(StringResources.Get(1380030956)), Localizer.Get(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                return;
            }
            // When the source and target partition-table types differ, a confirmation with a
            // different message is shown. Both paths still require the user to confirm, and a
            // refusal logs the same cancel event and returns.
            if (targetDBitem.DptType != targetItem.Dpt_type)
            {
                if (!DialogService.ShowConfirmDialog(
    Localizer.Get(StringResources.Get(1380031809)),
    Localizer.Get(StringResources.Get(1380031540)),
    Localizer.Get(StringResources.Get(1379993552)),
    MessageLevel.Warning))
                {
                    AppLogger2.LogEvent(UsageEventType.SystemRestore, UiEventType.StartRestoreClick, StringResources.Get(1380031773));
                    return;
                }
            }
            else
            {
                if (!DialogService.ShowConfirmDialog(Localizer.Get(StringResources.Get(1380031752)), Localizer.Get(StringResources.Get(1380031540)), Localizer.Get(StringResources.Get(1379993552)), MessageLevel.Warning))
                {
                    AppLogger2.LogEvent(UsageEventType.SystemRestore, UiEventType.StartRestoreClick, StringResources.Get(1380031773));
                    return;
                }
            }
            // The start event is logged only after confirmation, just before the restore is handed
            // the chosen source disk, target disk and backup path.
            AppLogger2.LogEvent(UsageEventType.SystemRestore, UiEventType.StartRestoreClick, StringResources.Get(1380023432));
            DiskPartBeginRestore(targetDBitem, targetItem, backUpFilePath);

            #endregion
        }
    }

    #endregion

    #region 通讯事件 - 传入参数

    private void RequestStopRestore()
    {

        // Nothing is sent unless the user confirms the stop prompt.
        if (DialogService.ShowConfirmDialog(Localizer.Get(StringResources.Get(1380030420)), Localizer.Get(StringResources.Get(1379994538)), Localizer.Get(StringResources.Get(1379993552)), MessageLevel.Warning))
        {
            // The stop envelope uses command 3 with ControlCommand.Cancel and carries no payload
            // object.
            BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> x = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>();
            x.Request_cmd = 3;
            x.Control_cmd = ControlCommand.Cancel;
            x.Module_id = BackupScenario.BackUpAndRestore;
            x.Has_data = true;
            x.Data_size = 0;
            x.Data = null;

            //发送结束
            Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(x));
        }

    }

    private void ReloadRestoreState()
    {
        if (!EnsureRegistered())
        {
            return;
        }
        DiskPartBeginRestore();
    }

    /// <summary>
    /// 根据备份文件路径获取备份文件中记录的内容
    /// </summary>
    /// <param name="path"></param>
    private void LoadBackupFilePreview(string path)
    {
        BackupFileTypePreviewSendInfo previewInfo = new BackupFileTypePreviewSendInfo();
        previewInfo.Backup_file_path = path;
        // The JSON string a1 is built only to measure its byte count in the system default code
        // page for Data_size. The envelope's Data holds the payload object itself.
        string a1 = SerializableHelper.SerializeJsonCaseName(previewInfo);

        BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> x = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>();
        x.Request_cmd = 20;
        x.Control_cmd = ControlCommand.Start;
        x.Module_id = BackupScenario.BackUpAndRestore;
        x.Has_data = true;
        x.Data_size = Encoding.Default.GetByteCount(a1);
        x.Data = previewInfo;

        // backUpFilePath is stored here before the request goes out. RequestDiskPreviewDetails,
        // RequestDiskFileList and ValidateAndStartRestore all read this field, so this method must
        // run before any of them.
        isImportPending = false;
        backUpFilePath = path;
        // This send runs on a thread-pool task, while the two disk requests below send on the
        // calling thread. OnEnter receives 10000 here and 20000 in those requests.
        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded<BackupFileTypePreviewSendInfo>(x));
        OnEnter(10000);
    }

    /// <summary>
    /// Asks the service for the disk preview of the file last stored in backUpFilePath. The
    /// envelope is built the same way as in LoadBackupFilePreview but with command 10.
    /// </summary>
    private void RequestDiskPreviewDetails()
    {
        Logger.Info(StringResources.Get(1380032042) + backUpFilePath);

        DiskPreviewPipeMsgSendInfo previewInfo = new DiskPreviewPipeMsgSendInfo();
        previewInfo.Backup_file_path = backUpFilePath;
        string a1 = SerializableHelper.SerializeJsonCaseName(previewInfo);

        BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo> x = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>();
        x.Request_cmd = 10;
        x.Control_cmd = ControlCommand.Start;
        x.Module_id = BackupScenario.BackUpAndRestore;
        x.Has_data = true;
        x.Data_size = Encoding.Default.GetByteCount(a1);
        x.Data = previewInfo;

        isImportPending = false;
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskPreviewPipeMsgSendInfo>(x);
        OnEnter(20000);
    }

    /// <summary>
    /// Same request shape as RequestDiskPreviewDetails with command 2. It differs from that method
    /// only in the command and the log message.
    /// </summary>
    private void RequestDiskFileList()
    {
        Logger.Info(StringResources.Get(1379993749) + backUpFilePath);

        DiskPreviewPipeMsgSendInfo previewInfo = new DiskPreviewPipeMsgSendInfo();
        previewInfo.Backup_file_path = backUpFilePath;
        string a1 = SerializableHelper.SerializeJsonCaseName(previewInfo);

        BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo> x = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>();
        x.Request_cmd = 2;
        x.Control_cmd = ControlCommand.Start;
        x.Module_id = BackupScenario.BackUpAndRestore;
        x.Has_data = true;
        x.Data_size = Encoding.Default.GetByteCount(a1);
        x.Data = previewInfo;

        isImportPending = false;
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskPreviewPipeMsgSendInfo>(x);
        OnEnter(20000);
    }

    #endregion

    public void Initialize(RestorePageParameter parameter)
    {
        Logger.Info(StringResources.Get(1380032460));
        // The view starts in the empty-backup, data-loading state until a reply or a load below
        // changes it.
        RestoreViewProcessStateType = RestoreViewProcessType.BackUpIsNull;
        RestoreSelectStateViewType = DataLoadingState.BackUpDataLoading;
        // Pipe replies are subscribed under the BackUpAndRestore token before any request can be
        // sent by the loads below, so no reply arrives unhandled.
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, HandlePipeMessage, true);
        invokeType = parameter.InvokeType;

        // This maps the page parameter's backup type onto CurrentTaskBackupType. For None, or a
        // value not listed, the existing value is kept, and None is also logged.
        switch (parameter.CurrentBackupTaskType)
        {
            case CanNoneBackupType.None:
                Logger.Info(StringResources.Get(1380032487));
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
            default:
                break;
        }

        // The report runs after the mapping, so it uses the type chosen by the switch above, or
        // the existing value when the switch left it unchanged.
        ReportInvokeByBackupType(invokeType, CurrentTaskBackupType);

        // Main-page, task and archive invocations all load from a task ID and an archive ID.
        // An import loads from InvokeParameter. Any other invoke type is only logged, and no
        // source is loaded.
        switch (parameter.InvokeType)
        {
            case SystemRestoreInvokeType.NullValueInvoke:
            case SystemRestoreInvokeType.BackupTaskInvoke:
            case SystemRestoreInvokeType.BackupArchiveInvoke:
                LoadRestoreSource(parameter.InvokeType, parameter.Task_ID, parameter.Archive_ID);
                return;
            case SystemRestoreInvokeType.ImportInvoke:
                LoadImportedBackup(parameter.InvokeParameter);
                return;
            default:
                Logger.Info(StringResources.Get(1380032392));
                break;
        }
    }

    /// <summary>
    /// Page entry (MainViewModel passes the page parameter). Only a RestorePageParameter starts
    /// Initialize. A null or other parameter leaves whatever restore state the fields already hold.
    /// </summary>
    public override void OnLoaded(object param)
    {
        base.OnLoaded(param);
        // Cleared on every load, before the parameter is checked.
        isReturningToMain = false;
        if (param is RestorePageParameter restoreViewParams)
        {
            Initialize(restoreViewParams);
        }
    }

    /// <summary>
    /// UpdateDisk (the archive selection, MainViewModel's rescan after RefreshDisk, the end of a
    /// restore): the target disk list is rebuilt from the scanned disks, and in the archive selection
    /// an archive other than the previewed one is previewed, so backUpFilePath follows the choice.
    /// </summary>
    protected override void UpdateDiskAndPartAsync()
    {
        base.UpdateDiskAndPartAsync();
        ReloadTargetDisks();
        UpdateDiskPartNextButton();
        SuccessDocument document = BackupSuccessDocuments.FirstOrDefault(IsSelectedArchive);
        if (!IsImportRestoreProccess && RestoreViewProcessStateType == GetSelectState() && document != null && document.FilePath != backUpFilePath)
        {
            BackUpDocumentsName = document.Name;
            RestoreSelectStateViewType = DataLoadingState.BackUpDataLoading;
            LoadBackupFilePreview(document.FilePath);
        }
    }

    /// <summary>
    /// The page's unload command (DiskViewModel.ExecutePageUnLoaded) runs the unload hooks below.
    /// </summary>
    protected override void OnPageUnloaded()
    {
        OnUnloaded();
    }

    protected override void OnPageUnloading()
    {
        // Unregisters from the BackUpAndRestore channel before the state reset and before the base
        // unload runs.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
        ResetRestoreState();
        base.OnPageUnloading();
    }

    /// <summary>
    /// Interval of the service check armed by OnEnter, in milliseconds.
    /// </summary>
    private int serviceCheckInterval;

    /// <summary>
    /// Arms the service check after a request is sent: 10000 ms after the file type preview, 20000
    /// ms after the disk requests and the restore request.
    /// </summary>
    private void OnEnter(int interval)
    {
        serviceCheckInterval = interval;
        StartTimer(interval);
    }

    /// <summary>
    /// The reply to the request has arrived (UpdateRestoreResult): the check armed by OnEnter ends,
    /// so a later exit of the service does not send the restore again.
    /// </summary>
    private void OnReplyArrived()
    {
        serviceCheckInterval = 0;
        CloseTimer();
    }

    /// <summary>
    /// Until the reply arrives, while the service runs the check is armed again with the same
    /// interval; once it has stopped, OnDiskRefreshed runs.
    /// </summary>
    protected override void OnTimeout()
    {
        if (serviceCheckInterval == 0)
        {
            return;
        }
        if (SharedMemoryPipeClient.GetInstance().IsServiceRunning())
        {
            StartTimer(serviceCheckInterval);
            return;
        }
        OnDiskRefreshed();
    }

    /// <summary>
    /// Runs when the service has stopped during the page (from OnTimeout, or from
    /// DiskViewModel.RefreshDiskInfo). Unless a disk-part restore has started, this is reported as a
    /// failed restore.
    /// </summary>
    protected override void OnDiskRefreshed()
    {
        // The timeout stops on both paths, including when a started disk-part restore goes on to
        // resume.
        CloseTimer();
        Logger.Info(string.Format(ExecutionGuard.aup(249357477), isImportPending));
        // For the resume path to be taken, the restore request must already have been sent
        // (isImportPending) when the refresh arrives; otherwise the restore is marked failed.
        if (isImportPending)
        {
            DiskPartRunRestore();
            return;
        }
        ReportSelectedBackup(ExecutionGuard.aup(249326128), ExecutionGuard.aup(249318226));
        // The setter raises only on change, and this code is also the field's starting value. So
        // bindings see no change unless another code was set first.
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        // A Files backup only logs here, and its process state stays as it was.
        switch (CurrentTaskBackupType)
        {
            case BackupType.Disk:
                RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                break;
            case BackupType.Files:
                Logger.Info(ExecutionGuard.aup(249357689));
                break;
            case BackupType.System:
                RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
                break;
        }
    }

    #region 命令 - 还原来源

    /// <summary>
    /// The selection view of the current backup type: ImportDataSelect for an imported file,
    /// ReadAndSelect for saved archives.
    /// </summary>
    private RestoreViewProcessType GetSelectState()
    {
        if (CurrentTaskBackupType == BackupType.Disk)
        {
            return IsImportRestoreProccess ? RestoreViewProcessType.DiskPartRestoreProcessImportDataSelect : RestoreViewProcessType.DiskPartRestoreProcessReadAndSelect;
        }
        return IsImportRestoreProccess ? RestoreViewProcessType.SystemRestoreProcessImportDataSelect : RestoreViewProcessType.SystemRestoreProcessReadAndSelect;
    }

    /// <summary>
    /// Loads the task's saved archives (or only the given archive when the task has none), enables
    /// those whose file still exists and selects the requested one, whose file is then previewed.
    /// Without an available archive the empty view (BackUpIsNull) stays.
    /// </summary>
    private void LoadRestoreSource(SystemRestoreInvokeType invoke, long taskId, long archiveId)
    {
        restoreTotalBytes = taskId;
        List<SuccessDocument> documents = LoadSuccessDocumentsByTask(taskId);
        if (documents == null || documents.Count == 0)
        {
            documents = LoadSuccessDocument(archiveId);
        }
        MarkAvailableDocuments(documents);
        BackupSuccessDocuments = documents;
        SelectSuccessDocumentsID = archiveId;
        SuccessDocument document = documents.FirstOrDefault(IsSelectedArchive);
        if (document == null)
        {
            Logger.Info(string.Format("restore source: no archive, task {0}, invoke {1}", taskId, invoke));
            RestoreSelectStateViewType = DataLoadingState.RestoreDataSelect;
            return;
        }
        BackUpDocumentsName = document.Name;
        RestoreViewProcessStateType = GetSelectState();
        LoadBackupFilePreview(document.FilePath);
    }

    /// <summary>
    /// An imported backup file arrives already parsed by the import dialog (its disk preview in
    /// Backup_Preview_Data), so no request is sent.
    /// </summary>
    private void LoadImportedBackup(object invokeParameter)
    {
        ImportBackUpRestoreParameter import = invokeParameter as ImportBackUpRestoreParameter;
        if (import == null)
        {
            Logger.Info("import restore: no import parameter");
            return;
        }
        IsImportRestoreProccess = true;
        ImportBackUpName = import.BackUp_File_Name;
        ImportBackUpDateTime = import.Backup_Import_Time;
        backUpFilePath = import.BackUp_File_Path;
        CurrentTaskBackupType = import.Backup_Type;
        RestoreViewProcessStateType = GetSelectState();
        ShowDiskPreview(import.Backup_Preview_Data as DiskPreviewPipeMsgReceiveInfo);
    }

    /// <summary>
    /// Shows a backup's disk preview: a disk backup fills the source and target disk lists, a system
    /// backup its partitions (previewDisk is set first, because the partition setter checks the
    /// restore to the original disk against it). Without a preview nothing can be chosen.
    /// </summary>
    private void ShowDiskPreview(DiskPreviewPipeMsgReceiveInfo preview)
    {
        if (preview == null || preview.Disks == null || preview.Disks.Count == 0)
        {
            Logger.Info("restore source: no disk preview");
            RestoreSelectStateViewType = DataLoadingState.RestoreDataSelect;
            IsEnabledNextStepBtn = false;
            return;
        }
        if (CurrentTaskBackupType == BackupType.Disk)
        {
            AwaitPreviewDisks(preview.Disks);
            return;
        }
        previewDisk = preview.Disks.FirstOrDefault();
        RestoreSelectStateViewType = DataLoadingState.RestoreDataSelect;
        SystemBackUpDiskPartitionData = ConvertPartitionInfoListToViewItem(previewDisk.Parts ?? new List<PreviewPartitionInfo>());
    }

    /// <summary>
    /// Every reply on the BackUpAndRestore channel (HandlePipeMessage, HandleCommunicationError):
    /// 20 is the backup file's type, 10 and 2 the disk preview of a system and of a disk backup, 3
    /// the progress (Data_type 2) and the result of the restore.
    /// </summary>
    private void UpdateRestoreResult(BaseLibCommunicationInfo<string> message)
    {
        try
        {
            switch (message.Request_cmd)
            {
                case 20:
                    OnReplyArrived();
                    if (message.Status != ExecutionStage.Finish)
                    {
                        return;
                    }
                    BackupFileTypePreviewReceiveInfo typeInfo = message.Error_code == 0 ? JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(message.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) : null;
                    if (typeInfo != null && (typeInfo.Backup_type == BackupType.System || typeInfo.Backup_type == BackupType.Disk))
                    {
                        CurrentTaskBackupType = typeInfo.Backup_type;
                        if (typeInfo.Backup_type == BackupType.System)
                        {
                            RequestDiskPreviewDetails();
                        }
                        else
                        {
                            RequestDiskFileList();
                        }
                        return;
                    }
                    ShowDiskPreview(null);
                    break;
                case 10:
                case 2:
                    OnReplyArrived();
                    if (message.Status != ExecutionStage.Finish)
                    {
                        return;
                    }
                    ShowDiskPreview(message.Error_code == 0 ? JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(message.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) : null);
                    break;
                case 3:
                    OnReplyArrived();
                    if (message.Status == ExecutionStage.Excuting && message.Data_type == (int)PipeMessageType.Notification)
                    {
                        DiskRestorePipeProgressReceiveInfo progress = JsonConvert.DeserializeObject<DiskRestorePipeProgressReceiveInfo>(message.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        if (progress != null)
                        {
                            UpdateRestoreProgress(progress);
                        }
                    }
                    else if (message.Status == ExecutionStage.Finish)
                    {
                        if (CurrentTaskBackupType == BackupType.Disk)
                        {
                            HandleLibResponse(message);
                        }
                        else
                        {
                            HandleRemoteMessage(message);
                        }
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, ex.Message);
        }
    }

    /// <summary>
    /// Selects the stored archive (DeferredCallInvoker); the selection setter asks for the disk
    /// update.
    /// </summary>
    private void UpdateDisk(long archiveId)
    {
        SelectSuccessDocumentsID = archiveId;
    }

    #endregion

    #region 命令 - 按钮

    private void SendCreateBackupMessage()
    {
        Messenger.Default.Send<string>(ExecutionGuard.aup(249338438), MsgType.CreateBackup);
    }

    /// <summary>
    /// Picks a backup file and lets the import dialog parse it, as the main menu's import does; a
    /// system or disk backup is then shown on this page for restore.
    /// </summary>
    private void SelectBackUpFile()
    {
        string file;
        using (var dialog = new System.Windows.Forms.OpenFileDialog())
        {
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dialog.Filter = $"{"BackUp File"}(*{WindowsBackUp.Models.Common.Constant.BackupExtensionStr})|*{WindowsBackUp.Models.Common.Constant.BackupExtensionStr}";
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            file = dialog.FileName;
        }
        // The page's pipe handler is off while the dialog parses the file, so the engine's replies
        // reach only the dialog (as on the archive page).
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
        CustomDialogResult result = DialogService.ShowCustomDialog(file, false);
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, HandlePipeMessage, true);
        if (!result.DialogResult || (result.Import_BackUp_Type != BackupType.System && result.Import_BackUp_Type != BackupType.Disk))
        {
            return;
        }
        invokeType = SystemRestoreInvokeType.ImportInvoke;
        LoadImportedBackup(new ImportBackUpRestoreParameter
        {
            BackUp_File_Name = Path.GetFileNameWithoutExtension(file),
            BackUp_File_Path = file,
            Backup_Import_Time = File.GetLastWriteTime(file),
            Backup_Type = result.Import_BackUp_Type,
            Backup_Preview_Data = result.ParseData
        });
    }

    /// <summary>
    /// A click on a partition of the system backup checks or unchecks it.
    /// </summary>
    private void SelectPartitionItem(object selected)
    {
        if (selected is PreviewPartitionInfoItem item)
        {
            item.IsSelectedChecked = !item.IsSelectedChecked;
        }
    }

    /// <summary>
    /// Back to the archive (or import) selection; the disk selections are cleared.
    /// </summary>
    private void ResetSystemRestoreView()
    {
        ResetItemSelections();
        RestoreViewProcessStateType = GetSelectState();
    }

    /// <summary>
    /// From the chosen archive to the preview of the system disk partitions to restore.
    /// </summary>
    private void LoadSystemDiskPartitions()
    {
        RestoreReturnSystemDiskPartitionData = SystemBackUpDiskPartitionData.ToList();
        RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessResultPreview;
    }

    /// <summary>
    /// Starts the system restore once the registration check passes.
    /// </summary>
    private void StartRestore()
    {
        if (!EnsureRegistered())
        {
            return;
        }
        ReportSystemDiskSizes();
        BeginSystemRestore();
    }

    /// <summary>
    /// Restoring to the original disk sends the restore request; otherwise the recovery environment
    /// is downloaded and prepared (DownloadFile, then RunRestore). The retry command enters here, so
    /// the registration check runs here too.
    /// </summary>
    private void BeginSystemRestore()
    {
        if (!EnsureRegistered())
        {
            return;
        }
        isCancelRequested = false;
        List<PreviewPartitionInfoItem> partitions = SystemBackUpDiskPartitionData.ToList();
        if (IsRestoreToSitu)
        {
            StartSystemDiskRestore(backUpFilePath, partitions, previewDisk?.Disk_md5, GetRestoreToSituForDiskData(partitions));
            return;
        }
        RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessRestoring;
        DownloadFile();
    }

    private void GoBackToMainPage()
    {
        NavigateToRestorePage();
    }

    /// <summary>
    /// A restore to the original disk is stopped through the service (RequestStopRestore); the
    /// download of the recovery environment is stopped here and reported as Stop.
    /// </summary>
    private void CancelRestore()
    {
        isCancelRequested = true;
        if (IsRestoreToSitu)
        {
            RequestStopRestore();
            return;
        }
        DownloadPartition(ErrorCode.Stop);
    }

    #endregion
}
