/*
 * Holds the result of one backup run and runs two independent named-pipe listeners on background
 * tasks. BackupStatus is immutable and only built through its two factories, so a success always
 * has non-negative counts and a failure always has -1 counts. PipeServer is a process-wide
 * singleton. Each listener loop serves one client per pipe instance: it reads a single line, then
 * either queues task ids with ScheduledTaskRunner or broadcasts an open-app message. Each loop
 * shares its current stream and cancellation source with its Stop method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Enums;

/// <summary>
/// 备份服务的结果
/// </summary>
public sealed class BackupStatus
{
    /// <summary>
    /// 备份服务是否成功
    /// </summary>
    private bool _result;
    /// <summary>
    /// 已处理的个数
    /// </summary>
    private int _processedCount;
    /// <summary>
    /// 失败的个数
    /// </summary>
    private int _failedCount;
    /// <summary>
    /// 备份文件数据大小
    /// </summary>
    private long _fileSize;
    /// <summary>
    /// 备份服务失败后的错误码
    /// </summary>
    private WindowsBackUp.Models.Enums.ErrorCode _error;
    /// <summary>
    /// 备份服务结束时间
    /// </summary>
    private DateTime _resultDateTime;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="result">是否成功</param>
    /// <param name="processedCount">已处理的个数</param>
    /// <param name="failedCount">失败的个数</param>
    /// <param name="fileSize">数据量大小</param>
    /// <param name="error">错误码</param>
    /// <param name="datetime">结束时间</param>
    private BackupStatus(bool result, int processedCount, int failedCount, long fileSize, WindowsBackUp.Models.Enums.ErrorCode error, DateTime datetime)
    {
        // Values are stored as given; the factories do all clamping and sentinel choice, which is
        // why the constructor is private.
        _result = result;
        _processedCount = processedCount;
        _failedCount = failedCount;
        _fileSize = fileSize;
        _error = error;
        _resultDateTime = datetime;
    }

    /// <summary>
    /// 是否成功
    /// </summary>
    public bool IsSuccessful()
    {
        return _result;
    }

    /// <summary>
    /// 已处理的个数
    /// </summary>
    public int ProcessedCount()
    {
        return _processedCount;
    }

    /// <summary>
    /// 失败的个数
    /// </summary>
    public int FailedCount()
    {
        return _failedCount;
    }

    /// <summary>
    /// 数据量大小
    /// </summary>
    public long TotalBytes()
    {
        return _fileSize;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public WindowsBackUp.Models.Enums.ErrorCode ErrorCode()
    {
        return _error;
    }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime Timestamp()
    {
        return _resultDateTime;
    }

    /// <summary>
    /// 返回成功的结果
    /// </summary>
    /// <param name="resultTime">备份服务结束时间</param>
    /// <param name="processedCount">已处理的个数</param>
    /// <param name="failedCount">失败的个数</param>
    /// <param name="fileSize">数据量大小</param>
    /// <returns>备份服务的结果</returns>
    public static BackupStatus CreateSuccess(DateTime resultTime, int processedCount = 0, int failedCount = 0, long fileSize = 0)
    {
        // Negative inputs are clamped, e.g. processedCount -5 becomes 0, so callers can never see
        // -1 on a success.
        return new BackupStatus(true, Math.Max(0, processedCount), Math.Max(0, failedCount), Math.Max(0, fileSize), WindowsBackUp.Models.Enums.ErrorCode.None, resultTime);
    }

    /// <summary>
    /// 返回失败的结果
    /// </summary>
    /// <param name="resultTime">备份服务结束时间</param>
    /// <param name="error">备份服务失败后的错误码</param>
    /// <returns>备份服务的结果</returns>
    public static BackupStatus CreateFailure(DateTime resultTime, WindowsBackUp.Models.Enums.ErrorCode error)
    {
        // -1 in all three numeric fields marks a failure; callers reading counts should check
        // IsSuccessful first.
        return new BackupStatus(false, -1, -1, -1, error, resultTime);
    }
}

/// <summary>
/// 命名管道服务
/// </summary>
public sealed class PipeServer : IDisposable
{
    /// <summary>
    /// 接收计划任务的管道
    /// </summary>
    private NamedPipeServerStream _serverAuto;
    /// <summary>
    /// 接收打开程序命令的管道
    /// </summary>
    private NamedPipeServerStream _serverManual;

    /// <summary>
    /// cancellation tokensource
    /// </summary>
    private CancellationTokenSource _tokenSourceAuto = new CancellationTokenSource();

    /// <summary>
    /// cancellation tokensource
    /// </summary>
    private CancellationTokenSource _tokenSourceManual = new CancellationTokenSource();

    /// <summary>
    /// 构造函数
    /// </summary>
    public PipeServer()
    {

    }

    /// <summary>
    /// 内部锁
    /// </summary>
    private static readonly object _lock = new object();

    /// <summary>
    /// 单件实例
    /// </summary>
    private static PipeServer _instance = null;

    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns>命名管道服务</returns>
    public static PipeServer GetInstance()
    {
        // The lock ensures concurrent first callers create a single instance; later callers get
        // that same object.
        lock (_lock)
        {
            if (_instance == null)
                _instance = new PipeServer();
        }
        return _instance;
    }

    /// <summary>
    /// 开启线程监听计划任务数据
    /// </summary>
    public void StartDataListener()
    {
        try
        {
            // The outer task finishes once DataPipeLoop reaches its first await, so this catch
            // only sees scheduling failures; errors inside the loop are logged by the loop itself.
            Task.Factory.StartNew<Task>(DataPipeLoop, TaskCreationOptions.LongRunning);
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(StringResources.eco(1380039939) + ex.Message);
        }
    }

    /// <summary>
    /// 开启线程监听打开程序的命令
    /// </summary>
    public void StartAppListener()
    {
        try
        {
            Task.Factory.StartNew<Task>(AppOpenPipeLoop, TaskCreationOptions.LongRunning);
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(StringResources.eco(1380039968) + ex.Message);
        }
    }

    /// <summary>
    /// 定义对象不再需要操作时的操作方法
    /// </summary>
    public void StopDataListener()
    {
        // Cancelling only stops the loop at its next check; disposing the shared field ends
        // whatever connection is in progress.
        _tokenSourceAuto?.Cancel();
        _serverAuto?.Dispose();
    }

    /// <summary>
    /// 定义对象不再需要操作时的操作方法（任务栏）
    /// </summary>
    public void StopAppListener()
    {
        _tokenSourceManual?.Cancel();
        _serverManual?.Dispose();
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        // Both listeners are stopped before the log line, so the message is written after shutdown
        // has been requested.
        StopDataListener();
        StopAppListener();
        AppLogger3.LogInfo(StringResources.eco(1380040388));
    }

    /// <summary>
    /// 循环接收计划任务编号列表
    /// </summary>
    private async Task DataPipeLoop()
    {
        try
        {
            // The token is checked once per iteration, after a connection has been handled and the
            // two-second pause has passed.
            while (!_tokenSourceAuto.IsCancellationRequested)
            {
                try
                {
                    // A fresh inbound stream is created for every client and assigned to the field
                    // so StopDataListener can reach it from another thread.
                    using (_serverAuto = new NamedPipeServerStream(StringResources.eco(1380039866),
                        PipeDirection.In,
                        NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        AppLogger3.LogInfo(StringResources.eco(1380039769));

                        // Blocks the current thread until a client connects; cancellation alone
                        // does not interrupt this wait.
                        _serverAuto.WaitForConnection();

                        AppLogger3.LogInfo(StringResources.eco(1380039778));

                        using (StreamReader sr = new StreamReader(_serverAuto))
                        {
                            // Only the first line is read; the client must send the whole JSON id
                            // list on one line.
                            string temp = await sr.ReadLineAsync();

                            List<long> totalInfo = SerializableHelper.DerializeJson<List<long>>(temp);

                            // The ids are handed to the scheduled-task queue; running them is left
                            // to ScheduledTaskRunner.
                            ScheduledTaskRunner.GetInstance().EnqueueTaskIds(totalInfo);
                        }
                    }

                    // Clears the field after the using block so a later StopDataListener call does
                    // not act on a finished stream.
                    _serverAuto?.Dispose();
                    _serverAuto = null;
                }
                catch (Exception ex)
                {
                    // Any failure in connecting, reading or parsing ends only this connection; the
                    // loop logs it and continues.
                    _serverAuto?.Dispose();
                    _serverAuto = null;
                    AppLogger3.LogInfo(StringResources.eco(1380039708) + ex.Message);
                }

                // Pauses two seconds between connections whether or not the last one succeeded.
                Thread.Sleep(2 * 1000);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(StringResources.eco(1380039740) + ex.Message);
        }
    }

    /// <summary>
    /// 循环接收打开程序的命令
    /// </summary>
    private async Task AppOpenPipeLoop()
    {
        try
        {
            // Works like DataPipeLoop but uses its own token, stream field and pipe name, so the
            // two listeners start and stop independently.
            while (!_tokenSourceManual.IsCancellationRequested)
            {
                try
                {
                    // Uses a separate pipe name from the task-id pipe, so a client's command can
                    // never be parsed as a task list.
                    using (_serverManual = new NamedPipeServerStream(StringResources.eco(1380004484),
                        PipeDirection.In,
                        NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        AppLogger3.LogInfo(StringResources.eco(1380040132));

                        _serverManual.WaitForConnection();

                        AppLogger3.LogInfo(StringResources.eco(1380040168));

                        using (StreamReader sr = new StreamReader(_serverManual))
                        {
                            string temp = await sr.ReadLineAsync();
                            AppLogger3.LogInfo(StringResources.eco(1380040069) + temp);
                            // Every received line is logged above; only an exact, case-sensitive
                            // match with the expected command triggers the broadcast, and anything
                            // else is ignored.
                            if (temp == StringResources.eco(1380004522))
                            {
                                AppLogger3.LogInfo(StringResources.eco(1380040125));
                                // MsgType.OnOpenThisApp is sent as both message and token, so only
                                // recipients registered with that token receive it.
                                TS.MvvmLight.Messaging.Messenger.Default.Send(MsgType.OnOpenThisApp, MsgType.OnOpenThisApp);
                            }
                        }
                    }
                    _serverManual?.Dispose();
                    _serverManual = null;
                }
                catch (Exception ex)
                {
                    _serverManual?.Dispose();
                    _serverManual = null;
                    AppLogger3.LogInfo(StringResources.eco(1380040025) + ex.Message);
                }

                // The same two-second pause applies here, so at most one open command is handled
                // per connection-and-pause cycle.
                Thread.Sleep(2 * 1000);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(StringResources.eco(1380040052) + ex.Message);
        }
    }
}
