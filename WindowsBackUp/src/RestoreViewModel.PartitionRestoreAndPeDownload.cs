/*
 * Builds a disk-restore request from a chosen source disk and target disk, sends it over the
 * shared-memory pipe and drives the restore progress state; it can also fetch a remote package
 * before a restore. For each checked source partition, the request carries a drive letter, a
 * partition type and a target offset, placed one after another on the target disk. The built
 * request is kept in restoreSendInfo, so the parameterless restore entry points must run after the
 * first method has stored it. The download path checks free space, downloads a config file and
 * picks an entry by trademark. It then downloads the package with an expected MD5 and runs
 * RunRestore only if the hash matches, and each failure branch ends in DownloadPartition.
 */
using AppGlobals = WindowsBackUp.Views;
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using TS.Downloader;
using System.ComponentModel;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.PipeMsgModels;

public sealed partial class RestoreViewModel : ViewModelBase2
{
    #region 镜像相关
    /// <summary>
    /// 镜像读取
    /// </summary>
    /// <param name="selectDiskInfo"></param>
    /// <param name="selectShowDiskInfo"></param>
    /// <param name="backupFilePath"></param>
    void DiskPartBeginRestore(DiskPartitionManagerItem selectDiskInfo, DiskInfo selectShowDiskInfo, string backupFilePath)
    {
        Logger.Info("begin DiskPartBeginRestore");
        // RestoreErrorCode starts as an unknown failure; nothing in this method sets a success
        // code.
        RestoreErrorCode = ErrorCode.Failed_Unkonow;

        #region 1.构建发送给底层的数据
        // The table is re-initialized only when every entry in the target's Partitions list
        // reports MBR; it then follows the source table (GPT, MBR, otherwise NONE). For example,
        // an all-MBR target with a GPT source gives GPT, and a target with any non-MBR entry gives
        // NONE.
        var diskItem = new RestoreDiskInfo()
        {
            Disk_md5 = selectDiskInfo.DiskMD5,
            Target_disk_path = selectShowDiskInfo.Device_id,
            Target_sector_size = selectShowDiskInfo.Sector_size,
            Init_disk_type = (selectShowDiskInfo.Partitions.Count() == selectShowDiskInfo.Partitions.Where(a => a.DptType == PartitionTableType.MBR).Count()
                              ? (selectDiskInfo.DptType == PartitionTableType.GPT ? InitDiskTableState.GPT
                                : (selectDiskInfo.DptType == PartitionTableType.MBR ? InitDiskTableState.MBR : InitDiskTableState.NONE))
                              : InitDiskTableState.NONE),
            Is_repair_boot = false,
        };
        // A fresh table needs no deletions; otherwise the offset of every non-free-space partition
        // on the target is listed for deletion.
        diskItem.Target_del_part_offsets = (diskItem.Init_disk_type != InitDiskTableState.NONE ? new List<long>() : selectShowDiskInfo.Partitions.Where(a => a.IsFreeSpace == false).Select(a => a.Disk_offset).ToList());
        diskItem.Part_infos = new List<RestorePartitionInfo>();
        Logger.Info($"当前磁盘是否已经存在分区表,修复系统MBR类型:{ diskItem.Init_disk_type }");
        // Placement starts at the first non-free partition's offset, or at 0 when the target has
        // none.
        long partFirstOffset = selectShowDiskInfo.Partitions.FirstOrDefault(a => a.IsFreeSpace == false)?.Disk_offset ?? 0;
        long offset = partFirstOffset;
        long lastOffset = 0;
        double lastPartSize = 0;
        // part_seq is -1 when no non-free partition exists; when it is above 0, the preceding
        // entry's offset and size seed the 1 MiB spacing rule for logical partitions below.
        int part_seq = selectShowDiskInfo.Partitions.IndexOf(selectShowDiskInfo.Partitions.FirstOrDefault(a => a.IsFreeSpace == false));
        if (part_seq > 0)
        {
            lastOffset = selectShowDiskInfo.Partitions[part_seq - 1]?.Disk_offset ?? 0;
            lastPartSize = selectShowDiskInfo.Partitions[part_seq - 1]?.Total_size ?? 0;
        }
        // Only checked source partitions are restored; this query is re-evaluated wherever
        // mountGroup is enumerated.
        var mountGroup = selectDiskInfo.PartitionManagerItems.Where(a => a.IsChecked);
        //pe恢复mbr时 按照分区顺序恢复
        if (selectDiskInfo.DptType == PartitionTableType.MBR && selectShowDiskInfo.Partitions.Count() == selectShowDiskInfo.Partitions.Where(a => a.DptType == PartitionTableType.MBR).Count())
        {
            // Sorting by source offset applies only when the source is MBR and every target entry
            // is MBR.
            mountGroup = mountGroup.OrderBy(a => a.PartOffset);
        }

        foreach (var item in mountGroup)
        {
            // The target letter is picked excluding letters already given to earlier items in this
            // loop, so each restored partition gets a distinct letter.
            var newItem = new RestorePartitionInfo()
            {
                Source_volume_name = item.PartName,
                Source_letter = $"{item.DriveLetter}:",
                Source_part_offset = item.PartOffset,
                Target_letter = LetterAllocator.GetFreeDriveLetter(diskItem.Part_infos.Select(a => a.Target_letter).ToList()),
            };
            if (diskItem.Init_disk_type == InitDiskTableState.NONE)
            {
                if (selectShowDiskInfo.Dpt_type == PartitionTableType.MBR)
                {
                    // On an existing MBR table, CheckTargetPartitionFit gets the first free-space
                    // entry, the count and total size of checked partitions, and how many items
                    // already hold a letter other than "X:"; on a failed fit, Target_part_type
                    // keeps its default and only a log line is written.
                    var part = selectShowDiskInfo.Partitions.FirstOrDefault(a => a.IsFreeSpace);
                    int partCount = selectDiskInfo.PartitionManagerItems.Where(a => a.IsChecked).Count();
                    long totalPartSize = selectDiskInfo.PartitionManagerItems.Where(a => a.IsChecked).Sum(a => a.PartSize);
                    int part_seq_num = diskItem.Part_infos.Where(a => a.Target_letter != "X:").Count();
                    var retValue = CheckTargetPartitionFit(selectShowDiskInfo, part, partCount, totalPartSize, part_seq_num);
                    if (retValue.Item1 == true)
                    {
                        newItem.Target_part_type = retValue.Item2;
                    }
                    else
                    {
                        Logger.Info("mbr too much partition !!!");
                    }
                }
                else
                {
                    newItem.Target_part_type = TargetPartType.None;
                }
            }
            else
            {
                // On a freshly initialized MBR table, primary maps to a main partition and logical
                // to a logical one; any other origin type, and every GPT or NONE case, gets None.
                if (diskItem.Init_disk_type == InitDiskTableState.MBR)
                {
                    newItem.Target_part_type = TargetPartType.None;
                    switch (item.OriginType)
                    {
                        case OriginPartitionType.PRIMARY:
                            newItem.Target_part_type = TargetPartType.MainPart;
                            break;
                        case OriginPartitionType.LOGICAL:
                            newItem.Target_part_type = TargetPartType.LogicalPart;
                            break;
                    }
                }
                else
                {
                    newItem.Target_part_type = TargetPartType.None;
                }
            }

            // A logical partition must start at least 1 MiB (1048576 bytes) after the previous one
            // ends. Example: lastOffset 1048576, lastPartSize 524288000, offset 525336576. The
            // required start is 526385152, which is larger, so offset moves up to 526385152.
            if (newItem.Target_part_type == TargetPartType.LogicalPart)
            {
                if (lastPartSize == 0)
                {
                    // With no previous size, offset is forced to 1 MiB only when lastOffset is
                    // below 1 MiB; otherwise it is left unchanged.
                    offset = lastOffset - 1024 * 1024 < 0 ? 1024 * 1024 : offset;
                }
                else if (lastOffset + lastPartSize + 1024 * 1024 * 1.0 > offset)
                {
                    offset = (long)(lastOffset + lastPartSize + 1024 * 1024 * 1.0);
                }
            }
            // The current item's size and offset become the "previous" values for the next item's
            // spacing check.
            lastPartSize = item.PartSize;
            lastOffset = offset;
            newItem.Target_part_offset = offset;
            // The next partition is placed right after this one, so partitions are packed in
            // mountGroup order.
            offset += item.PartSize;
            diskItem.Part_infos.Add(newItem);
        }
        var diskList = new List<RestoreDiskInfo>();
        diskList.Add(diskItem);

        #endregion
        // Stored in a field so that DiskPartBeginRestore() and DiskPartRunRestore() can resend it
        // later; both fail with ERROR_PARA while it is null.
        restoreSendInfo = new DiskRestorePipeMsgSendInfo()
        {
            Backup_file_path = backupFilePath,
            Disk_infos = diskList
        };
        var message = SerializableHelper.SerializeJsonCaseName(restoreSendInfo);
        // Data_size is the byte count of the JSON text under Encoding.Default, while Data carries
        // the object itself.
        var sendData = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
        {
            Request_cmd = 3,
            Control_cmd = ControlCommand.Start,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(message),
            Data = restoreSendInfo
        };
        #region 2.为对话框进度条绑定数据
        // Progress state is reset before the start command is sent, so the dialog begins at zero
        // with a fresh start time.
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;
        pendingBackUpName = selectShowDiskInfo?.Name;
        isImportPending = true;
        restoreStartTime = DateTime.UtcNow;
        ConsumedTime = TimeSpan.Zero;
        RestoreProgressValue = 0;
        #endregion

        #region 3.发送指令去读取镜像

        Logger.Info("Diskpart EXE:v0.bin receive start cmd!");
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(sendData);
        #endregion

        // Blocks the calling thread for 20 seconds (2000 × 10 ms) before the success report.
        Thread.Sleep(2000 * 10);

        ReportSuccessDocumentSelection(invokeType);
    }

    /// <summary>
    /// Requires restoreSendInfo from the first overload; it returns immediately and lets the sender
    /// object act once disk loading completes.
    /// </summary>
    void DiskPartBeginRestore()
    {
        var sender = new DiskRestoreSender();
        sender.Owner = this;
        Logger.Info("begin DiskPartBeginRestore");
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;

        if (restoreSendInfo == null)
        {
            RestoreErrorCode = ErrorCode.ERROR_PARA;
            RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed; //不需要取消和返回
            Logger.Info("无法获取当前所需磁盘信息");
            return;
        }
        sender.RestoreInfo = restoreSendInfo;
        // OnCompleted only registers SendRestoreRequest as the continuation of the disk reload;
        // nothing here waits for it.
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(sender.SendRestoreRequest);
    }

    /// <summary>
    /// Same flow as the parameterless DiskPartBeginRestore, but the stored request goes to a
    /// DiskRestoreWorker and its Run method.
    /// </summary>
    void DiskPartRunRestore()
    {
        var worker = new DiskRestoreWorker();
        worker.owner = this;
        Logger.Info("begin DiskPartBeginRestore");
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;

        if (restoreSendInfo == null)
        {
            RestoreErrorCode = ErrorCode.ERROR_PARA;
            RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed; //不需要取消和返回
            Logger.Info("无法获取当前所需磁盘信息");
            return;
        }
        worker.restoreInfo = restoreSendInfo;
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(worker.Run);
    }
    #endregion

    #region 线上资源
    /// <summary>
    /// Each failure in the download chain ends here; the error code is handed to a cleanup object
    /// that runs synchronously on the UI thread.
    /// </summary>
    private void DownloadPartition(ErrorCode code)
    {
        var cleanup = new DownloadCleanup();
        cleanup.errorCode = code;
        cleanup.owner = this;
        DispatcherHelper.SyncRunOnUI(cleanup.Cleanup);
    }

    void DownloadFile()
    {
        try
        {
            // Clears any earlier cancel request before a new download starts.
            isCancelRequested = false;
            string basePath = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Only the drive letter (the first character of the path root) is kept for the
            // DriveInfo checks on the program drive and the Windows drive.
            string resultPath = Path.GetPathRoot(basePath).Substring(0, 1);
            string winPath = Path.GetPathRoot(Environment.GetEnvironmentVariable("windir")).Substring(0, 1);
            var availbeSpace = (new System.IO.DriveInfo(resultPath)).AvailableFreeSpace;
            var winAvailbeSpace = (new System.IO.DriveInfo(winPath)).AvailableFreeSpace;
            // 2 × 1024 × 1024 × 450 = 943718400 bytes (900 MiB); both drives must have more than
            // that free, or the download fails with Failed_OutofSpace.
            if (availbeSpace > 2L * 1024 * 1024 * 450 && winAvailbeSpace > 2L * 1024 * 1024 * 450)//磁盘剩余空间大于900Mb
            {
                Logger.Info($"dowload dir path: {resultPath} 剩余磁盘空间:{availbeSpace}, 系统盘路:{winPath} 剩余磁盘空间:{winAvailbeSpace}");

                string url = AppConfig.dlk().dlm();
                string downloadFolder = string.Concat(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), StringResources.eco(1380051064));
                string fileName = Path.GetFileName(url);
                // Removes an earlier copy of the config file from the program directory before
                // downloading again.
                ShellCommands.DeleteFileOrDirectory(Path.Combine(basePath, string.Concat(StringResources.eco(1380051053), fileName)));

                SingleDownloadClient dc = SingleDownloadClient.Instance;
                // The FileMD5 key must exist for DownloadFileCompleted to act; a null value is
                // used for this first, config-file stage.
                dc.UserState = new Dictionary<string, object>
                {
                    { "FileMD5", null }
                };
                // The client is a shared singleton, so handlers are detached before re-attaching
                // to avoid double calls; the progress handler is only re-attached in UnZipFile, so
                // progress is reported only for the second download.
                dc.DownloadProgressChanged -= DownloadProgressChanged;
                dc.DownloadFileCompleted -= DownloadFileCompleted;
                dc.Dispose();
                // The client is disposed, then reconfigured and reused for the new download on the
                // same instance.
                dc.AutoReconnectTimes = 30;
                dc.DownloadFileCompleted += DownloadFileCompleted;
                Logger.Info($"begin download path: {url} 保存路径:{downloadFolder} 文件名:{fileName}");
                dc.DownloadFileAsync(url, downloadFolder, fileName);
            }
            else
            {
                Logger.Info($"dowload dir path: {resultPath} 剩余空间小于900M 中止下载");
                DownloadPartition(ErrorCode.Failed_OutofSpace);
            }
        }
        catch (Exception ex)
        {
            DownloadPartition(ErrorCode.Failed_Unkonow);
            Logger.Info(ex, ex.Message);
        }
    }

    private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        try
        {
            // Percent becomes a two-decimal fraction capped at 0.98; for example, 99% gives 0.99,
            // which is shown as 0.98. Any exception here is swallowed.
            var downloadProgressValue = Math.Round(e.ProgressPercentage / 100d, 2);
            RestoreProgressValue = downloadProgressValue > 0.98 ? 0.98 : downloadProgressValue;
            ConsumedTime = DateTime.UtcNow - restoreStartTime;
        }
        catch { }
    }

    private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Cancelled downloads, or a UserState without the FileMD5 key, are ignored with no error
        // report; a download error is reported as a network failure.
        if (!e.Cancelled && e.UserState is Dictionary<string, object> userState && userState.Keys.Contains("FileMD5"))
        {
            if (e.Error != null)
            {
                Logger.Error(e.Error);
                DownloadPartition(ErrorCode.Failed_NetWorkError);
                return;
            }

            SingleDownloadClient dc = SingleDownloadClient.Instance;
            // Routing is by saved file name: the ".zip" package from the second stage goes to MD5
            // verification, and anything else is treated as the config file.
            if (dc.FileName.EndsWith(".zip"))
            {
                Logger.Info("DownloadFileCompleted zip sucess .....");
                DownloadJsonCompleted(dc);
            }
            else
            {
                Logger.Info("DownloadJsonConfigCompleted zip sucess .....");
                UnZipFile(dc);
            }
        }
    }

    /// <summary>
    /// Reads the downloaded file as UTF-8 JSON into SitePEConfig, selects a download entry, deletes
    /// older matching files and starts the second download on the same client.
    /// </summary>
    void UnZipFile(SingleDownloadClient dc)
    {
        try
        {
            dc.DownloadFileCompleted -= DownloadFileCompleted;
            dc.DownloadProgressChanged -= DownloadProgressChanged;
            dc.UserState = new Dictionary<string, object>
                {
                    { "FileMD5", null }
                };
            dc.Dispose();
            if (!File.Exists(dc.FilePath))
            {
                Logger.Info($"filePath {dc.FilePath}  不存在!");
                DownloadPartition(ErrorCode.Failed_DownloadFail);
                return;
            }

            SitePEConfig peconfig = null;
            PEDownLoadConfig peDownLoadConfig = null;
            using (FileStream fileStream = new FileStream(dc.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var streamReader = new StreamReader(fileStream, System.Text.Encoding.UTF8))
                {
                    peconfig = SerializableHelper.DerializeJson<SitePEConfig>(streamReader.ReadToEnd());
                }
            }

            // A missing config or a missing selected entry is treated as a corrupt file.
            peDownLoadConfig = GetDownWSPath(peconfig);
            if (peDownLoadConfig == null || peconfig == null)
            {
                Logger.Info($"filePath {dc.FilePath} json数据体已损坏!");
                DownloadPartition(ErrorCode.Failed_DownloadFail);
                return;
            }
            // Example: FileName "pe.iso" with Version "2" gives "pe_2.zip"; the ".zip" ending
            // routes the next completion to DownloadJsonCompleted.
            backupFileName = $"{Path.GetFileNameWithoutExtension(peDownLoadConfig.FileName)}_{peDownLoadConfig.Version}.zip";
            // Files in the download folder whose names start with the package base name are
            // deleted when IsOtherBackupFile accepts them.
            var deleteFiles = Directory.GetFiles(dc.Folder, $"{Path.GetFileNameWithoutExtension(peDownLoadConfig.FileName)}*").Where(IsOtherBackupFile).ToList();
            foreach (var file in deleteFiles)
            {
                Logger.Info($"移除指定文件");
                FileRemover.DeleteFileIfExists(file);
            }

            dc.AutoReconnectTimes = 30;
            dc.DownloadFileCompleted += DownloadFileCompleted;
            dc.DownloadProgressChanged += DownloadProgressChanged;
            // The expected MD5 travels in UserState so that DownloadJsonCompleted can verify the
            // finished file.
            dc.UserState = new Dictionary<string, object>
                {
                    { "FileMD5", peDownLoadConfig.FileMD5 }
                };
            dc.DownloadFileAsync(peDownLoadConfig.DownloadUrl, dc.Folder, backupFileName);
        }
        catch (Exception ex)
        {
            DownloadPartition(ErrorCode.Failed_DownloadFail);
            Logger.Info(ex, ex.Message);
        }
    }

    /// <summary>
    /// Chooses the download entry by the app's trademark; a trademark with no match gets the same
    /// entry as the third branch, and a null config gives null.
    /// </summary>
    PEDownLoadConfig GetDownWSPath(SitePEConfig peconfig)
    {
        if (peconfig != null)
        {
            string trademark = AppGlobals.AppInfo.Trademark;
            if (trademark == StringResources.eco(1380023466))
                return peconfig.FendaToNetDownloadConfig;
            if (trademark == StringResources.eco(1380023387))
                return peconfig.PPCBing;
            if (trademark == StringResources.eco(1380023365))
                return peconfig.FendaToDownloadConfig;
            return peconfig.FendaToDownloadConfig;
        }
        return null;
    }

    void DownloadJsonCompleted(SingleDownloadClient dc)
    {
        try
        {
            Logger.Info($"DownloadFile json sucess .....");

            // The expected hash comes from UserState and the actual hash from the saved file; the
            // restore runs only if both are non-blank and equal ignoring case, and otherwise the
            // file is deleted and the download reported as failed.
            var userstate = dc.UserState as Dictionary<string, object>;
            string filemd5 = string.Empty;
            if (userstate != null)
            {
                filemd5 = userstate["FileMD5"].ToString();
            }
            var sign = SystemInfo.ComputeFileMd5(dc.FilePath);
            if (!string.IsNullOrWhiteSpace(filemd5) && !string.IsNullOrWhiteSpace(sign) && sign.Equals(filemd5, StringComparison.OrdinalIgnoreCase))
                RunRestore();
            else
            {
                FileRemover.DeleteFileIfExists(dc.FilePath);
                DownloadPartition(ErrorCode.Failed_DownloadFail);
            }
        }
        catch (Exception ex)
        {
            DownloadPartition(ErrorCode.Failed_DownloadFail);
            Logger.Info(ex, ex.Message);
        }
    }
    #endregion
}
