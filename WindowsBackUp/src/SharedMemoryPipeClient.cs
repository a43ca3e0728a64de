/*
 * Client side of a two-channel exchange with a service process. Commands go out as base64-wrapped
 * JSON over one named pipe, and each reply is read from a second pipe, with pipeLock letting one
 * request through at a time. The first SendMessage also maps a shared-memory block and opens two
 * named events. It then starts two tasks. A long-running receiver waits for the service to signal
 * a record, decodes a fixed binary header plus a UTF-8 payload, and forwards it through Messenger
 * to the module chosen by the header's module id. A watcher waits for the service process to exit
 * and then disposes everything. Setup failures release the partial state so the next call starts
 * over.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using TS.Json;
using TS.MvvmLight.Messaging;

using WindowsBackUp.Helper;
using WindowsBackUp.Models.Common;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;

/// <summary>
/// 共享内存与命名管道通信客户端
/// </summary>
public sealed class SharedMemoryPipeClient : PipeServiceClient
{
    #region Fields

    /// <summary>
    /// 打开就绪事件所需权限
    /// </summary>
    private const uint EventAllAccess = 0x1F0003;

    /// <summary>
    /// 接收共享内存文件
    /// </summary>
    private MemoryMappedFile receiveMappedFile;
    /// <summary>
    /// 接收共享内存视图
    /// </summary>
    private MemoryMappedViewStream receiveMappedViewStream;
    /// <summary>
    /// 接收任务取消标记
    /// </summary>
    private CancellationTokenSource cts;

    /// <summary>
    /// 单例对象
    /// </summary>
    private static SharedMemoryPipeClient singletonInstance = null;

    /// <summary>
    /// 接收任务锁
    /// </summary>
    private readonly object lockeron = new object();

    /// <summary>
    /// 写就绪事件句柄
    /// </summary>
    private volatile IntPtr processHandle = IntPtr.Zero;
    /// <summary>
    /// 读就绪事件句柄
    /// </summary>
    private volatile IntPtr processThread = IntPtr.Zero;

    /// <summary>
    /// 单例及通信锁
    /// </summary>
    private static readonly object pipeLock = new object();

    #endregion

    /// <summary>
    /// 构造函数中初始化序列化配置
    /// </summary>
    private SharedMemoryPipeClient()
    {
        // JsConfig settings are static, so from the first GetInstance on they apply to all JSON
        // handled through it in the process: null members are written and enums go out as numbers.
        JsConfig.IncludeNullValues = true;
        JsConfig.TreatEnumAsInteger = true;
    }

    /// <summary>
    /// 获取发送bcbu命名管道名
    /// </summary>
    /// <returns></returns>
    public override string Name => Constant.Pipe_Name_Bcbu + Constant.ApplicationName;

    /// <summary>
    /// 获取接收dcbu命名管道名
    /// </summary>
    /// <returns></returns>
    public override string RequestPipeName()
    {
        // The names built here and below embed the current process id, so each client process gets
        // its own pipe and mapping names.
        return string.Format(Constant.Pipe_Name_Dcbu + Constant.ApplicationName, NativeMethods.CurrentProcessId);
    }

    /// <summary>
    /// 获取发送bcbu命名管道相关内存共享文件名
    /// </summary>
    /// <returns></returns>
    public override string ResponsePipeName()
    {
        return string.Format(Constant.File_Name_Bcbu, NativeMethods.CurrentProcessId);
    }

    /// <summary>
    /// 获取dcbu命名管道相关内存共享文件名
    /// </summary>
    /// <returns></returns>
    public override string StartArguments()
    {
        return string.Format(Constant.File_Name_Dcbu, Constant.ApplicationName, NativeMethods.CurrentProcessId);
    }

    /// <summary>
    /// 获取单例对象
    /// </summary>
    /// <returns></returns>
    public static SharedMemoryPipeClient GetInstance()
    {
        // Double-checked creation. The unlocked check skips pipeLock once the instance exists. The
        // second check under the lock stops two threads that both saw null from creating two
        // instances.
        if (singletonInstance == null)
        {
            object lockerObject = pipeLock;
            bool lockTaken = false;

            try
            {
                // The loop body runs exactly once; break leaves it as soon as the instance is
                // ensured.
                while (true)
                {
                    // Passing lockTaken lets the finally release the monitor only if it was
                    // actually acquired.
                    Monitor.Enter(lockerObject, ref lockTaken);
                    if (singletonInstance == null)
                    {
                        singletonInstance = new SharedMemoryPipeClient();
                    }
                    break;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockerObject);
                }
            }
        }

        return singletonInstance;
    }

    /// <summary>
    /// Undoes a half-built receive channel after a failed setup in SendMessage. Clearing the fields
    /// matters: SendMessage redoes setup only while receiveMappedFile or receiveMappedViewStream is
    /// null.
    /// </summary>
    private void DisposeCommunication()
    {
        //清除共享内存
        receiveMappedViewStream?.Dispose();
        // The view is disposed before the mapping it was created from.
        receiveMappedFile?.Dispose();

        if (processThread != IntPtr.Zero)
        {
            //关闭读就绪事件
            NativeMethods.CloseHandle(processThread);
        }

        if (processHandle != IntPtr.Zero)
        {
            //关闭写就绪事件
            NativeMethods.CloseHandle(processHandle);
        }

        //清除引用
        processThread = IntPtr.Zero;
        processHandle = IntPtr.Zero;
        receiveMappedFile = null;
        receiveMappedViewStream = null;
    }

    /// <summary>
    /// 发送-接收(简化)
    /// </summary>
    /// <param name="info"></param>
    /// <param name="messageResult"></param>
    /// <returns></returns>
    public void SendRequest(string info,out BaseLibCommunicationReceiveInfo messageResult)
    {
        // The output stays null when the service is not running or sending throws.
        messageResult = null;
        // Takes pipeLock, like SendMessage, and never builds the shared-memory receiver; it only
        // does the pipe round trip.
        lock (pipeLock)
        {
            if (!EnsureServiceRunning())
            {
                return;
            }
            try
            {
                ConnectPipes();

                messageResult = SendAndReceiveLibMsg(info);
            }
            catch (Exception ex)
            {
                AppLogger3.LogError(ex, "发送管道数据异常");
            }
        }
    }

    /// <summary>
    /// 发送-接收(简化)
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private BaseLibCommunicationReceiveInfo SendAndReceiveLibMsg(string info)
    {          
        try
        {
            // With no command pipe there is nothing to write to, so the call yields null.
            if (requestPipe == null)
            {
                return null;
            }

            // Wire format is UTF-8 text, base64-encoded, sent as the UTF-8 bytes of that base64
            // string. Example: the text {} becomes e30=, which is 4 bytes.
            byte[] message = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(info)));

            AppLogger3.LogInfo(info);

            requestPipe.Write(message, 0, message.Length);

            // Blocks until the service has read every written byte, so the read that follows
            // starts after the request was consumed.
            // Mono's named pipes on Linux are Unix sockets, which have no drain wait
            // (PlatformNotSupportedException); the read below still waits for the reply.
            try { requestPipe.WaitForPipeDrain(); } catch (PlatformNotSupportedException) { }

            AppLogger3.LogInfo("byteWritePipe.WaitForPipeDrain()");
       
            // The reply is taken from one Read into a 1 MiB buffer. Only the bytes that Read
            // returns are decoded, undoing the same base64 wrapping.
            message = new byte[1024 * 1024];
            int length = responsePipe.Read(message, 0, message.Length);

            AppLogger3.LogInfo("byteReadPipe.Read(message, 0, message.Length)");
            AppLogger3.LogInfo($"read：{Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(message,0,length)))}");

            string result = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(message,0,length)));

            // Any base64, text or JSON error in this method is caught below and turned into null.
            return result == null ? null : SerializableHelper.DerializeJson<BaseLibCommunicationReceiveInfo>(result);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, $"{Name}发送管道数据异常");
            return null;
        }
    }

    /// <summary>
    /// 发送
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="info"></param>
    /// <returns></returns>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecuritySafeCritical]
    public bool SendSucceeded<T>(BaseLibCommunicationSendInfo<T> info)
    {
        var result = SendMessage(info);
        // True only when a reply came back and its Error_code is None. A missing reply and any
        // error code both give false.
        return result != null && result.Error_code == ErrorCode.None;
    }

    /// <summary>
    /// 发送-接收(详细)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="info"></param>
    /// <returns></returns>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecuritySafeCritical]
    public BaseLibCommunicationReceiveInfo SendMessage<T>(BaseLibCommunicationSendInfo<T> info)
    {
        try
        {
            // pipeLock lets only one request at a time run the setup and the pipe round trip.
            lock (pipeLock)
            {
                if (!EnsureServiceRunning())
                {
                    return null;
                }

                //等待处理
                Thread.Sleep(100);
                ConnectPipes();

                // Setup runs on the first call, and again after DisposeCommunication or Dispose
                // has cleared the mapping fields.
                if (receiveMappedFile == null || receiveMappedViewStream == null)
                {
                    try
                    {
                        // Makes up to 20 attempts 100 ms apart, about two seconds, for the service
                        // to create the mapping. Only FileNotFoundException is retried; other
                        // errors go to the catch below and are rethrown after cleanup.
                        for (int i = 0; i < 20 && receiveMappedFile == null; i++)
                        {
                            try
                            {
                                receiveMappedFile = MemoryMappedFile.OpenExisting(string.Format(Constant.File_Name_Dcbu, NativeMethods.CurrentProcessId), MemoryMappedFileRights.ReadWrite);
                                // Maps a 6 MiB view from offset 0 (1024 * 1024 * 6 = 6,291,456
                                // bytes). The receive loop reads each record from the start of
                                // this view.
                                receiveMappedViewStream = receiveMappedFile.CreateViewStream(0, 1024 * 1024 * 6, MemoryMappedFileAccess.ReadWrite);
                            }
                            catch (FileNotFoundException)
                            {
                                Thread.Sleep(100);
                            }
                        }

                        if (receiveMappedFile == null || receiveMappedViewStream == null)
                        {
                            AppLogger3.LogError("MemoryMappedFile.OpenExisting");
                            DisposeCommunication();

                            return null;
                        }

                        // processHandle holds the write-ready event, which the service signals
                        // when a record is in the mapping. processThread holds the read-ready
                        // event, which this side signals when it has finished with the record.
                        processHandle = NativeMethods.OpenEvent(EventAllAccess, 0, string.Format(Constant.File_WriteReady_Bcbu, NativeMethods.CurrentProcessId));
                        processThread = NativeMethods.OpenEvent(EventAllAccess, 0, string.Format(Constant.File_ReadReady_Dcbu, NativeMethods.CurrentProcessId));

                        // Both events are needed for the handshake, so missing either one undoes
                        // the whole setup.
                        if (processHandle == IntPtr.Zero || processThread == IntPtr.Zero)
                        {
                            AppLogger3.LogError("Win32.OpenMutex");
                            DisposeCommunication();

                            return null;
                        }

                        // A new token source is created per setup. The receive loop disposes it
                        // and sets cts to null when it exits.
                        cts = new CancellationTokenSource();
                        // T only selects the generic wrappers; both tasks run non-generic logic.
                        // LongRunning fits the receiver, which blocks on an event for its whole
                        // life.
                        Task.Factory.StartNew(ReceiveReportListenMsg<T>,
                            cts.Token,
                            TaskCreationOptions.LongRunning,
                            TaskScheduler.Default);

                        // The exit watcher ends by calling Dispose, so a service exit also tears
                        // down the receiver.
                        Task.Factory.StartNew(CommunicationListen<T>);
                    }
                    catch 
                    {
                        DisposeCommunication();
                        // Rethrown after cleanup and caught by the outer handler, so the caller
                        // still gets null.
                        throw;
                    }
                }

                // Once set up, each call is a JSON round trip on the pipes.
                return SendAndReceiveLibMsg(SerializableHelper.SerializeJsonCaseName(info));
            }
        }
        catch (TimeoutException ex)
        {
            AppLogger3.LogError(ex, "等待恢复进程发送通信Mutex超时");
            return null;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, "等待恢复进程发送通信Mutex超时");
            return null;
        }
    }

    /// <summary>
    /// 等待服务进程退出并通知
    /// </summary>
    /// <returns></returns>
    public bool WaitForExitAndNotify()
    {
        var canceldcbu = false;

        try
        {
            // With no service process, the method goes straight to Dispose and returns false.
            if (serviceProcess != null)
            {
                serviceProcess.WaitForExit();

                var exitCode = serviceProcess.ExitCode;
                var result = $"发送注销bcbu管道数据，结果：{exitCode}";

                AppLogger3.LogInfo(result);

                // An error exit is reported to the backup-and-restore module as a
                // ProcessExitMessage and gives false; a normal exit gives true.
                if (NativeMethods.IsErrorExitCode(exitCode))
                {
                    canceldcbu = false;

                    Messenger.Default.Send<ProcessExitMessage>(new ProcessExitMessage(exitCode), BackupScenario.BackUpAndRestore);
                }
                else
                {
                    canceldcbu = true;
                }
            }
        }
        catch
        {

        }

        // Always disposes, whether the exit was normal, an error or an exception. This cancels the
        // receiver and releases the handles.
        Dispose();
        return canceldcbu;
    }

    /// <summary>
    /// 接收恢复进程发送的通信信息
    /// </summary>
    private void ReceiveReportListenMsg()
    {
        byte[] message = null;

        try
        {
            // Cancellation is checked only between records, because the wait below never times
            // out.
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    // uint.MaxValue is the infinite wait. Any result other than 0 (event
                    // signalled), or a cleared mapping or handle after waking, ends the loop. The
                    // finally below still runs on this return.
                    if (NativeMethods.WaitForSingleObject(processHandle, uint.MaxValue) != 0 || receiveMappedFile == null || processHandle == IntPtr.Zero)
                    {
                        return;
                    }

                    // Every record starts at offset 0 of the view.
                    receiveMappedViewStream.Seek(0, SeekOrigin.Begin);

                    {
                        // The header is six 4-byte integers read in this order, 24 bytes in all.
                        // BitConverter converts each in machine byte order.
                        message = new byte[4];

                        receiveMappedViewStream.Read(message,0,message.Length);
                        int module_id = BitConverter.ToInt32(message, 0);

                        receiveMappedViewStream.Read(message, 0, message.Length);
                        int request_cmd = BitConverter.ToInt32(message, 0);

                        receiveMappedViewStream.Read(message, 0, message.Length);
                        int status = BitConverter.ToInt32(message, 0);

                        receiveMappedViewStream.Read(message, 0, message.Length);
                        int error_code = BitConverter.ToInt32(message, 0);

                        receiveMappedViewStream.Read(message, 0, message.Length);
                        int data_type = BitConverter.ToInt32(message, 0);

                        receiveMappedViewStream.Read(message, 0, message.Length);
                        int data_lenth = BitConverter.ToInt32(message, 0);

                        // The payload follows the header. Example: data_lenth 5 means bytes 24 to
                        // 28 of the view.
                        message = new byte[data_lenth];

                        int length = 0;
                        // Read may return fewer bytes than asked, so it repeats until data_lenth
                        // bytes are in the buffer.
                        while (length < data_lenth)
                        {
                            int theReadLength = receiveMappedViewStream.Read(message, length, data_lenth - length);
                            length += theReadLength;
                        }

                        // Raw values are cast straight to the enums, so an unknown number is kept
                        // as is, not rejected.
                        BaseLibCommunicationInfo<string> baseLibCommunicationInfo =
                            new BaseLibCommunicationInfo<string>
                            {
                                Module_id = (BackupScenario)module_id,
                                Request_cmd = request_cmd,
                                Status = (ExecutionStage)status,
                                Error_code = (ErrorCode)error_code,
                                Data_type = data_type,
                                Data_size = data_lenth,
                                Data = Encoding.UTF8.GetString(message, 0, length)
                            };

                        AppLogger3.LogInfo($"收到恢复进程接口：{baseLibCommunicationInfo.Module_id},{baseLibCommunicationInfo.Request_cmd},{baseLibCommunicationInfo.Status},{baseLibCommunicationInfo.Error_code},{baseLibCommunicationInfo.Data_type},{baseLibCommunicationInfo.Data_size},{baseLibCommunicationInfo.Data}");

                        // Routes by module id, using the scenario token each module listens on:
                        // 1004 clone, 1008 backup and restore, 1007 partition recovery, 1009
                        // migration, 1010 disk data parsing. Any other id is only logged.
                        switch (module_id)
                        {
                            case 1004:
                                {
                                    // Each send has its own try, so a throwing receiver is logged
                                    // and the loop keeps running.
                                    try
                                    {
                                        //克隆模块
                                        Messenger.Default.Send(baseLibCommunicationInfo, BackupScenario.DeviceClone);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppLogger3.LogError(ex, "MsgType.DeviceClone");
                                    }
                                }
                                break;
                            case 1008:
                                {
                                    try
                                    {
                                        //备份恢复模块
                                        Messenger.Default.Send(baseLibCommunicationInfo, BackupScenario.BackUpAndRestore);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppLogger3.LogError(ex, "MsgType.BackupAndRestore");
                                    }
                                }
                                break;
                            case 1007:
                                {
                                    try
                                    {
                                        //分区恢复模块
                                        Messenger.Default.Send(baseLibCommunicationInfo, BackupScenario.PartitionRecovery);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppLogger3.LogError(ex, "MsgType.PartitionRecovery");
                                    }
                                }
                                break;
                            case 1009:
                                {
                                    try
                                    {
                                        //迁移模块
                                        Messenger.Default.Send(baseLibCommunicationInfo, BackupScenario.ApplicationMigration);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppLogger3.LogError(ex, "MsgType.BackupAndRestore");
                                    }
                                }
                                break;
                            case 1010:
                                {
                                    try
                                    {
                                        // Adds a log entry for records that are not
                                        // executing-stage updates with data type 0.
                                        if (baseLibCommunicationInfo.Status != ExecutionStage.Excuting || baseLibCommunicationInfo.Data_type != 0)
                                        {
                                            AppLogger3.LogInfo($"收到恢复进程接口：{baseLibCommunicationInfo.Module_id},{baseLibCommunicationInfo.Request_cmd},{baseLibCommunicationInfo.Status},{baseLibCommunicationInfo.Error_code},{baseLibCommunicationInfo.Data_type},{baseLibCommunicationInfo.Data_size},{baseLibCommunicationInfo.Data}");
                                        }

                                        //数据解析
                                        Messenger.Default.Send(baseLibCommunicationInfo, BackupScenario.DiskDataParse);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppLogger3.LogError(ex, "MsgType.DiskDataParse");
                                    }
                                }
                                break;
                            default:
                                {
                                    AppLogger3.LogError($"收到恢复进程接口：{module_id},{request_cmd},{status},{error_code},{data_type},{data_lenth},{Encoding.UTF8.GetString(message, 0, length)}");
                                }
                                break;
                        }
                    }

                    continue;
                }
                catch (Exception ex)
                {
                    // A record that fails to decode is logged and the loop moves on; the finally
                    // still signals the service.
                    AppLogger3.LogError(ex, "收到恢复进程异常");
                    continue;
                }
                finally
                {
                    //复位写就绪事件，通知读就绪
                    try
                    {
                        // Runs after every record, error or early return. Resetting write-ready
                        // makes the next wait block until the service writes again. Setting
                        // read-ready tells the service the mapping is free.
                        if (processHandle!= IntPtr.Zero)
                        {
                            NativeMethods.ResetEvent(processHandle);
                        }
                        if (processThread != IntPtr.Zero)
                        {
                            NativeMethods.SetEvent(processThread);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        finally
        {
            //释放异步接口
            try
            {
                // Under lockeron so Dispose cannot call Cancel on a source that is being disposed.
                // Setting cts to null makes Dispose skip it.
                lock (lockeron)
                {
                    if (cts != null)
                    {
                        cts.Dispose();
                        cts = null;
                    }
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// 释放
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecuritySafeCritical]
    public override void Dispose()
    {
        //结束接收异步
        try
        {
            // Cancel alone does not wake the receiver, which is blocked on the write-ready event;
            // the SetEvent below does that.
            lock (lockeron)
            {
                if (cts != null)
                {
                    if (!cts.IsCancellationRequested)
                    {
                        cts.Cancel();
                    }
                }
            }
        }
        catch
        {

        }

        //释放通信
        try
        {
            // base.Dispose runs first. Errors anywhere in this block are swallowed, so the fields
            // below are always cleared.
            base.Dispose();

            receiveMappedViewStream?.Dispose();
            receiveMappedFile?.Dispose();

            if (processThread != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(processThread);
            }
            if (processHandle != IntPtr.Zero)
            {
                // Signalling before closing releases the receiver's wait, so it can see the
                // cancellation or the cleared fields and exit.
                NativeMethods.SetEvent(processHandle);
                NativeMethods.CloseHandle(processHandle);
            }
        }
        catch
        {

        }

        //清除引用
        processThread = IntPtr.Zero;
        processHandle = IntPtr.Zero;

        receiveMappedFile = null;
        receiveMappedViewStream = null;
    }

    /// <summary>
    /// 恢复进程发送通信线程
    /// </summary>
    /// <typeparam name="T"></typeparam>
    private void ReceiveReportListenMsg<T>()
    {
        // T plays no part; this only forwards to the receive loop.
        ReceiveReportListenMsg();
    }

    /// <summary>
    /// 监听服务进程退出
    /// </summary>
    /// <typeparam name="T"></typeparam>
    private void CommunicationListen<T>()
    {
        // The returned flag is discarded here.
        WaitForExitAndNotify();
    }
}
