using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Threading;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Enums;

/// <summary>
/// BaseLib管道通讯辅助类(单例模式)
/// 基于Windows命名管道实现与BaseLib.exe的双向通信
/// 通过共享内存接收大数据，管道传输小消息和命令
/// </summary>
public sealed class PipeClient2 : PipeServiceClient
{
    #region 单例模式与线程安全实现
    // 单例实例
    private static PipeClient2 _instance;

    // 静态只读对象，用于同步静态实例的初始化（双重检查锁定的锁对象）以及数据发送
    private static readonly object _lock = new object();

    // 实例锁对象，用于同步取消令牌源的取消与释放
    private readonly object _disposeLock = new object();

    // 私有构造函数，防止外部实例化
    private PipeClient2()
    {
        // 配置JSON序列化行为
        TS.Json.JsConfig.IncludeNullValues = true;
        // These are process-wide TS.Json settings, so from the first GetInstance call on they
        // apply to every serializer call in the process, not only to pipe messages.
        TS.Json.JsConfig.TreatEnumAsInteger = true;
    }

    #region 共享内存相关变量
    /// <summary>共享内存文件对象</summary>
    private MemoryMappedFile _sharedMemory = null;
    /// <summary>共享内存视图流，用于读写操作</summary>
    private MemoryMappedViewStream _memoryStream = null;
    /// <summary>取消令牌源，用于控制后台任务的取消</summary>
    private CancellationTokenSource _cancellationSource = null;
    /// <summary>读线程就绪事件句柄</summary>
    private volatile IntPtr _readThreadReadyEventHandle = IntPtr.Zero;
    /// <summary>写线程就绪事件句柄</summary>
    private volatile IntPtr _writeThreadReadyEventHandle = IntPtr.Zero;
    #endregion
    #endregion

    #region 字符串本地化
    /// <summary>
    /// 命名管道服务端名称
    /// </summary>
    public override string Name => "BaseLibNamePipe_{591a0710-192b-402f-8e3d-c34e9e615a5c}";

    /// <summary>
    /// 请求管道名称
    /// </summary>
    public override string RequestPipeName() => $"BaseLib_SM_{{{NativeMethods.ClientId}}}";

    /// <summary>
    /// 响应管道名称
    /// </summary>
    public override string ResponsePipeName() => $"BaseLib_ReadThreadEvent_{{{NativeMethods.ClientId}}}";

    /// <summary>
    /// BaseLib启动参数
    /// </summary>
    public override string StartArguments() => $"{ConstHelper.BaseLibName} {NativeMethods.ClientId}";
    #endregion

    #region 公共属性

    /// <summary>
    /// 获取单例实例，使用双重检查锁定实现线程安全
    /// </summary>
    public static PipeClient2 GetInstance()
    {
        if (_instance == null)
        {
            // The same _lock also guards all of SendCommand, so a first GetInstance waits while a
            // command is being sent.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new PipeClient2();
                }
            }
        }
        return _instance;
    }

    #endregion

    #region 公共方法
    /// <summary>
    /// 确保BaseLib进程运行并连接管道后，发送消息并接收应答
    /// </summary>
    /// <param name="pipeMessageInfo">要发送的消息</param>
    /// <param name="receiveInfo">输出参数，接收到的通信信息</param>
    public void Query(string pipeMessageInfo, out BaseLibCommunicationReceiveInfo receiveInfo)
    {
        // Stays null when the helper cannot be made to run or when connecting or querying throws;
        // callers must check for null.
        receiveInfo = null;
        lock (syncLock)
        {
            if (!EnsureServiceRunning())
            {
                return;
            }

            try
            {
                ConnectPipes();
                receiveInfo = ReceiveTest(pipeMessageInfo);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the caller only sees a null receiveInfo.
                AppLogger3.LogError(e, "BaseLib管道通信查询失败：");
            }
        }
    }

    /// <summary>
    /// 通过请求管道发送消息，并从响应管道读取应答
    /// 消息在管道上以Base64编码传输
    /// </summary>
    /// <param name="pipeMessageInfo">要发送的消息</param>
    /// <returns>
    /// 接收到的通信信息，发送或读取失败时为null
    /// </returns>
    private BaseLibCommunicationReceiveInfo ReceiveTest(string pipeMessageInfo)
    {
        try
        {
            if (requestPipe == null)
            { 
                return null;
            }

            //进行Base64转换
            byte[] askmsg = System.Text.Encoding.UTF8.GetBytes(
               Convert.ToBase64String(
                   System.Text.Encoding.UTF8.GetBytes(pipeMessageInfo)
                   )
                );

            // The wire form is the UTF-8 bytes of the Base64 text of the UTF-8 message, so every 3
            // message bytes become 4 wire bytes; "hi" (2 bytes) is sent as "aGk=" (4 bytes).
            byte[] bytes = askmsg;
            string msg = pipeMessageInfo;
            AppLogger3.LogInfo(msg);
            
            // WaitForPipeDrain below blocks until the helper has read every byte, so the reply is
            // not read before the request has been fully taken.
            requestPipe.Write(bytes, 0, bytes.Length);
            //确保写入的字节都流出到管道中，而不是停留在管道的缓存中。
            // Mono's named pipes on Linux are Unix sockets, which have no drain wait
            // (PlatformNotSupportedException); the read below still waits for the reply.
            try { requestPipe.WaitForPipeDrain(); } catch (PlatformNotSupportedException) { }

            AppLogger3.LogInfo("等待接收数据");
            // 0x100000 is 1,048,576 bytes (1 MiB). Only the bytes returned by the single Read
            // below are decoded, so a reply must fit in this buffer and arrive in one read.
            bytes = new byte[0x100000];     //读取的数据大小
            
            Int32 returnBytesLength = responsePipe.Read(bytes, 0, bytes.Length);
            AppLogger3.LogInfo("接收数据成功");

            // Text that is not valid Base64 throws FormatException here, which the catch turns
            // into a null result.
            AppLogger3.LogInfo($"接收的数据是：{Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(bytes, 0, returnBytesLength)))}");

            string receivedata = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(bytes, 0, returnBytesLength)));

            BaseLibCommunicationReceiveInfo model = receivedata == null
                ? null
                : SerializableHelper.DerializeJson<BaseLibCommunicationReceiveInfo>(receivedata);

            return model;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(e, $"{Name}{"BaseLib管道通信接收失败："}");
            return null;
        }
    }

    /// <summary>
    /// 向BaseLib进程发送命令
    /// 首次发送时打开共享内存和事件句柄，并启动读线程和进程监听任务
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    /// <param name="sendInfo">要发送的信息</param>
    /// <returns>
    /// true: 发送成功
    /// false: 发送失败
    /// </returns>
    [System.Security.SecuritySafeCritical]
    [HandleProcessCorruptedStateExceptions]
    public bool SendCommand<T>(BaseLibCommunicationSendInfo<T> sendInfo)
    {
        // HandleProcessCorruptedStateExceptions lets the catch blocks below also receive
        // corrupted-state exceptions such as access violations, so any failure during a send
        // yields false.
        try
        {  
            // Setup and send both run under _lock, so the shared memory and background tasks are
            // set up once and sends do not interleave on the pipes.
            lock (_lock)
            lock (syncLock)
            {
                if (!EnsureServiceRunning())
                {
                    return false;
                }

                // Adds a fixed 100 ms to every send, spent while _lock is held.
                Thread.Sleep(100);
                ConnectPipes();

                //判断是否第一次建立共享内存
                if (_sharedMemory == null || _memoryStream == null)
                {
                    // OpenExisting only succeeds once the helper has created the mapping;
                    // otherwise it throws and the send returns false. The mapping, both events and
                    // both pipe names carry the same ClientId that is passed in StartArguments.
                    _sharedMemory = MemoryMappedFile.OpenExisting($@"ShareMemory_{{{NativeMethods.ClientId}}}", MemoryMappedFileRights.ReadWrite);
                    // 6291456 is 6 MiB (6 × 1,048,576); the 24-byte header and the content read by
                    // the loop must fit in this view.
                    _memoryStream = _sharedMemory.CreateViewStream(0, 6291456, MemoryMappedFileAccess.ReadWrite);

                    _readThreadReadyEventHandle = NativeMethods.OpenEvent(0x1F0003/* SYNCHRONIZE | EVENT_ALL_ACCESS*/, 0, $@"BaseLib_ReadThreadEvent_{{{NativeMethods.ClientId}}}");
                    _writeThreadReadyEventHandle = NativeMethods.OpenEvent(0x1F0003/* SYNCHRONIZE | EVENT_ALL_ACCESS*/, 0, $@"BaseLib_WriteThreadEvent_{{{NativeMethods.ClientId}}}");

                    // OpenEvent returns zero on failure; no background task is started then and
                    // the send reports false.
                    if (_readThreadReadyEventHandle == IntPtr.Zero || _writeThreadReadyEventHandle == IntPtr.Zero)
                    {
                        if (_readThreadReadyEventHandle != IntPtr.Zero)
                        {
                            NativeMethods.CloseHandle(_readThreadReadyEventHandle);
                        }
                        if (_writeThreadReadyEventHandle != IntPtr.Zero)
                        {
                            NativeMethods.CloseHandle(_writeThreadReadyEventHandle);
                        }
                        _readThreadReadyEventHandle = IntPtr.Zero;
                        _writeThreadReadyEventHandle = IntPtr.Zero;
                        _memoryStream.Dispose();
                        _sharedMemory.Dispose();
                        _memoryStream = null;
                        _sharedMemory = null;
                        return false;
                    }

                    // The read task is LongRunning because it waits on the event with no timeout.
                    // The token given to StartNew only stops a task that has not started; the loop
                    // checks IsCancellationRequested itself. The watchdog waits for the helper to
                    // exit and then calls Dispose.
                    _cancellationSource = new CancellationTokenSource();

                    //开启子线程，读线程任务
                    Task.Factory.StartNew(ReadThreadAction<T>, _cancellationSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                    //开启一个任务，用来监听BaseLib进程是否退出
                    Task.Factory.StartNew(WatchdogThreadAction<T>);
                }

                // A null reply or any error code other than ERR_SUCCESS counts as a failed send.
                BaseLibCommunicationReceiveInfo recvinfo = ReceiveTest(SerializableHelper.SerializeJsonCaseName(sendInfo));
                if (recvinfo != null
                    && recvinfo.Error_code == ErrorCode.ERR_SUCCESS)
                {
                    return true;
                }

                return false;
            }
        }
        catch (TimeoutException e)
        {
            AppLogger3.LogError(e, "数据发送失败");
            return false;
        }
        catch (Exception e)
        {
            AppLogger3.LogError(e, "数据发送失败");
            return false;
        }
    }

    /// <summary>
    /// 等待BaseLib进程退出，然后释放当前资源
    /// </summary>
    public bool WaitForHelperExit()
    {
        bool result = false;
        try
        {
            if (serviceProcess != null)
            {
                // Blocks with no timeout until the helper exits.
                serviceProcess.WaitForExit();
                AppLogger3.LogInfo($@"当前队列清理工具进程退出，退出码为:{serviceProcess?.ExitCode}");
                // result is true only when NativeMethods.IsErrorExitCode returns false for the exit
                // code; -2 is passed if serviceProcess has become null.
                if (!NativeMethods.IsErrorExitCode(serviceProcess?.ExitCode ?? -2))
                {
                    result = true;
                }
            }
        }
        catch { }

        // Runs even when serviceProcess is null or the wait threw, so without a helper process
        // this disposes at once.
        Dispose();
        return result;
    }

    #endregion

    #region 私有辅助方法

    /// <summary>
    /// 持续监听共享内存，并把收到的数据分发给对应模块
    /// 该方法作为任务运行在后台
    /// </summary>
    private void ReadThreadAction()
    {
        // Per message, the helper fills the shared memory and sets the read event; this loop reads
        // and dispatches it, then resets the read event and sets the write event.
        byte[] receiveByte = null;
        int contentPos = 0, contentSize = 0, module_id = 0, init_cmd = 0, status = 0, error_code = 0, data_type = 0;
        try
        {
            while (!_cancellationSource.IsCancellationRequested)
            {
                try
                {
                    // uint.MaxValue is INFINITE; any result other than 0 (WAIT_OBJECT_0) ends the
                    // loop. Dispose sets this event before closing it, so the wait returns and the
                    // loop can stop.
                    if (NativeMethods.WaitForSingleObject(_readThreadReadyEventHandle, uint.MaxValue) != 0u
                        || _sharedMemory == null
                        || _readThreadReadyEventHandle == IntPtr.Zero)
                    {
                        return;
                    }

                    // Six Int32 fields in machine byte order start at offset 0: module id,
                    // command, status, error code, data type and content size. The content
                    // therefore starts at offset 24; a size of 100 puts the text in bytes 24 to
                    // 123.
                    _memoryStream.Seek(0, SeekOrigin.Begin);
                    receiveByte = new byte[4];

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    module_id = BitConverter.ToInt32(receiveByte, 0);

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    init_cmd = BitConverter.ToInt32(receiveByte, 0);

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    status = BitConverter.ToInt32(receiveByte, 0);

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    error_code = BitConverter.ToInt32(receiveByte, 0);

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    data_type = BitConverter.ToInt32(receiveByte, 0);

                    _memoryStream.Read(receiveByte, 0, receiveByte.Length);
                    contentSize = BitConverter.ToInt32(receiveByte,0);

                    // contentSize is taken as sent; a negative value throws OverflowException
                    // here, which the catch logs before the next wait.
                    receiveByte = new byte[contentSize];
                    contentPos = 0;

                    // Read may return fewer bytes than asked, so reading repeats until contentSize
                    // bytes are copied.
                    for (; contentPos < contentSize;)
                    {
                        int result = _memoryStream.Read(receiveByte, contentPos, contentSize - contentPos);
                        contentPos += result;
                    }

                    var result_ok = new BaseLibCommunicationInfo<string>
                    {
                        Module_id = (BackupScenario)module_id,
                        Request_cmd = init_cmd,
                        Status = (ExecutionStage)status,
                        Error_code = (ErrorCode)error_code,
                        Data_type = data_type,
                        Data_size = contentSize,
                        Data = Encoding.UTF8.GetString(receiveByte, 0, contentPos),
                    };

                    if (result_ok.Status == ExecutionStage.Finish)
                    { 
                        AppLogger3.LogInfo($"成功读取数据：" +
                            $"模块ID = \"{result_ok.Module_id}\", " +
                            $"命令号 = \"{result_ok.Request_cmd}\", " +
                            $"状态 = \"{result_ok.Status}\", " +
                            $"错误码 = \"{result_ok.Error_code}\", " +
                            $"数据类型 = \"{result_ok.Data_type}\", " +
                            $"数据大小 = \"{result_ok.Data_size}\", " +
                            $"数据内容 = \"{result_ok.Data}\"" );
                    }

                    // Each module id goes out under its own BackupScenario token, so only receivers
                    // registered with that token get it. Receivers run on this thread, and the
                    // write event is set only after they return. Each send has its own try, so a
                    // throwing receiver does not end the loop.
                    switch (module_id)
                    {
                        case 1004:
                            try
                            {   
                                Messenger.Default.Send<BaseLibCommunicationInfo<string>>(result_ok, BackupScenario.DeviceClone);
                            }
                            catch (Exception e)
                            {
                                AppLogger3.LogError(e, "[文件克隆消息发送失败]："); 
                            }
                            break;
                        case 1008:
                            try
                            {
                                Messenger.Default.Send<BaseLibCommunicationInfo<string>>(result_ok, BackupScenario.BackUpAndRestore);
                            }
                            catch (Exception e)
                            {
                                AppLogger3.LogError(e, "[备份还原消息发送失败]："); 
                            }
                            break;
                        case 1007:
                            try
                            { 
                                Messenger.Default.Send<BaseLibCommunicationInfo<string>>(result_ok, BackupScenario.PartitionRecovery);
                            }
                            catch (Exception e)
                            {
                                AppLogger3.LogError(e, "[分区还原消息发送失败]："); 
                            }
                            break;
                        case 1009:
                            try
                            {
                                Messenger.Default.Send<BaseLibCommunicationInfo<string>>(result_ok, BackupScenario.ApplicationMigration);
                            }
                            catch (Exception e)
                            {
                                AppLogger3.LogError(e, "[备份还原消息发送失败]："); 
                            }
                            break;
                        case 1010:
                            try
                            {
                                // In-progress messages with data type 0 are not logged; Finish
                                // messages are logged here and above.
                                if (result_ok.Status != ExecutionStage.Excuting
                                || result_ok.Data_type != 0)
                                {
                                    AppLogger3.LogInfo($"成功读取数据：" +
                                        $"模块ID = \"{result_ok.Module_id}\", " +
                                        $"命令号 = \"{result_ok.Request_cmd}\", " +
                                        $"状态 = \"{result_ok.Status}\", " +
                                        $"错误码 = \"{result_ok.Error_code}\", " +
                                        $"数据类型 = \"{result_ok.Data_type}\", " +
                                        $"数据大小 = \"{result_ok.Data_size}\", " +
                                        $"数据内容 = \"{result_ok.Data}\"");
                                }

                                Messenger.Default.Send<BaseLibCommunicationInfo<string>>(result_ok, BackupScenario.DiskDataParse);
                            }
                            catch (Exception e)
                            {
                                AppLogger3.LogError(e, "[磁盘解析消息发送失败]："); 
                            }
                            break;
                        default:
                            // Unknown module ids are logged as errors and never dispatched.
                            AppLogger3.LogError($"成功读取数据：" +
                                $"模块ID = \"{module_id}\", " +
                                $"命令号 = \"{init_cmd}\", " +
                                $"状态 = \"{status}\", " +
                                $"错误码 = \"{error_code}\", " +
                                $"数据类型 = \"{data_type}\", " +
                                $"数据大小 = \"{contentSize}\", " +
                                $"数据内容 = \"{Encoding.UTF8.GetString(receiveByte, 0, contentPos)}\"");
                            break;
                    }
                }
                catch (Exception e)
                {
                    AppLogger3.LogError(e, "共享内存监听线程任务异常");
                    // The finally block still runs first, so the helper gets its write event even
                    // after a failed read.
                    continue;
                }
                finally
                {
                    // The read event is reset before the write event is set; in the other order
                    // the helper could set the read event again before this reset, and that signal
                    // would be lost.
                    try
                    {
                        if (_readThreadReadyEventHandle != IntPtr.Zero)
                        { 
                            NativeMethods.ResetEvent(_readThreadReadyEventHandle); 
                        }

                        if (_writeThreadReadyEventHandle != IntPtr.Zero)
                        { 
                            NativeMethods.SetEvent(_writeThreadReadyEventHandle); 
                        }
                    }
                    catch { }
                }
            }
        }
        finally
        {
            try
            {
                // Disposed and nulled under _disposeLock, so Dispose never calls Cancel on a
                // source already disposed here.
                lock (_disposeLock)
                { 
                    if (_cancellationSource != null)
                    {
                        _cancellationSource.Dispose();
                        _cancellationSource = null;
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [HandleProcessCorruptedStateExceptions]
    public override void Dispose()
    {
        // 取消后台任务
        try
        {
            // Uses the lock under which the read loop disposes the source, so cancel and dispose
            // cannot overlap.
            lock (_disposeLock)
            {
                if (_cancellationSource != null
                    && !_cancellationSource.IsCancellationRequested)
                {
                    _cancellationSource.Cancel();
                }
            }
        }
        catch { }

        try
        {
            base.Dispose();
            _memoryStream?.Dispose();
            _sharedMemory?.Dispose();

            if (_writeThreadReadyEventHandle != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(_writeThreadReadyEventHandle);
            }

            if (_readThreadReadyEventHandle != IntPtr.Zero)
            {
                // Setting the read event before closing it wakes the read loop from its infinite
                // wait so it can exit.
                NativeMethods.SetEvent(_readThreadReadyEventHandle);
                NativeMethods.CloseHandle(_readThreadReadyEventHandle);
            }
        }
        catch { }

        // Cleared even if a step above threw, so the next SendCommand opens the mapping and events
        // afresh.
        _writeThreadReadyEventHandle = IntPtr.Zero;
        _readThreadReadyEventHandle = IntPtr.Zero;
        _sharedMemory = null;
        _memoryStream = null;
    }

    #endregion

    #region 共享内存读线程和进程监听线程

    /// <summary>
    /// 共享内存读线程任务
    /// </summary>
    private void ReadThreadAction<T>()
    { 
        ReadThreadAction();
    }

    /// <summary>
    /// 开启一个任务，用来监听BaseLib进程是否退出
    /// </summary>
    private void WatchdogThreadAction<T>()
    {
        //等待子进程退出，然后释放当前共享内存资源
        WaitForHelperExit();
    }

    #endregion
}
