using AppResources = WindowsBackUp.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

// 系统还原的ViewModel
public sealed partial class SystemRestoreViewModel : DiskViewModel
{
    /// <summary>
    /// These are the request codes of the pipe protocol. Replies are sent on by the same code in
    /// AnalyseBackUpAndRestorePipeInfos.
    /// </summary>
    private const int PreviewDiskInfoRequestCmd = 10;
    private const int RestoreRequestCmd = 11;
    private const int PreviewBackupInfoRequestCmd = 20;
    /// <summary>
    /// This Data_type value marks a restore reply that carries progress figures.
    /// </summary>
    private const int ProgressDataType = 2;

    private DateTime restoreStartTime;
    private PreviewDiskInfo currentPreviewDiskInfo;
    private bool needRestore = false;
    private DiskInfo currentSysDiskInfo = null;
    private DiskRestorePipeMsgSendInfo restorePipeInfo = null;
    private PESystemBackupRestoreViewType systemRestoreViewType;
    private string backupFilePath = string.Empty;
    private string backupArchiveNameStr = string.Empty;
    private DateTime backupArchiveDateTime = default;
    private double sourceDiskUsedSize = 0;
    private double sourceDiskTotalSize = 0;
    private double targetDiskUsedSize = 0;
    private double targetDiskTotalSize = 0;
    private TimeSpan consumedTime = TimeSpan.Zero;
    private long needRestoreTotalSize = 0;
    private long haveRestoredSize = 0;
    private double restoreProgressValue = 0;
    private double restoredDiskSizeChangedValue = 0;
    private ErrorCode restoreErrorCode = ErrorCode.Failed_Unkonow;
    private DiskInfo displayedSysDiskInfo = null;
    private bool isBuiltPEEnv = true;

    public PESystemBackupRestoreViewType SystemRestorePEViewType
    {
        get { return systemRestoreViewType; }
        set
        {
            // The close button is disabled only while restoring and enabled again on success or
            // failure. Other states leave it as it is.
            if (systemRestoreViewType != value)
            {
                switch (value)
                {
                    case PESystemBackupRestoreViewType.SystemBackupRestoring:
                        {
                            Messenger.Default.Send<bool>(false, MsgType.IsEnabledWinCloseBtn);
                            break;
                        }
                    case PESystemBackupRestoreViewType.SystemBackupRestoreSuccess:
                    case PESystemBackupRestoreViewType.SystemBackupRestoreFailed:
                        {
                            Messenger.Default.Send<bool>(true, MsgType.IsEnabledWinCloseBtn);
                            break;
                        }
                    case PESystemBackupRestoreViewType.BackupNotExistImport:
                        break;
                    case PESystemBackupRestoreViewType.BackUpDataReading:
                        break;
                    case PESystemBackupRestoreViewType.SystemBackupRestoreGuid:
                        break;
                    default:
                        break;
                }
                systemRestoreViewType = value;
                RaisePropertyChanged("SystemRestorePEViewType");
            }
        }
    }

    /// <summary>
    /// 镜像文件名
    /// </summary>
    public string BackupArchiveNameStr
    {
        get { return backupArchiveNameStr; }
        set
        {
            if (backupArchiveNameStr != value)
            {
                backupArchiveNameStr = value;
                RaisePropertyChanged("BackupArchiveNameStr");
            }
        }
    }

    /// <summary>
    /// 镜像创建时间
    /// </summary>
    public DateTime BackupArchiveDateTime
    {
        get { return backupArchiveDateTime; }
        set
        {
            if (backupArchiveDateTime != value)
            {
                backupArchiveDateTime = value;
                RaisePropertyChanged("BackupArchiveDateTime");
            }
        }
    }

    /// <summary>
    /// 源硬盘已使用的空间大小
    /// </summary>
    public double SourceDiskUsedSize
    {
        get { return sourceDiskUsedSize; }
        set
        {
            if (sourceDiskUsedSize != value)
            {
                sourceDiskUsedSize = value;
                RaisePropertyChanged("SourceDiskUsedSize");
            }
        }
    }

    /// <summary>
    /// 源硬盘总容量
    /// </summary>
    public double SourceDiskTotalSize
    {
        get { return sourceDiskTotalSize; }
        set
        {
            if (sourceDiskTotalSize != value)
            {
                sourceDiskTotalSize = value;
                RaisePropertyChanged("SourceDiskTotalSize");
            }
        }
    }

    /// <summary>
    /// 目的硬盘已使用的空间大小
    /// </summary>
    public double TargetDiskUsedSize
    {
        get { return targetDiskUsedSize; }
        set
        {
            if (targetDiskUsedSize != value)
            {
                targetDiskUsedSize = value;
                RaisePropertyChanged("TargetDiskUsedSize");
            }
        }
    }

    /// <summary>
    /// 目的硬盘总容量
    /// </summary>
    public double TargetDiskTotalSize
    {
        get { return targetDiskTotalSize; }
        set
        {
            if (targetDiskTotalSize != value)
            {
                targetDiskTotalSize = value;
                RaisePropertyChanged("TargetDiskTotalSize");
            }
        }
    }


    /// <summary>
    /// 系统还原已用时间
    /// </summary>
    public TimeSpan ConsumedTime
    {
        get { return consumedTime; }
        set
        {
            if (consumedTime != value)
            {
                consumedTime = value;
                RaisePropertyChanged("ConsumedTime");
            }
        }
    }

    /// <summary>
    /// 需要还原的数据总大小
    /// </summary>
    public long NeedRestoreTotalSize
    {
        get { return needRestoreTotalSize; }
        set
        {
            if (needRestoreTotalSize != value)
            {
                needRestoreTotalSize = value;
                RaisePropertyChanged("NeedRestoreTotalSize");
            }
        }
    }

    /// <summary>
    /// 已经还原
    /// </summary>
    public long HaveRestoredSize
    {
        get { return haveRestoredSize; }
        set
        {
            if (haveRestoredSize != value)
            {
                haveRestoredSize = value;
                RaisePropertyChanged("HaveRestoredSize");
            }
        }
    }

    /// <summary>
    /// 系统还原进度数值
    /// </summary>
    public double RestoreProgressValue
    {
        get { return restoreProgressValue; }
        set
        {
            // Zero is always accepted so a new run can reset the bar. Any other value is kept only
            // if it is larger than the current one and at most 1. So a late 0.35 after 0.40 is
            // dropped, and so is any value above 1.
            if (value == 0)
            {
                restoreProgressValue = value;
                this.RaisePropertyChanged("RestoreProgressValue");
            }
            else
            {
                if (restoreProgressValue < value && value <= 1)
                {
                    restoreProgressValue = value;
                    this.RaisePropertyChanged("RestoreProgressValue");
                }
            }
        }
    }

    /// <summary>
    /// 还原后，磁盘容量的变化值
    /// </summary>
    public double RestoredDiskSizeChangedValue
    {
        get { return restoredDiskSizeChangedValue; }
        set
        {
            if (restoredDiskSizeChangedValue != value)
            {
                restoredDiskSizeChangedValue = value;
                RaisePropertyChanged("RestoredDiskSizeChangedValue");
            }
        }
    }

    public ErrorCode RestoreErrorCode
    {
        get
        {
            return restoreErrorCode;
        }

        set
        {
            if (restoreErrorCode != value)
            {
                restoreErrorCode = value;
                RaisePropertyChanged("RestoreErrorCode");
            }
        }
    }

    /// <summary>
    /// This is the copy that the view binds to. CaseDiskInfosDisplay always sets it together with
    /// currentSysDiskInfo.
    /// </summary>
    public DiskInfo CurreentSysDiskInfo
    {
        get { return displayedSysDiskInfo; }
        set
        {
            if (displayedSysDiskInfo != value)
            {
                displayedSysDiskInfo = value;
                RaisePropertyChanged("CurreentSysDiskInfo");
            }
        }
    }

    public bool IsBuiltPEEnv
    {
        get { return isBuiltPEEnv; }
        set
        {
            if (isBuiltPEEnv != value)
            {
                isBuiltPEEnv = value;
                RaisePropertyChanged("IsBuiltPEEnv");
            }
        }
    }
    #region 命令

    // 页面加载完成后执行（后置页面）
    public DelegateCommand ExecuteOnPageLoadedSecCommand
    {
        get { return new DelegateCommand(InitializedPageView); }
    }


    public DelegateCommand ExecuteImportBackUpFileRestore
    {
        get { return new DelegateCommand(new Action(ExecuteImportBackUpFileRestoreAction)); }
    }


    public DelegateCommand ExecuteNotStartedYetCommand
    {
        get { return new DelegateCommand(new Action(ExecuteNotStartedYetCommandAction)); }
    }
    //系统还原
    public DelegateCommand ExecuteStartSystemBackupRestoreCommand
    {
        get { return new DelegateCommand(new Action(ExecuteStartSystemBackupRestoreCommandAction)); }
    }

    public DelegateCommand ExecuteRestoreSuccessOkCommand
    {
        get { return new DelegateCommand(new Action(ExecuteRestoreSuccessOkCommandAction)); }
    }

    public DelegateCommand ExecuteRestoreFailedRetryCommand
    {
        get { return new DelegateCommand(new Action(ExecuteRestoreFailedRetryCommandAction)); }
    }


    #endregion

    protected override void OnPageUnloaded()
    {
        base.OnPageUnloaded();
        // Only the pipe message registration is removed on unload.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
    }

    /// <summary>
    /// 管道下发的消息
    /// </summary>
    private void Messenger_UpdateDiskMsgReceived(MsgType msg)
    {
        UpdateDiskAndPartAsync();
    }

    /// <summary>
    /// 获取到了磁盘信息，更新磁盘里面的数据
    /// </summary>
    protected override void UpdateDiskAndPartAsync()
    {
        if (!PipeClient.GetInstance().HasDisks())
        {
            return;
        }

        // Target disk figures are refreshed only before a restore starts. During and after the
        // restore they keep the values the size change was computed from.
        if (this.SystemRestorePEViewType != PESystemBackupRestoreViewType.SystemBackupRestoring
            && this.SystemRestorePEViewType != PESystemBackupRestoreViewType.SystemBackupRestoreSuccess
            && this.SystemRestorePEViewType != PESystemBackupRestoreViewType.SystemBackupRestoreFailed)
        {
            RestoreConfigHelper.UpdateCurrentDiskHardwareInfos();
            // The display update runs on the UI thread because it sets bound properties.
            DispatcherHelper.AsyncRunOnUI(new Action(CaseDiskInfosDisplay));
        }
    }

    /// <summary>
    /// If needRestore is true, a restore was sent, so this path reports a failure. If it is false,
    /// the view shows "no backup file" and moves to the import view.
    /// </summary>
    protected override void OnDiskRefreshed()
    {
        base.OnDiskRefreshed();

        StopTimer();
        Logger.Info("isNeedShutdown-->" + needRestore);
        if (needRestore)
        {
            this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
        }
        else
        {
            DialogService.StartAsyncDialog(AppResources.LanguageManager.Translate("当前系统没有备份文件"), AppResources.LanguageManager.Translate("无法还原"), string.Empty, MessageLevel.Information);
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.BackupNotExistImport;
        }
    }

    /// <summary>
    /// Picks a backup file and reads it as ToGetRestoreFile does with the configured one; a
    /// cancelled dialog changes nothing.
    /// </summary>
    private void ExecuteImportBackUpFileRestoreAction()
    {
        using (var dialog = new System.Windows.Forms.OpenFileDialog())
        {
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dialog.Filter = $"{"BackUp File"}(*{WindowsBackUp.Models.Common.Constant.BackupExtensionStr})|*{WindowsBackUp.Models.Common.Constant.BackupExtensionStr}";
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            RegisterSendMsg(dialog.FileName);
        }
    }

    /// <summary>
    /// Keeps the first disk of a good preview and shows the guide page, from which the restore
    /// starts; a failed or empty preview shows the failure page.
    /// </summary>
    private void SendRestoreParaInfo2UI(DiskPreviewPipeMsgReceiveInfo diskPreviewPipeMsgReceiveInfo, bool isSuccess)
    {
        if (!isSuccess || diskPreviewPipeMsgReceiveInfo?.Disks == null || diskPreviewPipeMsgReceiveInfo.Disks.Count == 0)
        {
            this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
            return;
        }
        this.currentPreviewDiskInfo = diskPreviewPipeMsgReceiveInfo.Disks[0];
        this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreGuid;
    }

    // 注册从给UI发送的相应的消息
    private void RegisterSendMsg(string filePath)
    {
        BackupFileTypePreviewSendInfo backupFileTypePreviewInfo = new BackupFileTypePreviewSendInfo();
        backupFileTypePreviewInfo.Backup_file_path = filePath;

        string sendStr = SerializableHelper.SerializeJsonCaseName(backupFileTypePreviewInfo);

        BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> sendJson = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>();
        sendJson.Request_cmd = PreviewBackupInfoRequestCmd;
        sendJson.Control_cmd = ControlCommand.Pipe_control_message;
        sendJson.Module_id = BackupScenario.BackUpAndRestore;
        sendJson.Has_data = true;
        // Data_size is the byte length of the serialized JSON using Encoding.Default, which is the
        // system ANSI code page on .NET Framework.
        sendJson.Data_size = Encoding.Default.GetByteCount(sendStr);
        sendJson.Data = backupFileTypePreviewInfo;

        this.backupFilePath = filePath;
        // needRestore is cleared so that a refresh at this stage leads to "no backup file", not to
        // "restore failed".
        this.needRestore = false;

        this.SystemRestorePEViewType = PESystemBackupRestoreViewType.BackUpDataReading;

        // This first request is sent off the UI thread, and a 10 s timer waits for the reply.
        _ = Task.Run(() =>
        {
            SharedMemoryPipeClient.GetInstance().SendSucceeded(sendJson);
        });
        this.StartTimer(10000);
    }

    /// <summary>
    /// 还原引用
    /// </summary>
    private void SendRestoreBackUpData()
    {
        Logger.Info("sousou:" + backupFilePath);
        DiskPreviewPipeMsgSendInfo diskPreviewPipeMsgSendInfo = new DiskPreviewPipeMsgSendInfo();
        diskPreviewPipeMsgSendInfo.Backup_file_path = backupFilePath;
        BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo> preScreenSendJson = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>();
        preScreenSendJson.Request_cmd = PreviewDiskInfoRequestCmd;
        preScreenSendJson.Control_cmd = ControlCommand.Pipe_control_message;
        preScreenSendJson.Module_id = BackupScenario.BackUpAndRestore;
        preScreenSendJson.Has_data = true;

        string jsonDaa = SerializableHelper.SerializeJsonCaseName(diskPreviewPipeMsgSendInfo);
        preScreenSendJson.Data_size = Encoding.Default.GetByteCount(jsonDaa);
        preScreenSendJson.Data = diskPreviewPipeMsgSendInfo;

        BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo> pipeSendInfo = preScreenSendJson;

        // needRestore is cleared again because no restore has been sent yet. The preview reply has
        // 20 s to arrive.
        this.needRestore = false;
        SharedMemoryPipeClient.GetInstance().SendSucceeded(pipeSendInfo);
        this.StartTimer(20000);
    }

    /// <summary>
    /// 通知子引用，开启还原过程
    /// </summary>
    private void SendRestoreParaInfo2UI(PreviewDiskInfo previewDiskInfo, DiskInfo currSysDiskInfo, string backupRestoreArchiveStr)
    {
        // If the image preview or the target disk is missing, the view shows failure and nothing
        // is sent to the service.
        if (previewDiskInfo == null || currSysDiskInfo == null)
        {
            Logger.Info("镜像解析失败");
            this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
            return;
        }

        Logger.Info("开始-->通知子引用，开启还原过程");
        this.RestoreErrorCode = ErrorCode.None;

        List<RestoreDiskInfo> restoreDiskInfo = new List<RestoreDiskInfo>();
        RestoreDiskInfo diskInfo = new RestoreDiskInfo();
        diskInfo.Disk_md5 = previewDiskInfo.Disk_md5;
        diskInfo.Target_disk_path = currSysDiskInfo.Device_id;
        diskInfo.Target_sector_size = currSysDiskInfo.Sector_size;

        // GPT and MBR images restore with that table type. Any other table type becomes NONE,
        // which means existing partitions are deleted and new offsets are worked out below.
        diskInfo.Init_disk_type = (previewDiskInfo.Dpt_type == PartitionTableType.GPT) ?
            InitDiskTableState.GPT : ((previewDiskInfo.Dpt_type == PartitionTableType.MBR) ? InitDiskTableState.MBR : InitDiskTableState.NONE);
        diskInfo.Is_repair_boot = true;

        if (diskInfo.Init_disk_type == InitDiskTableState.NONE)
        {
            // Only for NONE are existing partitions listed for deletion. Entries at offset 0 and
            // dynamic volumes are left out of the list.
            diskInfo.Target_del_part_offsets = currSysDiskInfo.Partitions.Where(t => (t.Part_offset > 0) && (!t.IsDynVol)).Select(t => t.Part_offset).ToList();
        }
        else
        {
            diskInfo.Target_del_part_offsets = new List<long>();
        }

        diskInfo.Part_infos = new List<RestorePartitionInfo>();
        Logger.Info(string.Format("diskInfo.InitDiskType:{0}", diskInfo.Init_disk_type));
        // 1048576 bytes (1 MiB) is both the first partition's start and the gap left before each
        // logical partition.
        long startOffset = 1048576;
        long currentOffset = 0;
        double currentPartitionSize = 0;
        List<PreviewPartitionInfo> parts = previewDiskInfo.Parts.ToList();
        // MBR partitions are sorted by offset so that the sequential layout and the drive-letter
        // order follow disk order.
        if (previewDiskInfo.Dpt_type == PartitionTableType.MBR)
        {
            // 如果备份介质为mbr分区盘，需要正确排序分区信息
            parts = parts.OrderBy(x => x.Part_offset).ToList();
        }



        foreach (PreviewPartitionInfo itemPartInfo in parts)
        {
            RestorePartitionInfo partInfo = new RestorePartitionInfo();
            partInfo.Source_part_offset = itemPartInfo.Part_offset;
            //判断镜像分区类型，修改分盘模块分区目标盘符赋值
            if ((itemPartInfo.Partition_type == PartitionType.Normal) || (itemPartInfo.Partition_type == PartitionType.ESP))
            {
                // The letter is chosen against the letters already given in this plan, so no two
                // restored partitions get the same letter.
                partInfo.Target_letter = DriveLetterHelper.GetFirstUnusedDriveLetter(diskInfo.Part_infos.Select(t => t.Target_letter).ToList());
            }
            else
            {
                Logger.Info(string.Format("itemPartInfo.Partition_type:{0},Part_offset:{1},itemPartInfo.Part_size:{2},itemPartInfo.Part_name:{3}", itemPartInfo.Partition_type,
                    itemPartInfo.Part_offset, itemPartInfo.Part_size, itemPartInfo.Part_name));
                // Partitions other than Normal or ESP get a letter only when their source letter
                // is not the text "not"; otherwise they get none.
                partInfo.Target_letter = (itemPartInfo.Drive_letter != "not") ?  DriveLetterHelper.GetFirstUnusedDriveLetter(diskInfo.Part_infos.Select(t => t.Target_letter).ToList()) :
                    string.Empty;
            }

            if (diskInfo.Init_disk_type == InitDiskTableState.NONE)
            {
                //如果是原始未分区磁盘，重新计算还原后的分区参数
                if (currSysDiskInfo.Dpt_type == PartitionTableType.MBR)
                {
                    // The MBR check uses the first partition on the target with an offset above
                    // zero. It is checked against the count and total size of all image
                    // partitions.
                    var mainPreviewPartinfo = currSysDiskInfo.Partitions.FirstOrDefault(p => p.Part_offset > 0);
                    int mainPartCount = parts.Count();
                    long mainPartTotal = parts.Sum(x => x.Part_size);
                    //MBR扩展分区是主分区占用，逻辑分区占用的数量
                    int extendCount = diskInfo.Part_infos.Where(p => p.Target_part_type == TargetPartType.ExtendPart).Count();
                    //判断这个分区是否需要是逻辑分区或者主分区
                    CheckMBRPartResultData checkMBRPartResultData = CheckPartType(currSysDiskInfo, mainPreviewPartinfo, mainPartCount, mainPartTotal, extendCount);
                    // When the check fails, Target_part_type is left at the value
                    // RestorePartitionInfo was created with.
                    if (checkMBRPartResultData.Check_Result)
                    {
                        partInfo.Target_part_type = checkMBRPartResultData.PartType;
                    }
                    else
                    {
                        Logger.Info("MBR分区类型检查未通过");
                    }
                }
                else
                {
                    partInfo.Target_part_type = TargetPartType.None;
                }
            }
            else
            {
                // 强制写入主分区，源镜像没有备份主分区类型信息
                if (diskInfo.Init_disk_type == InitDiskTableState.MBR)
                {
                    partInfo.Target_part_type = TargetPartType.None;
                    switch (itemPartInfo.Origin_partition_type)
                    {
                        case OriginPartitionType.PRIMARY:
                            partInfo.Target_part_type = TargetPartType.MainPart;
                            break;
                        case OriginPartitionType.LOGICAL:
                            partInfo.Target_part_type = TargetPartType.LogicalPart;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    partInfo.Target_part_type = TargetPartType.None;
                }
            }



            // On an uninitialised target, partitions are laid out one after another from
            // startOffset, ignoring their source offsets. For example, a 100 MiB partition at
            // 1048576 moves startOffset to 105906176. A logical partition after it is pushed 1 MiB
            // further, to 106954752.
            if (diskInfo.Init_disk_type == InitDiskTableState.NONE)
            {
                Logger.Info("判断之前-->顺序排布");
                if (partInfo.Target_part_type == TargetPartType.LogicalPart)
                {
                    if (currentPartitionSize == 0)
                    {
                        // With no earlier partition, currentOffset is 0, so a first logical
                        // partition starts at 1048576.
                        startOffset = ((currentOffset - 1048576) < 0) ? 1048576 : startOffset;
                    }
                    else
                    {
                        // A logical partition needs a 1 MiB gap after the end of the previous
                        // partition. startOffset is moved only if it does not already leave that
                        // gap.
                        if (currentOffset + currentPartitionSize + 1048576 > startOffset)
                        {
                            startOffset = (long)(currentOffset + (currentPartitionSize + 1048576));
                        }
                    }
                }
                currentPartitionSize = itemPartInfo.Part_size;
                currentOffset = startOffset;
                partInfo.Source_volume_name = itemPartInfo.Part_name;
                partInfo.Source_letter = itemPartInfo.Drive_letter;
                partInfo.Target_part_offset = startOffset;
                startOffset += itemPartInfo.Part_size;
            }
            else
            {

                currentPartitionSize = itemPartInfo.Part_size;
                currentOffset = itemPartInfo.Part_offset;
                partInfo.Source_volume_name = itemPartInfo.Part_name;
                partInfo.Source_letter = itemPartInfo.Drive_letter;
                partInfo.Target_part_offset = itemPartInfo.Part_offset;
                startOffset += itemPartInfo.Part_size;
            }
            diskInfo.Part_infos.Add(partInfo);
        }
        restoreDiskInfo.Add(diskInfo);

        DiskRestorePipeMsgSendInfo preScreenSend = new DiskRestorePipeMsgSendInfo();
        preScreenSend.Backup_file_path = backupRestoreArchiveStr;
        preScreenSend.Disk_infos = restoreDiskInfo;

        this.restorePipeInfo = preScreenSend;

        string exportSendStart = SerializableHelper.SerializeJsonCaseName(preScreenSend);
        BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendLogStart = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>();
        sendLogStart.Request_cmd = RestoreRequestCmd;
        sendLogStart.Control_cmd = ControlCommand.Pipe_control_message;
        sendLogStart.Module_id = BackupScenario.BackUpAndRestore;
        sendLogStart.Has_data = true;
        sendLogStart.Data_size = Encoding.Default.GetByteCount(exportSendStart);
        sendLogStart.Data = preScreenSend;
        // The view switches to Restoring before the request is sent, which also disables the close
        // button. needRestore is set next, so a later disk refresh reports failure rather than "no
        // backup file".
        this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoring;
        this.restoreStartTime = DateTime.UtcNow;

        this.ConsumedTime = TimeSpan.Zero;
        this.RestoreProgressValue = 0f;
        // This is source used size minus target used size. For example, 60 used in the image and
        // 80 used on the target gives -20.
        this.RestoredDiskSizeChangedValue = this.SourceDiskUsedSize - this.TargetDiskUsedSize;
        Logger.Info(string.Format("开启系统还原操作,目标硬盘已有容量=[{0}],源镜像已有容量=[{1}]", this.TargetDiskUsedSize, this.SourceDiskUsedSize));
        this.needRestore = true;

        // The disk service is marked busy before the request goes out.
        // RecvRestoreCompletedPipeClient clears the flag.
        PipeClient.GetInstance().IsExcuting = true;
        Logger.Info("以上处理，就是打包发送到Backup模块开启系统还原操作");
        SharedMemoryPipeClient.GetInstance().SendSucceeded(sendLogStart);

        // The restore request waits 20 s for a reply. Each reply that arrives stops this timer.
        this.StartTimer(20000);
    }

    /// <summary>
    /// Every existing partition with an offset above zero is deleted, including dynamic volumes.
    /// Each image partition is placed back at its source offset with a new drive letter and no
    /// partition type.
    /// </summary>
    private void SendRestoreParaInfo2UINotPartitioned(PreviewDiskInfo previewDiskInfo, DiskInfo currSysDiskInfo, string backupRestoreArchiveStr)
    {
        if (previewDiskInfo == null || currSysDiskInfo == null)
        {
            Logger.Info("镜像解析失败");
            this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
            return;
        }

        Logger.Info("开始-->通知子引用，开启还原过程");
        this.RestoreErrorCode = ErrorCode.None;

        List<RestoreDiskInfo> restoreDiskInfo = new List<RestoreDiskInfo>();
        RestoreDiskInfo diskInfo = new RestoreDiskInfo();
        diskInfo.Disk_md5 = previewDiskInfo.Disk_md5;
        diskInfo.Target_disk_path = currSysDiskInfo.Device_id;
        diskInfo.Target_sector_size = currSysDiskInfo.Sector_size;

        diskInfo.Init_disk_type = InitDiskTableState.NONE;
        diskInfo.Is_repair_boot = true;

        diskInfo.Target_del_part_offsets = currSysDiskInfo.Partitions.Where(t => (t.Part_offset > 0)).Select(t => t.Part_offset).ToList();

        diskInfo.Part_infos = new List<RestorePartitionInfo>();
        foreach (PreviewPartitionInfo itemPartInfo in previewDiskInfo.Parts.ToList())
        {
            RestorePartitionInfo partInfo = new RestorePartitionInfo();
            partInfo.Source_volume_name = itemPartInfo.Part_name;
            partInfo.Source_letter = itemPartInfo.Drive_letter;
            partInfo.Source_part_offset = itemPartInfo.Part_offset;
            partInfo.Target_part_offset = itemPartInfo.Part_offset;

            partInfo.Target_letter = DriveLetterHelper.GetFirstUnusedDriveLetter(diskInfo.Part_infos.Select(t => t.Target_letter).ToList());
            partInfo.Target_part_type = TargetPartType.None;
            diskInfo.Part_infos.Add(partInfo);

        }
        restoreDiskInfo.Add(diskInfo);

        DiskRestorePipeMsgSendInfo preScreenSend = new DiskRestorePipeMsgSendInfo();
        preScreenSend.Backup_file_path = backupRestoreArchiveStr;
        preScreenSend.Disk_infos = restoreDiskInfo;

        this.restorePipeInfo = preScreenSend;

        string exportSendStart = SerializableHelper.SerializeJsonCaseName(preScreenSend);
        BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendLogStart = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>();
        sendLogStart.Request_cmd = RestoreRequestCmd;
        sendLogStart.Control_cmd = ControlCommand.Pipe_control_message;
        sendLogStart.Module_id = BackupScenario.BackUpAndRestore;
        sendLogStart.Has_data = true;
        sendLogStart.Data_size = Encoding.Default.GetByteCount(exportSendStart);
        sendLogStart.Data = preScreenSend;
        this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoring;
        this.restoreStartTime = DateTime.UtcNow;

        this.ConsumedTime = TimeSpan.Zero;
        this.RestoreProgressValue = 0f;
        this.RestoredDiskSizeChangedValue = this.SourceDiskUsedSize - this.TargetDiskUsedSize;
        Logger.Info(string.Format("开启系统还原操作,目标硬盘已有容量=[{0}],源镜像已有容量=[{1}]", this.TargetDiskUsedSize, this.SourceDiskUsedSize));
        this.needRestore = true;

        PipeClient.GetInstance().IsExcuting = true;
        Logger.Info("以上处理，就是打包发送到Backup模块开启系统还原操作");
        SharedMemoryPipeClient.GetInstance().SendSucceeded(sendLogStart);

        this.StartTimer(20000);
    }
    /// <summary>
    /// 22年10月1日起初始化视图放这个函数里
    /// </summary>
    private void InitializedPageView()
    {
        //最新需求要求  不管从已备份界面点击还是备份页面转到
        //都要从新进行一下数据统计展示。 确保没有出现丢失信息
        //最好就是重新跑下流程。
        Messenger.Default.Unregister(this);
        // The disk-update handler is registered before the scan is started, so the scan result is
        // not missed.
        Messenger.Default.Register<MsgType>(this, MsgType.UpdateDisk, Messenger_UpdateDiskMsgReceived, true);
        UpdateDiskAndPartAsync();
        //重新定义需要进行的这部分业务逻辑
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, Messenger_BackUpAndRestoreMsgReceived, true);
        // The pipe handler is registered before the first request is sent, so the reply has a
        // receiver.
        ToGetRestoreFile();
    }
    /// <summary>
    /// 执行流程
    /// </summary>
    private void Messenger_BackUpAndRestoreMsgReceived(BaseLibCommunicationInfo<string> pipeMsg)
    {
        AnalyseBackUpAndRestorePipeInfos(pipeMsg);
    }
    #region Action相关函数

    /// <summary>
    /// 之前不存在备份镜像
    /// </summary>
    private void ExecuteNotStartedYetCommandAction()
    {
        Logger.Info("enter-->ExecuteNotStartedYetCommandAction");
        ShellCommands.TryRunShellAlternate();

    }

    private void ExecuteStartSystemBackupRestoreCommandAction()
    {
        Logger.Info("enter-->ExecuteStartSystemBackupRestoreCommandAction");
        // Nothing happens while another disk operation is running.
        if (!DiskFuncIsNotRuning())
        {
            return;
        }
        if (this.currentSysDiskInfo == null)
        {
            DialogService.StartAsyncDialog(AppResources.LanguageManager.Translate("无法获取系统硬盘,请退出还原重进"), AppResources.LanguageManager.Translate("无法还原"), null, MessageLevel.Warning);
            return;
        }
        if (this.currentPreviewDiskInfo == null)
        {
            Logger.Info("still can't get backup info");
            return;
        }
        if (string.IsNullOrEmpty(this.backupFilePath) || !File.Exists(this.backupFilePath))
        {
            Logger.Info("还原镜像文件不存在");
            DialogService.StartAsyncDialog(AppResources.LanguageManager.Translate("还原镜像文件不存在，请确认文件是否丢失！"), AppResources.LanguageManager.Translate("无法还原"), null, MessageLevel.Warning);
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreGuid;
            return;
        }

        // The target must be at least as large as the disk the image was taken from.
        if (this.currentSysDiskInfo.Total_size < this.currentPreviewDiskInfo.Disk_size)
        {
            DialogService.StartAsyncDialog(AppResources.LanguageManager.Translate("目标硬盘容量不足，无法进行还原，请更换一个硬盘再试"), AppResources.LanguageManager.Translate("无法还原"), null, MessageLevel.Warning);
            return;
        }
        string archiveLetter = string.Empty;
        // For example, a path such as "D:\img.bak" gives "D". A restore is refused if that letter
        // belongs to a used, non-reserved partition on the target disk.
        archiveLetter = Path.GetPathRoot(this.backupFilePath).Substring(0, 1);

        if (this.currentSysDiskInfo.Partitions.Any(part => !part.IsUnallocated && !part.IsSystemReserved() && part.Drive_letter == archiveLetter))
        {
            Logger.Info("签名的备份盘符在硬盘上存在");
            DialogService.StartAsyncDialog(AppResources.LanguageManager.Translate("还原镜像文件所在分区无法还原，请将备份镜像放到其他盘符处。"), AppResources.LanguageManager.Translate("无法还原"), null, MessageLevel.Warning);
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreGuid;
            return;
        }

        // 确认还原窗口
        if (!DialogService.ShowSyncBoolDialog(
           AppResources.LanguageManager.Translate("还原开始后，请勿强制关机，否则会导致还原失败，确定重启吗？"),
           AppResources.LanguageManager.Translate("无法还原"),
           AppResources.LanguageManager.Translate("确定"),
           MessageLevel.Warning))
        {
            return;
        }

        SendRestoreParaInfo2UI(this.currentPreviewDiskInfo, this.currentSysDiskInfo, this.backupFilePath);
    }
    private void ExecuteRestoreSuccessOkCommandAction()
    {
        Logger.Info("enter-->ExecuteRestoreSuccessOkCommandAction");
        ShellCommands.TryRunShellAlternate();
    }

    private void ExecuteRestoreFailedRetryCommandAction()
    {
        Logger.Info("enter-->ExecuteRestoreFailedRetryCommandAction");
        this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
        SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoring;
        this.restoreStartTime = DateTime.UtcNow;
        this.ConsumedTime = TimeSpan.Zero;
        this.RestoreProgressValue = 0f;
        // Retry resends the plan from the last restore attempt. If no plan was ever built, the
        // view shows failure with ERROR_PARA.
        if (restorePipeInfo == null)
        {
            this.RestoreErrorCode = ErrorCode.ERROR_PARA;
            this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
            Logger.Info("pipeProxy==null");
            return;
        }
        DiskRestorePipeMsgSendInfo restoreInfo = this.restorePipeInfo;
        // The restore is queued only after a fresh disk scan has finished.
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(() =>
        {
            LoopSender.Instance.AddSendMsg(restoreInfo);
        });
    }
    #endregion 

    private CheckMBRPartResultData CheckPartType(DiskInfo diskInfo, PartitionInfo current, int mainPartCount, long mainPartTotal, int extendCount)
    {
        CheckMBRPartResultData checkMBRPartResultData = new CheckMBRPartResultData();
        if (diskInfo.Dpt_type == PartitionTableType.MBR)
        {
            // afterBackupPartCount is the number of image partitions not yet planned as extended
            // partitions. mainPartCountNew counts the target partitions with an offset above zero,
            // excluding ESP, plus extendCount.
            int afterBackupPartCount = mainPartCount - extendCount;
            int mainPartCountNew = diskInfo.Partitions.Count(p => p.Part_offset > 0 && p.Partition_type != PartitionType.ESP) + extendCount;
            bool existExtendPartition = diskInfo.Partitions.Any(p => p.Origin_partition_type == OriginPartitionType.LOGICAL);
            // Only a primary or unpartitioned-primary current partition is checked against the
            // four-entry MBR table. Any other partition is planned as logical and only needs room
            // for its data plus its 1 MiB gaps.
            if (current.Origin_partition_type == OriginPartitionType.PRIMARY || current.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
            {
                switch (mainPartCountNew)
                {
                    case 0:
                    {
                        // With no counted partitions on the target, all image partitions are
                        // placed as logical partitions.
                        checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal + GetAlignedDisk(diskInfo, current, afterBackupPartCount);
                        checkMBRPartResultData.PartType = TargetPartType.LogicalPart;
                        return checkMBRPartResultData;
                    }
                    case 1:
                    case 2:
                    case 3:
                    {
                        // A single primary image partition can stay primary if the current
                        // partition is large enough.
                        if (afterBackupPartCount == 1 && current.Origin_partition_type == OriginPartitionType.PRIMARY)
                        {
                            checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal;
                            checkMBRPartResultData.PartType = TargetPartType.MainPart;
                            return checkMBRPartResultData;
                        }

                        // If the planned and existing partitions together need no more than three
                        // entries, they stay primary.
                        if (afterBackupPartCount + mainPartCountNew <= 3)
                        {
                            checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal;
                            checkMBRPartResultData.PartType = TargetPartType.MainPart;
                            return checkMBRPartResultData;
                        }

                        // With no logical partition already on the target, an extended partition
                        // can be made, so the partitions go in as logical.
                        if (!existExtendPartition)
                        {
                            checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal + GetAlignedDisk(diskInfo, current, afterBackupPartCount);
                            checkMBRPartResultData.PartType = TargetPartType.LogicalPart;
                            return checkMBRPartResultData;
                        }

                        PartitionInfo firstPartitions = diskInfo.Partitions.FirstOrDefault(p => p.Origin_partition_type == OriginPartitionType.PRIMARY);
                        PartitionInfo lastPartition = diskInfo.Partitions.LastOrDefault(p => p.Origin_partition_type == OriginPartitionType.PRIMARY);

                        // When logical partitions already exist, the check fails if a primary
                        // partition lies between the current partition and the outer primary
                        // partition on that side.
                        if (current.Index > lastPartition.Index)
                        {
                            for (int i = diskInfo.Partitions.IndexOf(lastPartition) + 1; i < diskInfo.Partitions.IndexOf(current); i++)
                            {
                                if (diskInfo.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                {
                                    checkMBRPartResultData.Check_Result = false;
                                    checkMBRPartResultData.PartType = TargetPartType.None;
                                    return checkMBRPartResultData;
                                }
                            }
                        }

                        if (current.Index < firstPartitions.Index)
                        {
                            for (int i = diskInfo.Partitions.IndexOf(firstPartitions) - 1; i > diskInfo.Partitions.IndexOf(current); i--)
                            {
                                if (diskInfo.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                {
                                    checkMBRPartResultData.Check_Result = false;
                                    checkMBRPartResultData.PartType = TargetPartType.None;
                                    return checkMBRPartResultData;
                                }
                            }
                        }
                        // The size test adds one 1 MiB gap for each partition placed, as worked
                        // out by GetAlignedDisk.
                        checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal + GetAlignedDisk(diskInfo, current, afterBackupPartCount);
                        checkMBRPartResultData.PartType = TargetPartType.LogicalPart;
                        return checkMBRPartResultData;
                    }
                    case 4:
                    {
                        // With four counted entries, logical placement is allowed only for a
                        // primary current partition on a disk with no logical partitions yet.
                        if (current.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED
                            || existExtendPartition)
                        {
                            checkMBRPartResultData.Check_Result = false;
                            checkMBRPartResultData.PartType = TargetPartType.None;
                            return checkMBRPartResultData;
                        }
                        checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal + GetAlignedDisk(diskInfo, current, afterBackupPartCount);
                        checkMBRPartResultData.PartType = TargetPartType.LogicalPart;
                        return checkMBRPartResultData;
                    }
                    // More than four counted entries always fails the check.
                    default:
                        checkMBRPartResultData.Check_Result = false;
                        checkMBRPartResultData.PartType = TargetPartType.None;
                        return checkMBRPartResultData;
                }
            }
            checkMBRPartResultData.Check_Result = current.Total_size >= mainPartTotal + GetAlignedDisk(diskInfo, current, afterBackupPartCount);
            checkMBRPartResultData.PartType = TargetPartType.LogicalPart;
            return checkMBRPartResultData;
        }
        // A target that is not MBR passes the check and gets no partition type.
        checkMBRPartResultData.Check_Result = true;
        checkMBRPartResultData.PartType = TargetPartType.None;
        return checkMBRPartResultData;
    }
    /// <summary>
    /// Returns partitionIndex times 1 MiB, less one MiB when the first gap already exists.
    /// partitionIndex is the number of partitions to place. For example, 3 partitions with nothing
    /// before the current partition need 3145728 bytes.
    /// </summary>
    private long GetAlignedDisk(DiskInfo diskData,
                                 PartitionInfo partInfo,
                                 int partitionIndex)
    {
        int index = diskData.Partitions.IndexOf(partInfo);
        PartitionInfo lastPartInfo = null;
        if (index - 1 >= 0)
        {
            lastPartInfo = diskData.Partitions[index - 1];
        }

        if (lastPartInfo == null)
        {
            //判断一下是第几个分区，是第几个分区生成的无分区空间大小就是第几个分区的编号
            return partitionIndex * 1048576L;
        }
        else
        {
            // After unallocated space, or after a partition that ends at least 1 MiB before the
            // current one, one gap already exists. In that case the result is (partitionIndex - 1)
            // MiB.
            if (lastPartInfo != null && lastPartInfo.Partition_type == PartitionType.Unallocated)
            {
                // 如果是自由空间，就是最后一个分区了
                return (partitionIndex - 1) * 1048576L;
            }
            else
            {
                if (lastPartInfo == null && partInfo.Disk_offset >= 1048576)
                {
                    // 起始就是1048576
                    return (partitionIndex - 1) * 1048576L;
                }
                else
                {
                    // 判断是否相邻
                    if (lastPartInfo.Disk_offset + lastPartInfo.Total_size + 1048576 <= partInfo.Disk_offset)
                    {
                        //相邻
                        return (partitionIndex - 1) * 1048576L;

                    }
                    else
                    {
                        return partitionIndex * 1048576L;
                    }
                }
            }
        }
    }

    public void UpdateRestoreProgress(DiskRestorePipeProgressReceiveInfo restoreProgress)
    {
        try
        {
            double sourceClacValue = (double)restoreProgress.Restore_size / (double)restoreProgress.Restore_total_size;

            this.HaveRestoredSize = restoreProgress.Restore_size;
            this.NeedRestoreTotalSize = restoreProgress.Restore_total_size;

            double value = Math.Round(sourceClacValue, 2);

            // The ratio is held at 0.99 or less so the bar reaches 1 only when the completion
            // handler sets it. For example, 999 of 1000 rounds to 1.0 and is skipped. A zero total
            // gives NaN or Infinity from double division, which also fails this test, so the bar
            // stays where it was.
            if (value <= 0.99)
            {
                this.RestoreProgressValue = value;
            }
            // Elapsed time is updated on every progress message, even when the ratio was skipped.
            // It is measured from restoreStartTime, which is set when the restore request is sent.
            this.ConsumedTime = DateTime.UtcNow - this.restoreStartTime;
        }
        catch
        {
        }
    }

    /// <summary>
    /// The busy flag is cleared before the rescan. The view state changes only after the rescan
    /// finishes, and then on the UI thread.
    /// </summary>
    private void RecvRestoreCompletedPipeClient(BaseLibCommunicationInfo<string> pipeInfo)
    {
        Logger.Info("enter-->RecvRestoreCompletedPipeClient");
        PipeClient.GetInstance().IsExcuting = false;
        PipeClient.GetInstance().LoadDisksAsync()
          .GetAwaiter().OnCompleted(() =>
          {
              DispatcherHelper.SyncRunOnUI(() =>
              {
                  try
                  {
                      Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
                      // A missing reply is treated as success.
                      if (pipeInfo == null)
                      {
                          Logger.Info("还原状态数据,pipeInfo==null");
                          this.RestoreProgressValue = 1;
                          this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreSuccess;
                      }
                      else
                      {
                          Logger.Info(string.Format("还原状态数据,RestoreErrorCode=={0}", pipeInfo.Error_code));
                          // Error code 0 means success, and the bar is set straight to 1, past the
                          // 0.99 cap.
                          if (pipeInfo.Error_code == 0)
                          {
                              DiskBackUpPipeFailReceiveInfo diskBackUpDoFailInfo = new DiskBackUpPipeFailReceiveInfo();
                              if (!string.IsNullOrEmpty(pipeInfo.Data))
                              {
                                  diskBackUpDoFailInfo = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(pipeInfo.Data, new JsonSerializerSettings
                                  {
                                      NullValueHandling = NullValueHandling.Ignore
                                  });
                              }
                              this.RestoreProgressValue = 1;
                              this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreSuccess;
                          }
                          else
                          {
                              // A Stop code is shown as its own error. Any other non-zero code is
                              // passed through to the view as is.
                              if (pipeInfo.Error_code == ErrorCode.Stop)
                              {
                                  DiskBackUpPipeFailReceiveInfo diskBackUpDoFailInfo = new DiskBackUpPipeFailReceiveInfo();
                                  if (!string.IsNullOrEmpty(pipeInfo.Data))
                                  {
                                      diskBackUpDoFailInfo = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(pipeInfo.Data, new JsonSerializerSettings
                                      {
                                          NullValueHandling = NullValueHandling.Ignore
                                      });
                                  }
                                  this.RestoreErrorCode = ErrorCode.Stop;
                                  this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
                              }
                              else
                              {
                                  DiskBackUpPipeFailReceiveInfo diskBackUpDoFailInfo = new DiskBackUpPipeFailReceiveInfo();
                                  if (!string.IsNullOrEmpty(pipeInfo.Data))
                                  {
                                      diskBackUpDoFailInfo = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(pipeInfo.Data, new JsonSerializerSettings
                                      {
                                          NullValueHandling = NullValueHandling.Ignore
                                      });
                                  }
                                  this.RestoreErrorCode = pipeInfo.Error_code;
                                  this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
                              }
                          }
                      }
                  }
                  catch (Exception ex)
                  {
                      this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
                      this.SystemRestorePEViewType = PESystemBackupRestoreViewType.SystemBackupRestoreFailed;
                      this.Logger.Error(ex, ex.Message);
                  }
              });
          });
    }

    /// <summary>
    /// 检查备份镜像与当前硬盘是否一致
    /// </summary>
    /// <returns></returns>
    private bool CheckDiskInfo()
    {
        bool result = false;
        if (this.currentPreviewDiskInfo == null || currentSysDiskInfo == null)
        {
            Logger.Info("diskInfo == null || currentSysDiskInfo == null");
            return result;
        }

        // The fingerprint is built from the target's sector size, total size, table type, name,
        // vendor, serial, product and UUID. It is then compared with the fingerprint stored in the
        // image.
        string sysDiskMD5 = Md5Hasher.ComputeFingerprintHex((ulong)this.currentSysDiskInfo.Sector_size,
                         (ulong)this.currentSysDiskInfo.Total_size,
                         this.currentSysDiskInfo.Dpt_type,
                         this.currentSysDiskInfo.Name,
                         this.currentSysDiskInfo.Vendor_name,
                         this.currentSysDiskInfo.Serial_number,
                         this.currentSysDiskInfo.Product_name,
                         this.currentSysDiskInfo.Uuid);

        Logger.Info(string.Format("磁盘CurrentPreviewDiskInfo CurrentPreviewDiskInfo.Disk_md5:{0},sysDiskMD5:{1}", this.currentPreviewDiskInfo.Disk_md5 ?? string.Empty, sysDiskMD5));

        // When the fingerprints match, each partition size may differ by less than 3,000,000
        // bytes. When they do not match, the sizes must be equal. In both cases, offset, file
        // system and both partition types must be equal.
        if (this.currentPreviewDiskInfo.Disk_md5 == sysDiskMD5)
        {
            Logger.Info("返回结果true");
            bool result1 = false; ;
            // The result is true only if every image partition finds a matching target partition.
            // An image with no partitions leaves the result false.
            foreach (var itemPartInfo in this.currentPreviewDiskInfo.Parts)
            {
                if (this.currentSysDiskInfo.Partitions.Where(part => part.Part_offset == itemPartInfo.Part_offset &&
                                    Math.Abs(part.Part_size - itemPartInfo.Part_size) < 3000000 &&
                                    part.Filesys_type == itemPartInfo.Filesys_type &&
                                    part.Origin_partition_type == itemPartInfo.Origin_partition_type &&
                                    part.Partition_type == itemPartInfo.Partition_type).Count() < 1)
                {
                    Logger.Info(string.Format("Part_offset:{0},Part_size:{1},Filesys_type:{2},Origin_partition_type:{3},Partition_type:{4}", itemPartInfo.Part_offset, itemPartInfo.Part_size, itemPartInfo.Filesys_type, itemPartInfo.Origin_partition_type, itemPartInfo.Partition_type));
                    result1 = false;
                    break;
                }
                else
                {
                    result1 = true;
                }
            }
            if (result1) result = true;
        }
        else
        {
            Logger.Info("返回结果false");
            bool result2 = false; ;
            foreach (var itemPartInfo in this.currentPreviewDiskInfo.Parts)
            {
                if (this.currentSysDiskInfo.Partitions.Where(part => part.Part_offset == itemPartInfo.Part_offset &&
                                    part.Part_size == itemPartInfo.Part_size &&
                                    part.Filesys_type == itemPartInfo.Filesys_type &&
                                    part.Origin_partition_type == itemPartInfo.Origin_partition_type &&
                                    part.Partition_type == itemPartInfo.Partition_type).Count() < 1)
                {
                    Logger.Info(string.Format("Part_offset:{0},Part_size:{1},Filesys_type:{2},Origin_partition_type:{3},Partition_type:{4}", itemPartInfo.Part_offset, itemPartInfo.Part_size, itemPartInfo.Filesys_type, itemPartInfo.Origin_partition_type, itemPartInfo.Partition_type));
                    result2 = false;
                    break;
                }
                else
                {
                    result2 = true;
                }
            }
            if (result2) result = true;
        }
        return result;
    }

    /// <summary>
    /// 获取PE环境里设置的备份文件路径
    /// </summary>
    private void ToGetRestoreFile()
    {
        // If the configuration cannot be read or the configured file is missing, this is only
        // logged. No request is sent and no timer is started.
        PEConfigInfo pEConfigInfo = RestoreConfigHelper.ReadPEConfigInfo();
        if (pEConfigInfo is not null)
        {
            string restoreFilePath = pEConfigInfo.BackupFilePath;
            if (File.Exists(restoreFilePath))
            {
                RegisterSendMsg(restoreFilePath);
            }
            else
            {
                Logger.Info("备份镜像文件不存在，请确认文件是否丢失！" + restoreFilePath);
            }
        }
        else
        {
            Logger.Info("解析救援模式配置文件出现异常！");
        }

    }
    /// <summary>
    /// 判断当前是否可以执行磁盘操作
    /// </summary>
    /// <returns></returns>
    private bool DiskFuncIsNotRuning()
    {
        return RestoreConfigHelper.DiskFuncIsNotRuning();
    }

    /// <summary>
    /// 显示目标硬盘信息
    /// </summary>
    private void CaseDiskInfosDisplay()
    {
        List<DiskInfo> diskInfos = PipeClient.GetInstance().CloneDisks();
        if (diskInfos != null)
        {
            if (diskInfos.Count() > 0)
            {
                DiskInfo targetDiskInfo;
                // The configured target path is used when a disk with that ID exists. Otherwise
                // the largest disk is chosen.
                if (string.IsNullOrEmpty(RestoreConfigHelper.ReadTargetDiskPath()))
                {
                    targetDiskInfo = diskInfos.OrderByDescending(disk => disk.Total_size).FirstOrDefault();
                }
                else
                {
                    targetDiskInfo = diskInfos.FirstOrDefault(disk => disk.Device_id == RestoreConfigHelper.ReadTargetDiskPath())
                        ?? diskInfos.OrderByDescending(disk => disk.Total_size).FirstOrDefault();
                }
                if (targetDiskInfo != null)
                {
                    this.currentSysDiskInfo = targetDiskInfo;
                    this.CurreentSysDiskInfo = targetDiskInfo;
                    this.TargetDiskTotalSize = targetDiskInfo.Total_size;
                    // Used size is the sum of all allocated partition sizes, not the file data
                    // inside them.
                    this.TargetDiskUsedSize = targetDiskInfo.Partitions.Sum(part => part.IsUnallocated ? 0d : part.Part_size);
                }
            }
        }
    }

    /// <summary>
    /// 执行流程相关
    /// </summary>
    /// <param name="pipeMsg"></param>
    private void AnalyseBackUpAndRestorePipeInfos(BaseLibCommunicationInfo<string> pipeMsg)
    {
        try
        {
            switch (pipeMsg.Request_cmd)
            {
                case PreviewDiskInfoRequestCmd:
                    {
                        // Only Finish and Excuting replies are handled. An Excuting reply without
                        // an error is treated as having no usable data and ends the run.
                        if (pipeMsg.Status != ExecutionStage.Finish && pipeMsg.Status != ExecutionStage.Excuting)
                        {
                            return;
                        }

                        if (pipeMsg.Error_code == 0)
                        {
                            // Any accepted reply without an error stops the 20 s preview timer.
                            this.StopTimer();
                            if (pipeMsg.Status == ExecutionStage.Finish)
                            {
                                DiskPreviewPipeMsgReceiveInfo diskPreviewPipeMsgReceiveInfo = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(pipeMsg.Data, new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
                                if (diskPreviewPipeMsgReceiveInfo != null)
                                {
                                    this.SendRestoreParaInfo2UI(diskPreviewPipeMsgReceiveInfo, true);
                                }
                                else
                                {
                                    Logger.Info("检查数据失败");
                                    this.SendRestoreParaInfo2UI(null, false);
                                }
                            }
                            else
                            {
                                Logger.Info("数据不在可以显示的范围内");
                                this.SendRestoreParaInfo2UI(null, false);
                            }
                        }
                        else
                        {
                            Logger.Info("Request_type_preview_disk_info");
                            this.StopTimer();
                            this.SendRestoreParaInfo2UI(null, false);

                        }
                        break;
                    }
                case PreviewBackupInfoRequestCmd:
                    {

                        // The file-type reply is acted on only once it is finished.
                        if (pipeMsg.Status != ExecutionStage.Finish)
                        {
                            return;
                        }

                        if (pipeMsg.Error_code == 0)
                        {
                            BackupFileTypePreviewReceiveInfo backupFileTypePreview = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(pipeMsg.Data, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });
                            this.StopTimer();
                            if (backupFileTypePreview != null)
                            {
                                // Only a System backup goes on to the disk preview. Full,
                                // Incremental and any other type end the run.
                                switch (backupFileTypePreview.Backup_type)
                                {
                                    case BackupType.Full:
                                    case BackupType.Incremental:
                                        {
                                            Logger.Info("退出开启还原界面包含全盘增量文件。");
                                            this.SendRestoreParaInfo2UI(null, false);
                                            break;
                                        }
                                    case BackupType.System:
                                        {
                                            this.SendRestoreBackUpData();
                                            break;
                                        }
                                    default:
                                        {
                                            Logger.Info(string.Format("退出开启还原界面,文件类型为{0}，", backupFileTypePreview.Backup_type));
                                            this.SendRestoreParaInfo2UI(null, false);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                Logger.Info("数据问题");
                                this.SendRestoreParaInfo2UI(null, false);
                            }
                        }
                        else
                        {
                            Logger.Info("Request_type_preview_backup_info");
                            this.StopTimer();
                            this.SendRestoreParaInfo2UI(null, false);
                        }
                        break;
                    }
                case RestoreRequestCmd:
                    {

                        // Progress is read only from Excuting messages whose data type is the
                        // progress type. A Finish message stops the timer and goes to completion
                        // handling.
                        if (pipeMsg.Data_type == ProgressDataType && pipeMsg.Status == ExecutionStage.Excuting)
                        {
                            DiskRestorePipeProgressReceiveInfo restoreProgress = JsonConvert.DeserializeObject<DiskRestorePipeProgressReceiveInfo>(pipeMsg.Data, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });
                            if (restoreProgress != null)
                            {
                                UpdateRestoreProgress(restoreProgress);
                            }
                        }

                        if (pipeMsg.Status == ExecutionStage.Finish)
                        {
                            StopTimer();
                            this.RecvRestoreCompletedPipeClient(pipeMsg);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Parse errors are only logged, and the view is left in its current state.
            Logger.Error(string.Concat("反序列化备份还原数据错误：", ex.Message));
        }
    }
}
