/*
 * Builds disk-restore requests for a background service and runs the PE download chain that comes
 * before a system restore. SendDiskRestoreRequest maps the chosen source partitions onto a target
 * disk and works out target offsets and partition types. It stores the message in
 * diskRestoreSendInfo and sends it through the shared-memory pipe; BeginDiskRestoreAsync and
 * BeginPartitionRestoreAsync later reuse that stored message once a disk reload finishes. The PE
 * path runs StartPeDownload, OnDownloadCompleted, LoadPeConfigAndDownload, OnDownloadCompleted
 * again, then VerifyDownloadedFile and StartSystemRestore. Each step shares the
 * SingleDownloadClient singleton, whose UserState dictionary carries the expected MD5 between
 * steps, and failures go through ReportErrorOnUI.
 */
using AppResources = WindowsBackUp.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using WindowsBackUp.Models.LogMsgModel;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupBindingData.Enum;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using TS.MvvmLight.Threading;
using TS.Helper;
using TS.Language;
using CommonLib;
using TS.Downloader;
using WindowsBackUp.Models;
using WindowsBackUp.Helper;

/// <summary>
/// 磁盘恢复逻辑
/// </summary>
public sealed partial class RestoreViewModel : DiskViewModel
{
    #region 磁盘恢复

    /// <summary>
    /// 发送信息到service恢复磁盘
    /// </summary>
    private void SendDiskRestoreRequest(DiskPartitionManagerItem srcDptItems, DiskInfo destDiskInfo, string srcDptArchivePath)
    {
        Logger.Info("执行磁盘布局恢复");
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        List<RestoreDiskInfo> rdLst = new List<RestoreDiskInfo>();

        //'1.磁盘设置
        RestoreDiskInfo rd = new RestoreDiskInfo();
        rd.Disk_md5 = srcDptItems.DiskMD5;
        rd.Target_disk_path = destDiskInfo.Device_id;
        rd.Target_sector_size = destDiskInfo.Sector_size;
        // The target is re-initialised only when none of its partitions has the PhysicSPFileSystem
        // file system (an empty partition list also qualifies, since 0 == 0). It then takes the
        // source table type: GPT gives GPT, MBR gives MBR, and any other type gives NONE. If a
        // PhysicSP partition is present, the result is NONE and the existing layout is kept.
        rd.Init_disk_type = (destDiskInfo.Partitions.Count() == destDiskInfo.Partitions.Where(x => x.FileSystem.ToLower().Trim() != MiscValue.PhysicSPFileSystem).Count()) ? ((srcDptItems.DptType == PartitionTableType.GPT) ? InitDiskTableState.GPT : ((srcDptItems.DptType == PartitionTableType.MBR) ? InitDiskTableState.MBR : InitDiskTableState.NONE)) : InitDiskTableState.NONE; ;
        rd.Is_repair_boot = false; ;
        // A re-initialised disk has nothing to delete. Otherwise the offset of every non-PhysicSP
        // partition is listed, so those partitions are removed before the new ones are created.
        rd.Target_del_part_offsets = (rd.Init_disk_type != InitDiskTableState.NONE) ? new List<long>() : destDiskInfo.Partitions.Where(x => x.FileSystem.ToLower().Trim() != MiscValue.PhysicSPFileSystem).Select(x => x.Disk_offset).ToList();

        rd.Part_infos = new List<RestorePartitionInfo>();
        Logger.Info(string.Format("初始化磁盘类型：{0}", rd.Init_disk_type));
        // Target offsets start where the first non-PhysicSP partition starts, or at 0 when there
        // is none.
        long part_offset = destDiskInfo.Partitions.FirstOrDefault(x => x.FileSystem.ToLower().Trim() != MiscValue.PhysicSPFileSystem)?.Disk_offset ?? 0;
        // The index is -1 when no such partition exists and 0 when nothing precedes it; in both
        // cases the previous-partition values below stay 0.
        var firstPartition = destDiskInfo.Partitions.IndexOf(destDiskInfo.Partitions.FirstOrDefault(a => a.FileSystem.ToLower().Trim() != MiscValue.PhysicSPFileSystem));
        var prePartOffset = 0L;
        var prePartSize = 0d;
        // The partition just before the first usable one is the starting "previous partition" for
        // the logical-partition gap check further down.
        if (firstPartition > 0)
        {
            prePartOffset = destDiskInfo.Partitions[firstPartition - 1]?.Disk_offset ?? 0;
            prePartSize = destDiskInfo.Partitions[firstPartition - 1]?.Total_size ?? 0;
        }

        // Only chosen items are restored. The query is lazy, so it is evaluated when the loop
        // runs.
        var partitionManageItems = srcDptItems.PartitionManagerItems.Where(item => item.IsChoose);
        if (srcDptItems.DptType == PartitionTableType.MBR)
        {
            if (destDiskInfo.Partitions.Count() == destDiskInfo.Partitions.Where(a => a.FileSystem.ToLower().Trim() != MiscValue.PhysicSPFileSystem).Count())
            {
                // Offsets are handed out in loop order, so sorting by source offset keeps the MBR
                // partitions in their original disk order when the target is re-initialised.
                partitionManageItems = partitionManageItems.OrderBy(item => item.PartOffset);
            }
        }

        foreach (var psitm in partitionManageItems)
        {
            RestorePartitionInfo sp = new RestorePartitionInfo()
            {
                Source_volume_name = psitm.PartName,
                Source_letter = psitm.DriveLetter + MiscValue.DriveLetterColon,
                Source_part_offset = psitm.PartOffset,
                Target_letter = DriveLetterHelper.GetFirstUnusedDriveLetter(rd.Part_infos.Select(item => item.Target_letter).ToList()),
            };

            if (rd.Init_disk_type == InitDiskTableState.NONE)
            {
                //非空磁盘类型为MBR才需要计算初始化类型
                if (destDiskInfo.Dpt_type == PartitionTableType.MBR)
                {
                    // For an MBR target that is kept, the type depends on the number of chosen
                    // partitions, their total size, and how many primary partitions have already
                    // been assigned in this loop.
                    var getPartType = this.GetTargetPartType(destDiskInfo, destDiskInfo.Partitions.FirstOrDefault(d => d.FileSystem.ToLower().Trim() != "physicalsp"),
                        srcDptItems.PartitionManagerItems.Where(a => a.IsChoose).Count(),
                        srcDptItems.PartitionManagerItems.Where(a => a.IsChoose).Sum(x => x.PartSize),
                        rd.Part_infos.Where(x => x.Target_part_type == TargetPartType.MainPart).Count());

                    if (getPartType.canRestore)
                    {
                        sp.Target_part_type = getPartType.partType;
                    }
                    else
                    {
                        // Aborting clears diskRestoreSendInfo, so a later BeginDiskRestoreAsync or
                        // BeginPartitionRestoreAsync fails with ERROR_PARA; nothing is sent.
                        Logger.Info("目标磁盘分区达到上限，恢复退出");
                        diskRestoreSendInfo = null;
                        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                        return;
                    }
                }
                else
                {
                    sp.Target_part_type = TargetPartType.None;
                }

            }
            else
            {
                //将有数据分区的类型设置到磁盘上 
                if (rd.Init_disk_type == InitDiskTableState.MBR)
                {
                    sp.Target_part_type = TargetPartType.None;

                    // Only PRIMARY and LOGICAL are mapped; any other origin type keeps None.
                    switch (psitm.OriginType)
                    {
                        case (OriginPartitionType.PRIMARY):
                            sp.Target_part_type = TargetPartType.MainPart;
                            break;
                        case (OriginPartitionType.LOGICAL):
                            sp.Target_part_type = TargetPartType.LogicalPart;
                            break;
                    }
                }
                else
                {
                    sp.Target_part_type = TargetPartType.None;
                }
            }

            //判断新增添，当逻辑分区之间间隔为0时，进行强制间隔
            if (sp.Target_part_type == TargetPartType.LogicalPart)
            {
                if (prePartSize == 0)
                {
                    // With no previous size, the offset is forced to 1 MiB only when the previous
                    // offset is below 1 MiB; otherwise it is left unchanged.
                    part_offset = (prePartOffset - 1 * 1024 * 1024) < 0 ? 1 * 1024 * 1024 : part_offset;
                }
                else
                {
                    // Example: a previous offset of 1,048,576 plus a size of 104,857,600 ends at
                    // 105,906,176. A packed offset of 105,906,176 is then pushed to 106,954,752.
                    if (prePartOffset + prePartSize + 1 * 1024 * 1024 > part_offset)
                    {
                        part_offset = (long)(prePartOffset + prePartSize + 1 * 1024 * 1024);
                    }
                }
            }

            // This partition becomes the "previous" one for the next iteration's gap check.
            prePartSize = psitm.PartSize;
            prePartOffset = part_offset;
            sp.Target_part_offset = part_offset;
            // The next partition is packed directly after this one, using its source size; only
            // the logical-partition rule above adds a gap.
            part_offset += psitm.PartSize;
            rd.Part_infos.Add(sp);
        }



        rdLst.Add(rd);

        DiskRestorePipeMsgSendInfo msg = new DiskRestorePipeMsgSendInfo()
        {
            Backup_file_path = srcDptArchivePath,
            Disk_infos = rdLst,
        };
        // The message is kept so the Begin methods can resend it after a disk reload.
        diskRestoreSendInfo = msg;
        String msgJsonStrings = msg.SerializeJsonCaseName();
        // Data_size counts the JSON's bytes in the system default encoding, and the serialized
        // message object itself travels as Data.
        BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendMsg = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
        {
            Request_cmd = 3,
            Control_cmd = ControlCommand.BasicLib_PipeStatus_Normal,
            Module_id = TaskKind.BackUpAndRestore,
            Has_data = true,
            Data_size = System.Text.Encoding.Default.GetByteCount(msgJsonStrings),
            Data = msg
        };

        // Progress, elapsed time and start time are reset before sending, so the UI shows the new
        // operation from zero.
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;
        backupSourceText = destDiskInfo?.Name;
        isDiskPartRestoreStarted = true;
        restoreStartTime = DateTime.UtcNow;
        ConsumedTime = TimeSpan.Zero;
        RestoreProgressValue = 0;
        Logger.Info("发送恢复无数据分区信息");
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(sendMsg);    // 发送消息到service
        StartTimer(20000);
        ReportBackupSourceSummary(invokeType);
    }

    /// <summary>
    /// 准备磁盘恢复状态并在磁盘扫描完成后发送恢复请求
    /// </summary>
    private void BeginDiskRestoreAsync()
    {
        // The sender gets this view model and the stored message. Its SendRestoreRequest runs only
        // after the pipe's disk reload completes, and this method returns immediately.
        DiskRestoreSender sender = new DiskRestoreSender();
        sender.Owner = this;
        //准备恢复
        Logger.Info("准备恢复流程状态信息并等待界面线程响应");
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;
        // The message is null when SendDiskRestoreRequest never ran or aborted because the target
        // partition limit was reached.
        if (diskRestoreSendInfo == null)
        {
            RestoreErrorCode = ErrorCode.ERROR_PARA;
            RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
            Logger.Info("恢复任务添加数据为空");
            return;
        }

        sender.RequestInfo = diskRestoreSendInfo;
        // OnCompleted on the awaiter schedules the send as a continuation instead of blocking the
        // calling thread.
        var currAwaiter = PipeClient.GetInstance().LoadDisksAsync().GetAwaiter();
        currAwaiter.OnCompleted(new Action(sender.SendRestoreRequest));
    }

    /// <summary>
    /// 准备分区恢复状态并在磁盘扫描完成后发送恢复请求
    /// </summary>
    private void BeginPartitionRestoreAsync()
    {
        // This follows the same flow as BeginDiskRestoreAsync, using DiskRestoreRequestSender and
        // its SendInfo property.
        DiskRestoreRequestSender sender = new DiskRestoreRequestSender();
        sender.ViewModel = this;
        //准备恢复
        Logger.Info("准备恢复流程状态信息并等待界面线程响应");
        RestoreErrorCode = ErrorCode.Failed_Unkonow;
        RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessRestoring;
        if (diskRestoreSendInfo == null)
        {
            RestoreErrorCode = ErrorCode.ERROR_PARA;
            RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
            Logger.Info("恢复任务添加数据为空");
            return;
        }

        sender.SendInfo = diskRestoreSendInfo;
        var currAwaiter = PipeClient.GetInstance().LoadDisksAsync().GetAwaiter();
        currAwaiter.OnCompleted(new Action(sender.SendRestoreRequest));
    }

    /// <summary>
    /// 在界面线程上处理错误
    /// </summary>
    private void ReportErrorOnUI(ErrorCode errorCode)
    {
        // The handler carries the error code and this view model, so CleanUpDownloader can run on
        // the UI thread through DispatcherHelper.
        DownloadStopHandler handler = new DownloadStopHandler();
        handler.ErrorCode = errorCode;
        handler.Owner = this;
        DispatcherHelper.SyncRunOnUI(new Action(handler.CleanUpDownloader));
    }
    #endregion

    #region PE环境恢复准备/开始
    //准备1：检查/获取Config
    /// <summary>
    /// 判断是否下载链接文件
    /// </summary>
    private void StartPeDownload()
    {
        //准备3：进行空间判断
        try
        {
            isBackupCancelled = false;
            // The drive letters of the application folder and of the TEMP variable's root are
            // taken from the first character of each path root.
            var currentAppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var currentAppdrive = Path.GetPathRoot(currentAppPath).Substring(0, 1);
            var tempPath = Path.GetPathRoot(Environment.GetEnvironmentVariable(MiscValue.TempPath)).Substring(0, 1);
            var fromVolumeInfo = new DriveInfo(currentAppdrive);
            var tempVolumeInfo = new DriveInfo(tempPath);

            // Both drives need more than 943,718,400 bytes (900 × 1024 × 1024) free before any
            // download starts.
            if (fromVolumeInfo.AvailableFreeSpace > 943718400 && tempVolumeInfo.AvailableFreeSpace > 943718400)
            {
                Logger.Info(string.Format("当前磁盘分区：{0},{1},放置目的地:{2},{3}", new object[] { currentAppdrive, fromVolumeInfo.AvailableFreeSpace, tempPath, tempVolumeInfo.AvailableFreeSpace }));

                // The first download is the config file named by this URL, not the PE package
                // itself.
                var peConfigUrl = AppConfig.GetInstance().GetLastSetting();
                var directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\7z\";
                var fileName = Path.GetFileName(peConfigUrl);
                ShellCommands.DeletePath(Path.Combine(currentAppPath, @"PEDownload\" + fileName));

                SingleDownloadClient singleDownloadClient = SingleDownloadClient.Instance;
                // A null FileMD5 entry marks this as the config stage. OnDownloadCompleted ignores
                // completions whose UserState lacks the FileMD5 key.
                singleDownloadClient.UserState = new Dictionary<string, object>() { { "FileMD5", null } };
                // Handlers are removed before being added again, so repeated runs on the shared
                // singleton do not fire them twice; no progress handler is attached for the config
                // stage.
                singleDownloadClient.DownloadProgressChanged -= OnDownloadProgressChanged;
                singleDownloadClient.DownloadFileCompleted -= OnDownloadCompleted;
                singleDownloadClient.Dispose();

                singleDownloadClient.AutoReconnectTimes = 30;
                singleDownloadClient.DownloadFileCompleted += OnDownloadCompleted;
                Logger.Info(string.Format("PE文件：{0}将下载到目录和文件路径：{1}, 文件名:{2}", new object[] { peConfigUrl, directory, fileName }));
                singleDownloadClient.DownloadFileAsync(peConfigUrl, directory, fileName);
            }
            else
            {
                Logger.Info("PE下载目标磁盘空间不足");

                ReportErrorOnUI(ErrorCode.Failed_OutofSpace);
            }
        }
        catch (Exception ex)
        {
            ReportErrorOnUI(ErrorCode.Failed_Unkonow);
            Logger.Info(ex, ex.Message);
        }
    }
    //准备3：下载PE文件
    private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        try
        {
            // ProgressPercentage (0–100) becomes a fraction rounded to two places. For example, 99
            // gives 0.99, which is capped at 0.98, so the bar never reads complete before the MD5
            // check.
            double ProgressValue = Math.Round(((double)e.ProgressPercentage) / 100, 2);
            RestoreProgressValue = ProgressValue > 0.98 ? 0.98 : ProgressValue;
            ConsumedTime = DateTime.UtcNow - restoreStartTime;
        }
        catch
        { }
    }


    /// <summary>
    /// PE下载完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        // Cancelled downloads and completions not started by this chain are ignored.
        if (e.Cancelled || !(e.UserState is Dictionary<string, object>) ||
            !((Dictionary<string, object>)e.UserState).Keys.Contains("FileMD5"))
        {
            return;
        }

        if (e.Error != null)
        {
            Logger.Error(e.Error);

            ReportErrorOnUI(ErrorCode.Failed_NetWorkError);
            return;
        }

        // A .7z file name means the package stage has finished; any other name means the config
        // file has arrived.
        if (SingleDownloadClient.Instance.FileName.EndsWith(".7z"))
        {
            Logger.Info("PE下载完成");

            VerifyDownloadedFile();
        }
        else
        {
            Logger.Info("PE链接文件下载完成");

            LoadPeConfigAndDownload();
        }
    }

    /// <summary>
    /// 读取PE配置并下载PE文件
    /// </summary>
    private void LoadPeConfigAndDownload()
    {
        SingleDownloadClient synclient = null;
        FileStream contentFileStream = null;
        try
        {
            synclient = SingleDownloadClient.Instance;
            // Handlers are detached and the client is disposed before reuse, but FilePath still
            // identifies the config file just downloaded.
            synclient.DownloadFileCompleted -= OnDownloadCompleted;
            synclient.DownloadProgressChanged -= OnDownloadProgressChanged;
            synclient.UserState = new Dictionary<string, object>() { { "FileMD5", null } };
            synclient.Dispose();

            if (!File.Exists(synclient.FilePath))
            {
                Logger.Info(synclient.FilePath + "文件不存在");
                ReportErrorOnUI(ErrorCode.Failed_DownloadFail);
                return;
            }
            #region 获取配置文件版本类型
            SitePEConfig Sconfig = null;
            PEDownLoadConfig peDownConfig = null;
            using (contentFileStream = new FileStream(synclient.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader reader = new StreamReader(contentFileStream, Encoding.UTF8))
                {
                    // The config is read as UTF-8 JSON.
                    Sconfig = (reader.ReadToEnd()).DerializeJson<SitePEConfig>();
                }
            }

            peDownConfig = SelectPeDownloadConfig(Sconfig);
            // A null config also yields a null selection, so both cases fail as a download error.
            if (peDownConfig == null || Sconfig == null)
            {
                Logger.Info("解压失败，获取包文件类型失败");
                ReportErrorOnUI(ErrorCode.Failed_DownloadFail);
                return;
            }
            #endregion

            // Example: FileName "pe.iso" with Version "3" gives "pe_3.7z". The .7z ending routes
            // the next completion to VerifyDownloadedFile.
            backupFileName = Path.GetFileNameWithoutExtension(peDownConfig.FileName) + "_" + peDownConfig.Version + ".7z";
            //下载前先删除Folder文件夹中的PE切片文件
            foreach (var file in Directory.GetFiles(synclient.Folder, Path.GetFileNameWithoutExtension(peDownConfig.FileName) + "*").Where(IsNotMatchingBackupFile).ToList())
            {
                Logger.Info("删除PE缓存文件");
                FileRemover.DeleteFileIfExists(file);
            }

            synclient.AutoReconnectTimes = 30;
            synclient.DownloadFileCompleted += OnDownloadCompleted;
            synclient.DownloadProgressChanged += OnDownloadProgressChanged;
            // The expected MD5 travels in UserState, where VerifyDownloadedFile reads it back.
            synclient.UserState = new Dictionary<string, object>() { { "FileMD5", peDownConfig.FileMD5 } };
            synclient.DownloadFileAsync(peDownConfig.DownloadUrl, synclient.Folder, backupFileName);
        }
        catch (Exception ex)
        {
            ReportErrorOnUI(ErrorCode.Failed_DownloadFail);
            Logger.Info(ex, ex.Message);
        }
    }

    /// <summary>
    /// 获取PE下载配置文件
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    private PEDownLoadConfig SelectPeDownloadConfig(SitePEConfig config)
    {
        if (config != null)
        {
            // The entry is picked by comparing the app trademark with LanguageType names. ZH_TW
            // and any unlisted value share the default entry.
            switch (AppResources.AppInfo.Trademark)
            {
                case nameof(LanguageType.EN_US):
                    return config.FourDDiGNet;
                case nameof(LanguageType.ZH_CN):
                    return config.PPCBing;
                case nameof(LanguageType.ZH_TW):
                    return config.FourDDiG;
                default:
                    return config.FourDDiG;
            }
        }
        return null;
    }
    //准备4：文件下载完成处理
    /// <summary>
    /// 执行PE文件MD5检查
    /// </summary>
    private void VerifyDownloadedFile()
    {
        SingleDownloadClient synclient = null;
        string originPEMD5 = string.Empty;
        try
        {
            Logger.Info("开始检查文件MD5，执行文件移动操作");
            synclient = SingleDownloadClient.Instance;
            var userStateObj = synclient.UserState;
            if (userStateObj != null)
            {
                Dictionary<string, object> userStateDic = synclient.UserState as Dictionary<string, object>;
                if (userStateDic != null)
                {
                    // A missing or null FileMD5 leaves the expected hash empty, which forces the
                    // mismatch branch below.
                    originPEMD5 = userStateDic["FileMD5"]?.ToString();
                }
            }

            string checkPEMD5 = SystemInfo.ComputeFileMd5(synclient.FilePath);
            // The hashes are compared trimmed and case-insensitively. An empty value on either
            // side counts as a mismatch, so the file is deleted and a download failure is
            // reported.
            if (!string.IsNullOrWhiteSpace(originPEMD5) && !string.IsNullOrWhiteSpace(checkPEMD5) && checkPEMD5.Trim().Equals(originPEMD5.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                StartSystemRestore();
            }
            else
            {
                FileRemover.DeleteFileIfExists(synclient.FilePath);
                ReportErrorOnUI(ErrorCode.Failed_DownloadFail);
            }

        }
        catch (Exception ex)
        {
            ReportErrorOnUI(ErrorCode.Failed_DownloadFail);
            Logger.Info(ex, ex.Message);
        }

    }
    #endregion
}
