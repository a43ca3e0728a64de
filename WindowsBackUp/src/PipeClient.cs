using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TS.Json;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Service;

/// <summary>
///   服务客户端帮助类
/// </summary>
public sealed partial class PipeClient : PipeServiceClient
{
    private static PipeClient ms_wms_instance;

    public List<DiskInfo> Disks;

    public bool IsExcuting;

    private PipeClient()
    {
        // These JsConfig settings apply to the whole process, not just this client. They are set
        // once, when the singleton is built. Messages then carry every field, including nulls, and
        // enums go out as numbers.
        JsConfig.IncludeNullValues = true;
        JsConfig.TreatEnumAsInteger = true;
    }

    private static readonly object ms_lockObj = new object();

    public override string Name => ExecutionGuard.GetString(249354828);

    public override string RequestPipeName()
    {
        return string.Format(ExecutionGuard.GetString(249354798), NativeMethods.ProductName);
    }

    public override string ResponsePipeName()
    {
        return string.Format(ExecutionGuard.GetString(249354773), NativeMethods.ProductName);
    }

    public override string StartArguments()
    {
        return string.Format(ExecutionGuard.GetString(249315563), ExecutionGuard.GetString(249323106), NativeMethods.ProductName);
    }

    /// <summary>
    /// This is a lazily created singleton. The lock keeps concurrent first callers from building
    /// two instances, which would each reapply the JsConfig settings.
    /// </summary>
    public static PipeClient GetInstance()
    {
        if (ms_wms_instance == null)
        {
            lock (ms_lockObj)
            {
                if (ms_wms_instance == null)
                {
                    ms_wms_instance = new PipeClient();
                }
            }
        }

        return ms_wms_instance;
    }

    /// <summary>
    ///   判断磁盘信息是否有效
    /// </summary>
    public bool HasDisks()
    {
        // Null means no successful load has happened yet. An empty list means the service reported
        // no disks.
        if (Disks != null)
        {
            return Disks.Count > 0;
        }

        return false;
    }

    public List<DiskInfo> CloneDisks()
    {
        if (Disks == null)
        {
            return null;
        }

        // This builds a new list holding the same DiskInfo objects. Callers may add to or remove
        // from it without touching Disks, but any change to an element is seen through both lists.
        return Disks.Select(disk => disk).ToList();
    }

    /// <summary>
    /// The reply is filled by WriteToPipe and may be null. Callers that dereference it without a
    /// check depend on the reply always arriving.
    /// </summary>
    public void SendMessage<P, T>(PipeMsg<P> pipeMsg, out PipeReturnResult<T> pipeReturnResult)
    {
        var json = SerializableHelper.SerializeJsonCaseName(pipeMsg);
        WriteToPipe(json, out pipeReturnResult);
    }

    private void WriteToPipe<T>(string json, out PipeReturnResult<T> pipeReturnResult)
    {
        pipeReturnResult = null;
        lock (syncLock)
        {
            if (!EnsureServiceRunning())
            {
                return;
            }
            ConnectPipes();
            pipeReturnResult = SendRequest<T>(json);
        }
    }

    public void LoadBaseLibrary()
    {
        lock (syncLock)
        {
            EnsureServiceRunning();
        }
    }

    public Task<bool> LoadDisksAsync()
    {

        return Task.Factory.StartNew(() =>
        {
            try
            {
                var pipeMsg = new PipeMsg<string>();
                //print pipe-client：更新磁盘信息
                pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_ReadLDM;
                var ret = new PipeReturnResult<List<DiskInfo>>();
                SendMessage(pipeMsg, out ret);
                if ((ret == null) || (ret.Data == null))
                {
                    return false;
                }
                foreach (var data in ret.Data)
                {
                    if (data.Partitions != null)
                    {
                        // All() is true for an empty list, so the Count > 0 check keeps a disk
                        // with no partitions from being flagged as all-BitLocker. A disk whose
                        // Partitions is null keeps the IsAllBitLocker value it arrived with.
                        data.IsAllBitLocker = data.Partitions.Count > 0 && data.Partitions.All(p => p.IsBitLocker);
                    }
                }

                foreach (var onedisk in ret.Data)
                {
                    if (onedisk.Partitions == null) continue;
                    foreach (var item in onedisk.Partitions)
                    {
                        // Blank or whitespace mount points get a display label, so later code can
                        // rely on a non-empty value.
                        if (string.IsNullOrWhiteSpace(item.Mount_point)) item.Mount_point = "未分配盘符";
                        // This back-reference lets a partition reach its disk without a search.
                        item.OwerDisk = onedisk;

                        if (item.Partition_type == PartitionType.Unallocated)
                        {
                            item.Free_size = item.Total_size;
                            item.Used_size = 0;
                        }
                        else
                        {
                            // Used size is derived from the service's total and free values. For
                            // example, Total 100 and Free 30 gives Used 70.
                            item.Used_size = item.Total_size - item.Free_size;
                        }

                        // Only Normal partitions can be over the limit, when free space is under
                        // 10% of total. For example, Total 500 and Free 40 gives 40 < 50, so it is
                        // true. This runs after the sizes above are set, so Unallocated entries
                        // never qualify.
                        item.IsOverLimit = item.Partition_type == PartitionType.Normal &&
                                           item.Free_size < item.Total_size * 0.1;
                    }
                }

                // The list is published only after every partition has been post-processed, so
                // readers never see half-filled entries. On a null reply or an exception, the
                // previous Disks list stays in place.
                this.Disks = ret.Data;
                return true;
            }
            catch (Exception ex)
            {
                AppLogger3.LogError(ex);
            }

            return false;
        }, TaskCreationOptions.LongRunning);
    }

    public Task<PipeReturnResult<string>> StartMigrate(StartMigrateMsg startMigrateMsg)
    {
        var context = new StartMigrateContext();
        context.Owner = this;
        context.Message = startMigrateMsg;
        // The context object carries this client and the message into the task. LongRunning asks
        // for a dedicated thread, because the pipe call blocks until the service answers.
        return Task.Factory.StartNew<PipeReturnResult<string>>(context.RunStartMigrate, TaskCreationOptions.LongRunning);
    }

    public Task<PipeReturnResult<string>> CloneDisk(DiskCloneMsg migrateMsg)
    {
        var context = new DiskCloneContext();
        context.Owner = this;
        context.Message = migrateMsg;
        return Task.Factory.StartNew<PipeReturnResult<string>>(context.RunCloneDisk, TaskCreationOptions.LongRunning);
    }

    public PipeReturnResult<bool> SetStartDisk(SetStartDiskMsg startDiskMsg)
    {
        try
        {
            var pipeMsg = new PipeMsg<SetStartDiskMsg>();
            //.NET 设置启动盘
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_SetStartDisk;
            pipeMsg.Data = startDiskMsg;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            // Data is overwritten with whether Error_code is None, so any payload the service put
            // in Data is ignored.
            resultMsg.Data = resultMsg.Error_code == ErrorCode.None;

            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        // This fallback is returned only when building, sending or reading the message threw.
        return new PipeReturnResult<bool>()
        {
            Error_code = ErrorCode.Failed_Unkonow,
            Data = false
        };
    }

    public Task<PipeReturnResult<bool>> ClonePartition(PartitionCloneMsg tmp, bool success)
    {
        var context = new PartitionCloneContext();
        context.Owner = this;
        context.Message = tmp;
        return Task.Factory.StartNew<PipeReturnResult<bool>>(context.RunClonePartition, TaskCreationOptions.LongRunning);
    }

    public PipeReturnResult<DiskInfo> CloneDiskAndGetInfo(DiskCloneMsg migrateMsg)
    {
        try
        {
            var pipeMsg = new PipeMsg<DiskCloneMsg>();
            //整盘克隆2
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_DiskClone2;
            pipeMsg.Data = migrateMsg;
            SendMessage(pipeMsg, out PipeReturnResult<DiskInfo> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        // Unlike most methods here, a failure returns null rather than a Failed_Unkonow result, so
        // callers must check for null.
        return null;
    }

    /// <summary>
    /// This overload takes disk indexes and sends a different command from the List&lt;string&gt;
    /// overload below. Which one runs depends on the argument type alone.
    /// </summary>
    public PipeReturnResult<bool> ProcessIndexes(List<int> diskIndexs)
    {
        try
        {
            var pipeMsg = new PipeMsg<List<int>>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_RecoveryCLSID;
            pipeMsg.Data = diskIndexs;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool>()
        {
            Error_code = ErrorCode.Failed_Unkonow,
            Data = false
        };
    }

    public PipeReturnResult<bool> CleanDisk(DiskCleanMsg cleanDiskMsg)
    {
        try
        {
            var pipeMsg = new PipeMsg<DiskCleanMsg>();
            //清除当前磁盘的分区表
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_Clean;
            pipeMsg.Data = cleanDiskMsg;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            // Success is judged only by Error_code. The Data sent back is replaced.
            resultMsg.Data = resultMsg.Error_code == ErrorCode.None;
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool>()
        {
            Error_code = ErrorCode.Failed_Unkonow,
            Data = false
        };
    }

    public PipeReturnResult<bool> SetDiskOnline(DiskOnlineMsg onlineMsg)
    {
        try
        {
            var pipeMsg = new PipeMsg<DiskOnlineMsg>();
            //print pipe-client：脱机/联机磁盘
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_OnlineDiskState;
            pipeMsg.Data = onlineMsg;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            // As with SetStartDisk, Data becomes true only when Error_code is None.
            resultMsg.Data = resultMsg.Error_code == ErrorCode.None;

            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool>
        {
            Error_code = ErrorCode.Failed_Unkonow,
            Data = false
        };
    }

    public PipeReturnResult<bool> QueryDiskOnline()
    {
        try
        {
            // No Data is set, so the message goes out with the default payload, written as null
            // because IncludeNullValues is on.
            var pipeMsg = new PipeMsg<DiskOnlineMsg>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_Cmd_OnlyOfflineDisk;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool>
        {
            Error_code = ErrorCode.Failed_Unkonow
        };
    }

    public bool CheckFileSystem(ChekcFileSystemMsg chekcFileSystemMsg)
    {
        try
        {
            var pipeMsg = new PipeMsg<ChekcFileSystemMsg>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_CheckFileSystem;
            pipeMsg.Data = chekcFileSystemMsg;
            SendMessage(pipeMsg, out PipeReturnResult<int> resultMsg);
            // Only the error code decides the result, and the int payload is dropped.
            return resultMsg.Error_code == ErrorCode.None;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return false;
    }

    public PipeReturnResult<int> GetVolumeNumber(VolumeNumberGetMsg info)
    {
        try
        {
            var pipeMsg = new PipeMsg<VolumeNumberGetMsg>();
            //print pipe-client：获取分区Volume号
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_VolumeNumberGet;
            pipeMsg.Data = info;
            SendMessage(pipeMsg, out PipeReturnResult<int> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        // A failure returns null, not an error result.
        return null;
    }

    /// <summary>
    /// This overload takes partition names and returns a plain bool instead of the service result.
    /// </summary>
    public bool ProcessIndexes(List<string> parts)
    {
        try
        {
            var pipeMsg = new PipeMsg<List<string>>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_CmdExScanDiskPartFiles;
            pipeMsg.Data = parts;
            SendMessage(pipeMsg, out PipeReturnResult<int> resultMsg);
            // A missing reply is logged and treated as failure rather than throwing.
            if (resultMsg == null)
            {
                AppLogger3.LogInfo(ExecutionGuard.GetString(249355004));
                return false;
            }

            return resultMsg.Error_code == ErrorCode.None;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return false;
    }

    public Task<PipeReturnResult<bool>> ProcessDiskAsync(DiskInfo disk)
    {
        var context = new DiskInfoContext();
        context.Owner = this;
        context.Disk = disk;
        return Task.Factory.StartNew<PipeReturnResult<bool>>(context.RunProcessDisk, TaskCreationOptions.LongRunning);
    }

    public PipeReturnResult<ISODeviceInfo> GetIsoDevice()
    {
        try
        {
            // Only the command matters here. The bool payload stays at its default.
            var pipeMsg = new PipeMsg<bool>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_LinkedSpaceWin11Tips;
            SendMessage(pipeMsg, out PipeReturnResult<ISODeviceInfo> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<ISODeviceInfo>()
        {
            Error_code = ErrorCode.Failed_Unkonow,
            Data = null
        };
    }

    public PipeReturnResult<bool> GetIsoStatus()
    {
        try
        {
            var pipeMsg = new PipeMsg<bool>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_McisNotInform;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
    }

    public PipeReturnResult<bool> DeleteBitLockerPartition(DeleteBitLockerPartInfo deleteBitLockerPartInfo)
    {
        try
        {
            PipeMsg<DeleteBitLockerPartInfo> pipeMsg = new PipeMsg<DeleteBitLockerPartInfo>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_CmdDeleteBitLocker;
            pipeMsg.Data = deleteBitLockerPartInfo;
            SendMessage(pipeMsg, out PipeReturnResult<bool> ret);

            return ret;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
    }

    public Task<PipeReturnResult<bool>> ScanPartitionFiles(ScanPartFileMsg scanPartFileMsg)
    {
        var context = new ScanPartFileContext();
        context.Owner = this;
        context.Message = scanPartFileMsg;
        return Task.Factory.StartNew<PipeReturnResult<bool>>(context.RunScanPartitionFiles, TaskCreationOptions.LongRunning);
    }

    public PipeReturnResult<bool> RunUpdateCheck()
    {
        try
        {
            PipeMsg<string> pipeMsg = new PipeMsg<string>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_Cmd_SetPlatform;
            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
    }

    public Task<PipeReturnResult<bool>> ConvertFileSystem(ConvertFileSystemMsg convertFileSystemMsg2)
    {
        // The body runs on its own long-running task. Exceptions are logged inside it, so the task
        // always completes with a result instead of faulting.
        return Task.Factory.StartNew(() =>
        {
            try
            {
                var pipeMsg = new PipeMsg<ConvertFileSystemMsg>();
                pipeMsg.Cmd = PipeCommand.PipeMsg_Cmd_DiskClonePortable;
                pipeMsg.Data = convertFileSystemMsg2;
                SendMessage(pipeMsg, out PipeReturnResult<bool> ret);
                return ret;
            }
            catch (Exception ex)
            {
                AppLogger3.LogError(ex);
            }

            return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
        }, TaskCreationOptions.LongRunning);
    }

    public PipeReturnResult<bool> RunSystemCheck()
    {
        try
        {
            var pipeMsg = new PipeMsg<string>();
            pipeMsg.Cmd = PipeCommand.PipeMsg_Cmd_LaunchIPE;

            SendMessage(pipeMsg, out PipeReturnResult<bool> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
    }

    /// <summary>
    /// Formats the device or partition the message names (PipeMsgCmd.Format) on a background task.
    /// </summary>
    public Task<PipeReturnResult<string>> FormatDisk(FormatMsg formatMsg)
    {
        return Task.Factory.StartNew(() => SendInBackground<FormatMsg, string>((PipeCommand)PipeMsgCmd.Format, formatMsg), TaskCreationOptions.LongRunning);
    }

    public Task<PipeReturnResult<bool>> StartBurn(StartBurnMsg startBurnMsg)
    {
        var context = new StartBurnContext();
        context.Owner = this;
        context.Message = startBurnMsg;
        return Task.Factory.StartNew<PipeReturnResult<bool>>(context.RunStartBurn, TaskCreationOptions.LongRunning);
    }

    public Task<PipeReturnResult<int>> UpdateToWindows11(Win11Update win11ReadyUpdateMsg)
    {
        return Task.Factory.StartNew(() =>
        {
            try
            {
                var pipeMsg = new PipeMsg<Win11Update>();
                //更新win11系统
                pipeMsg.Cmd = PipeCommand.PipeMsg_CMD_Win11ReadyUpdate;
                pipeMsg.Data = win11ReadyUpdateMsg;
                SendMessage(pipeMsg, out PipeReturnResult<int> ret);
                return ret;
            }
            catch (Exception ex)
            {
                AppLogger3.LogError(ex);
            }

            // Data -1 marks this locally built failure, alongside Failed_Unkonow.
            return new PipeReturnResult<int> { Error_code = ErrorCode.Failed_Unkonow, Data = -1 };
        }, TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// One background call of a context below: sends its message and returns the reply, or a
    /// locally built Failed_Unkonow when sending throws (the exception is logged).
    /// </summary>
    private PipeReturnResult<TResult> SendInBackground<TMessage, TResult>(PipeCommand cmd, TMessage message)
    {
        try
        {
            var pipeMsg = new PipeMsg<TMessage>();
            pipeMsg.Cmd = cmd;
            pipeMsg.Data = message;
            SendMessage(pipeMsg, out PipeReturnResult<TResult> resultMsg);
            return resultMsg;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return new PipeReturnResult<TResult> { Error_code = ErrorCode.Failed_Unkonow };
    }

    private sealed partial class ScanPartFileContext
    {
        /// <summary>
        /// This holds the client and message for one background call, so each started task works on
        /// its own pair.
        /// </summary>
        public PipeClient Owner;
        public ScanPartFileMsg Message;

        internal PipeReturnResult<bool> RunScanPartitionFiles() => Owner.SendInBackground<ScanPartFileMsg, bool>(PipeCommand.PipeMsg_CMD_CmdExScanDiskPartFiles, Message);
    }

    private sealed partial class PartitionCloneContext
    {
        public PipeClient Owner;
        public PartitionCloneMsg Message;

        internal PipeReturnResult<bool> RunClonePartition() => Owner.SendInBackground<PartitionCloneMsg, bool>((PipeCommand)PipeMsgCmd.PartitionClone, Message);
    }

    private sealed partial class StartBurnContext
    {
        public PipeClient Owner;
        public StartBurnMsg Message;

        internal PipeReturnResult<bool> RunStartBurn() => Owner.SendInBackground<StartBurnMsg, bool>((PipeCommand)PipeMsgCmd.PEStartBurn, Message);
    }

    private sealed partial class DiskCloneContext
    {
        public PipeClient Owner;
        public DiskCloneMsg Message;

        internal PipeReturnResult<string> RunCloneDisk() => Owner.SendInBackground<DiskCloneMsg, string>(PipeCommand.PipeMsg_CMD_DiskClone2, Message);
    }

    private sealed partial class DiskInfoContext
    {
        public PipeClient Owner;
        public DiskInfo Disk;

        internal PipeReturnResult<bool> RunProcessDisk() => Owner.SendInBackground<DiskInfo, bool>((PipeCommand)PipeMsgCmd.InitDiskType, Disk);
    }

    private sealed partial class StartMigrateContext
    {
        public PipeClient Owner;
        public StartMigrateMsg Message;

        internal PipeReturnResult<string> RunStartMigrate() => Owner.SendInBackground<StartMigrateMsg, string>((PipeCommand)PipeMsgCmd.StartMigrate, Message);
    }
}
