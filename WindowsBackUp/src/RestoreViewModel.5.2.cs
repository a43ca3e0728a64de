using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using TS.MvvmLight.Threading;
using TS.MvvmLight.Messaging;
using Newtonsoft.Json;
using TS.Downloader;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : DiskViewModel
{
    private void StartSystemRestore()
    {
        try
        {
            var mountPointMatcher = new MountPointMatcher();
            // A cancel before any extraction returns without touching files or the UI.
            if (isBackupCancelled)
            {
                Logger.Info("RestoreDiskBackGroundWork:>>SystemImageAutoStarted!!!!!!");
                return;
            }

            RestoreProgressValue = 0.99;
            CancelRestoreBtnIsEnabled = false;
            ArchiveHelper.ExtractArchive(Environment.CurrentDirectory + "\\Resources\\Restore\\" + backupFileName, Path.Combine(Environment.CurrentDirectory, "Restore_Temp"));
            // Uses the Z partition of the first non-system disk and falls back to "Z:\" when none
            // is found.
            mountPointMatcher.MountPoint = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(a => !a.Is_System)?.Partitions?.FirstOrDefault(a => a.Letter == "Z")?.Mount_point ?? @"Z:\";
            // A null config is reported as an unzip error, the same as a failed extraction.
            var diskRestorePeConfigInfo = RestoreConfigHelper.CreatePeConfig(mountPointMatcher.MountPoint, backupFilePath);
            if (diskRestorePeConfigInfo == null)
            {
                ReportErrorOnUI(ErrorCode.Failed_UnzipError);
                return;
            }

            // MBR stays the default when no scanned disk holds the mount point.
            var partitionTableType = PartitionTableType.MBR;
            Logger.Info("系统镜像文件路径：>>" + mountPointMatcher.MountPoint);
            var diskInfo = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(mountPointMatcher.HasMountedPartition);
            if (diskInfo != null)
            {
                Logger.Info($"本机分区表类型：>>> {diskInfo.Dpt_type}");
                partitionTableType = diskInfo.Dpt_type;
            }

            SerializableHelper.ObjToJsonAndWriteJsonFile(diskRestorePeConfigInfo, "../Config/DiskInfo.json", mountPointMatcher.MountPoint + @"ImageFile\WinPEConfig.json");
            // A failed copy into system32 is also reported as an unzip error.
            if (!ArchiveHelper.CopyFilesPreservingTree(Path.Combine(Environment.CurrentDirectory, "Bin\\ImageX.exe"), Environment.GetEnvironmentVariable("windir") + @"\system32\ImageX.exe"))
            {
                ReportErrorOnUI(ErrorCode.Failed_UnzipError);
                return;
            }

            File.SetAttributes(Environment.GetEnvironmentVariable("windir") + @"\system32\ImageX.exe", FileAttributes.Hidden);
            // The temp folder is removed only after the config and the tool copy have succeeded.
            var di = new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, "Restore_Temp\\"));
            if (di.Exists)
                di.Delete(true);
            ReportRestoreStatus("RestoreDialogTitle", "RestoreDialogInfo");
            // A cancel seen at this point is only logged, and the reboot prompt still follows.
            if (isBackupCancelled)
            {
                Logger.Info("RestoreDiskBackGroundWork:>>SystemImageAutoStarted>>PopTips!!!!!!");
            }

            // Declining the reboot ends the restore with Stop.
            if (DialogService.ShowSyncBoolDialog(LanguageManager.Translate("CaptionSystemRestore"), LanguageManager.Translate("RestoreBootable"), LanguageManager.Translate("DiskNotFullyCovered"), MessageKind.Question))
            {
                // The GPT flag picks the script variant for the local partition table.
                ShellCommands.ExecuteAlternateScript(partitionTableType == PartitionTableType.GPT, Environment.GetEnvironmentVariable("windir"));

                Process.Start(Environment.GetEnvironmentVariable("windir") + @"\system32\wpeutil.exe", "reboot");
                // The completion delegate is created once and cached for later reboot requests.
                DispatcherHelper.AsyncRunOnUI(DelegateCache.CompletionAction ?? (DelegateCache.CompletionAction = DelegateCache.Instance.OnRebootRequested));
            }
            else
                ReportErrorOnUI(ErrorCode.Stop);
        }
        catch (Exception exception)
        {
            // Any exception in the steps above ends as an unknown failure.
            ReportErrorOnUI(ErrorCode.Failed_Unkonow);
            Logger.Error<Exception>(exception);
        }
    }

    /// <summary>
    /// Responses and errors take the same path, so HandleRestoreResult decides success or failure
    /// from the payload.
    /// </summary>
    private void HandlePipeResponse(BaseLibCommunicationInfo<string> info) => HandleRestoreResult(info);

    private void HandlePipeError(BaseLibCommunicationInfo<string> info) => HandleRestoreResult(info);

    private bool IsSelectedSuccessDocument(SuccessDocument document) => document.Archive_Id == SelectSuccessDocumentsID;

    /// <summary>
    /// A null name returns false, so null is never counted as a non-matching file.
    /// </summary>
    private bool IsNotMatchingBackupFile(string fileName) => fileName != null && !fileName.EndsWith(backupFileName);

    private sealed class PartitionMatcher
    {
        public PreviewPartitionInfoItem PreviewPartition;

        /// <summary>
        /// All five fields must be equal. Offset and size alone do not identify a partition.
        /// </summary>
        internal bool MatchesPartition(PartitionInfo partition) => partition.Disk_offset == PreviewPartition.Part_offset && partition.Total_size == PreviewPartition.Part_size && partition.System_type == PreviewPartition.Filesys_type && partition.Origin_partition_type == PreviewPartition.Origin_partition_type && partition.Partition_type == PreviewPartition.Partition_type;
    }

    private sealed class DriveLetterPartitionFilter
    {
        public string DriveLetter;

        /// <summary>
        /// Only the first character of the mount point is compared, case-insensitively, and only
        /// for normal partitions that have a mount point.
        /// </summary>
        internal bool IsDriveLetterPartition(PartitionInfo partition) => partition.Partition_type == PartitionType.Normal && !string.IsNullOrEmpty(partition.Mount_point) && partition.Mount_point.Substring(0, 1).Equals(DriveLetter, StringComparison.OrdinalIgnoreCase);
    }

    private sealed class DiskRestoreRequestSender
    {
        public RestoreViewModel ViewModel;

        public DiskRestorePipeMsgSendInfo SendInfo;

        internal void SendRestoreRequest()
        {
            // System disks are excluded on both sides, so their partitions are never put in a
            // delete list.
            var partitionsDictionary = ViewModel.DiskPartInfoItemCollection.Where(a => !a.Is_System)
                                                .ToList();
            var list = PipeClient.GetInstance()
                                      .CloneDisks()
                                      ?.Where(a => !a.Is_System)
                                      .ToList();
            if (list != null)
            foreach (var diskInfoItem in list)
            {
                var diskIdMatcher = new DiskIdMatcher();
                diskIdMatcher.Disk = diskInfoItem;
                var diskMd5Filter = new DiskMd5Filter();
                // This fingerprint is the only link between a scanned disk and an entry in
                // Disk_infos, so every identity field listed must match the values used to build
                // the request.
                diskMd5Filter.FilterMd5 = Md5Hasher.ComputeFingerprintHex((ulong)diskIdMatcher.Disk.Sector_size, (ulong)diskIdMatcher.Disk.Total_size, diskIdMatcher.Disk.Dpt_type, diskIdMatcher.Disk.Name, diskIdMatcher.Disk.Vendor_name, diskIdMatcher.Disk.Serial_number, diskIdMatcher.Disk.Product_name, diskIdMatcher.Disk.Uuid);
                var restoreDiskInfo = SendInfo.Disk_infos.FirstOrDefault(diskMd5Filter.MatchesFilterMd5);
                if (restoreDiskInfo == null)
                {
                    continue;
                }

                // Disks whose partition table is being initialised are skipped and keep whatever
                // Target_del_part_offsets they already carry.
                if (restoreDiskInfo.Init_disk_type != InitDiskTableState.NONE)
                {
                    continue;
                }

                var offsets = new List<long>();
                var infoItem = partitionsDictionary.FirstOrDefault(diskIdMatcher.MatchesDeviceId);
                if (infoItem != null)
                {
                    // Only normal partitions add offsets.
                    foreach (var partitionInfoItem in infoItem.Partitions.Where(a => a.Partition_type == PartitionType.Normal).ToList())
                    {
                        var originMatcher = new PartitionOriginMatcher();
                        originMatcher.OriginPartition = partitionInfoItem;
                        var part = diskIdMatcher.Disk.Partitions.FirstOrDefault(originMatcher.MatchesOriginType);
                        if (part != null)
                        {
                            offsets.Add(part.Disk_offset);
                        }
                    }
                }

                // Always replaced, even with an empty list, so a disk with no matching UI entry
                // sends no partition offsets to delete.
                restoreDiskInfo.Target_del_part_offsets = offsets;
            }

            var data = SerializableHelper.SerializeJsonCaseName(SendInfo);

            var baseLibCommunicationSendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
                                               {
                                                   Request_cmd    = 3,
                                                   Control_cmd    = ControlCommand.Normal,
                                                   Module_id      = TaskKind.BackUpAndRestore,
                                                   Has_data       = true,
                                                   Data_size      = Encoding.Default.GetByteCount(data),
                                                   Data           = SendInfo
                                               };

            // Progress state is reset before sending, so the first reply starts from zero.
            ViewModel.isDiskPartRestoreStarted = true;
            ViewModel.restoreStartTime = DateTime.UtcNow;
            ViewModel.ConsumedTime = TimeSpan.Zero;
            ViewModel.RestoreProgressValue = 0.0;
            ViewModel.Logger.Info("入参CommunicationSendInfo>>>：");

            SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(baseLibCommunicationSendInfo);
            ViewModel.StartTimer(20000);
        }
    }

    private sealed class DownloadStopHandler
    {
        public ErrorCode ErrorCode;

        public RestoreViewModel Owner;

        internal void CleanUpDownloader()
        {
            // Stop is a user choice and shows no error text.
            if (ErrorCode != ErrorCode.Stop)
            {
                var languageInfo = string.Format("Error_Client_RestoreDisk{0}", (int)ErrorCode);
                Owner.ReportRestoreStatus("CaptionSystemRestore", languageInfo);
            }

            try
            {
                Owner.Logger.Info($"系统还原发生备份失败，错误码为{ErrorCode}");
                var client = SingleDownloadClient.Instance;

                // Handlers are detached before disposal so no callback reaches the view model
                // afterwards.
                client.DownloadProgressChanged -= Owner.OnDownloadProgressChanged;
                client.DownloadFileCompleted -= Owner.OnDownloadCompleted;
                client.Dispose();
                Owner.RestoreErrorCode = ErrorCode;
                Owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
            }
            catch (Exception exception)
            {
                // The failed state is set even when cleanup throws, so the view always leaves the
                // running state.
                Owner.RestoreErrorCode = ErrorCode;
                Owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
                Owner.Logger.Error(exception, exception.Message);
            }
        }
    }

    private sealed class ProgressCallbackState
    {
        public RestoreViewModel ViewModel;

        public BaseLibCommunicationInfo<string> ResponseInfo;

        public Action UiAction;

        internal void DispatchToUi()
        {
            var action = UiAction ?? (UiAction = new Action(ProcessResponse));

            // This runs synchronously on the UI thread, so the caller waits until the response is
            // handled.
            DispatcherHelper.SyncRunOnUI(action);
        }

        internal void ProcessResponse()
        {
            try
            {
                Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
                ViewModel.Logger.Info("Ghost 还原发送完成，系统还原消息!");
                // A null response is treated as a finished restore, the same as error code 0.
                if (ResponseInfo == null)
                {
                    ViewModel.Logger.Info("System-Restore Finished!!!!!!");

                    ViewModel.ReportRestoreStatus("CaptionSystemRestore", "RestoreOver");
                    ViewModel.RestoreProgressValue = 1.0;
                    ViewModel.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessSucceed;
                    // An import invocation writes no restore log.
                    if (ViewModel.invokeType == SystemRestoreInvokeType.ImportInvoke)
                    {
                        return;
                    }

                    // The log write is not awaited, so the UI state above is already set whatever
                    // it returns.
                    BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(ViewModel.pendingByteCount, ViewModel.selectedSuccessDocumentId, 1, ViewModel.selectedDisk?.Name, "系统还原成功！", ViewModel.backupFilePath, new List<string>()).ConfigureAwait(false);
                }
                else
                {
                    ViewModel.Logger.Info("error_code>>>" + ResponseInfo.Error_code);
                    if (ResponseInfo.Error_code == 0)
                    {
                        ViewModel.ReportRestoreStatus("CaptionSystemRestore", "RestoreOver");
                        if (!string.IsNullOrEmpty(ResponseInfo.Data))
                            JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(ResponseInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        ViewModel.RestoreProgressValue = 1.0;
                        ViewModel.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessSucceed;
                        if (ViewModel.invokeType == SystemRestoreInvokeType.ImportInvoke)
                        {
                            return;
                        }

                        BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(ViewModel.pendingByteCount, ViewModel.selectedSuccessDocumentId, 1, ViewModel.selectedDisk?.Name, "系统还原成功！", ViewModel.backupFilePath, new List<string>()).ConfigureAwait(false);
                    }
                    else
                    {
                        // A local stop gets no message and no failure log, and uses the Merge
                        // failed state rather than the plain failed state.
                        if (ResponseInfo.Error_code == ErrorCode.Stop)
                        {
                            //本地中止操作，不作其他反馈
                            if (!string.IsNullOrEmpty(ResponseInfo.Data))
                                JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(ResponseInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                            ViewModel.RestoreErrorCode = ErrorCode.Stop;
                            ViewModel.RestoreViewProcessStateType = RestoreViewProcessType.MergeSystemRestoreProcessFailed;
                            return;
                        }

                        // The resource key is built from the numeric code, so code 5 looks up
                        // "Error_Client_RestoreDisk5".
                        var languageInfo = string.Format("Error_Client_RestoreDisk{0}", (int)ResponseInfo.Error_code);
                        ViewModel.ReportRestoreStatus("CaptionSystemRestore", languageInfo);
                        // Default instance so the fields read below still have an object when Data
                        // is empty.
                        var failReceiveInfo = new DiskBackUpPipeFailReceiveInfo();
                        if (!string.IsNullOrEmpty(ResponseInfo.Data))
                            failReceiveInfo = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(ResponseInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        var questLogErrorStates = new List<string>();
                        // For example, letter "D" and offset 1048576 give "D,ErrorFactor1048576".
                        var faitor = failReceiveInfo.Failed_part_letter + "," + string.Format("ErrorFactor{0}", failReceiveInfo.Failed_part_offset);
                        questLogErrorStates.Add(faitor);
                        ViewModel.RestoreErrorCode = ResponseInfo.Error_code;
                        ViewModel.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
                        // Import invocations skip the failure log as well.
                        if (ViewModel.invokeType != SystemRestoreInvokeType.ImportInvoke)
                        {
                            BackupLogManager.Instance.AddRestoreBackupFailedLogAsync(ViewModel.pendingByteCount, ViewModel.selectedSuccessDocumentId, 1, ViewModel.selectedDisk?.Name, ViewModel.backupFilePath, ViewModel.RestoreErrorCode, questLogErrorStates).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception while handling the response is reported as an unknown failure.
                ViewModel.RestoreErrorCode = ErrorCode.Failed_Unkonow;
                ViewModel.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
                ViewModel.Logger.Error(exception, exception.Message);
            }
        }
    }

    private sealed class DiskReferenceMatcher
    {
        public DiskInfo ReferenceDisk;

        /// <summary>
        /// Matches by reference, so only the same DiskInfo instance counts, not an equal copy.
        /// </summary>
        internal bool IsReferenceDisk(DiskInfo disk) => disk == ReferenceDisk;
    }

    private sealed partial class DiskRestoreSender
    {
        public RestoreViewModel Owner;

        public DiskRestorePipeMsgSendInfo RequestInfo;
    }
}
