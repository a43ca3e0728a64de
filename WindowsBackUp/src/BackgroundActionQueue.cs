/*
 * Two independent helpers share this file: a one-shot reporter that turns progress numbers or
 * error codes into a BackupStatus stamped with one fixed UTC time, and a process-wide queue whose
 * single background worker runs queued delegates one at a time. Report may overwrite a pending
 * status any number of times. The first successful TryGetResult or TryReportError call claims a
 * status, and every later claim fails. EnqueueAutoClear wraps each path in a delegate that calls
 * DeletePath, which retries failed deletions and then records the clear against its configuration
 * ID.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Extensions;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

/// <summary>
/// 按UTC时间生成只能取出一次的备份状态结果
/// </summary>
public sealed class ResultReporter
{
    /// <summary>
    /// Always UTC, because the constructor converts Local or Unspecified input, so every status
    /// built here carries the same normalized timestamp.
    /// </summary>
    private readonly DateTime TimeByS;
    /// <summary>
    /// 0 until a result is claimed, then 1; it is only read and changed through Interlocked, so
    /// concurrent callers agree on which one claimed it.
    /// </summary>
    private int _isFinished;
    /// <summary>
    /// Latest status from Report; it stays null until Report is called, which is what TryGetResult
    /// checks.
    /// </summary>
    private BackupStatus processTaskEvent;

    public ResultReporter(DateTime time)
    {

        if (time.Kind == DateTimeKind.Utc)
        {
            this.TimeByS = time;
        }
        else
        {
            // ToUniversalTime treats an Unspecified value as local time, so it is shifted by the
            // local offset.
            this.TimeByS = time.ToUniversalTime();
        }
    }

    /// <summary>
    /// Report runs first, so once the result is claimed the new numbers are dropped and this
    /// returns false with a null result.
    /// </summary>
    public bool TryReport(int arg1, int arg2, long step, out BackupStatus result)
    {
        this.Report(arg1, arg2, step);
        return this.TryGetResult(out result);
    }

    public void Report(int eventID, int stepIdx, long step)
    {
        // Compare-exchange with 0 and 0 never changes the flag; it only reads it atomically, so
        // after a claim the pending status is frozen.
        if (Interlocked.CompareExchange(ref _isFinished, 0, 0) != 0) return;

        // Failure only when both are non-positive: (0, 0) becomes Failed_Unkonow, while (0, 3) or
        // (2, 0) still produce a success status.
        if (eventID <= 0 && stepIdx <= 0)
        {
            this.processTaskEvent = BackupStatus.CreateFailure(TimeByS, ErrorCode.Failed_Unkonow);
            return;
        }

        this.processTaskEvent = BackupStatus.CreateSuccess(TimeByS, eventID, stepIdx, step);

    }

    public bool TryGetResult(out BackupStatus result)
    {
        // Returns false without using up the one-shot, so a call after a later Report can still
        // succeed.
        if (this.processTaskEvent == null)
        {
            result = null;
            return false;
        }
        return this.TryGetProcessEvent(this.processTaskEvent, out result);
    }

    public bool TryReportError(ErrorCode errorCode, out BackupStatus result)
    {
        // OK is replaced so an error report never carries OK; any other code passes through.
        // Claiming here also uses up the one-shot, so a pending Report status can no longer be
        // taken.
        var eCode = errorCode == ErrorCode.OK ? ErrorCode.Failed_Unkonow : errorCode;
        return this.TryGetProcessEvent(BackupStatus.CreateFailure(TimeByS, eCode), out result);
    }


    public bool TryReportFirstError(out BackupStatus result)
    {
        return this.TryReportError(ErrorCode.Failed_Unkonow, out result); ;
    }

    public bool TryReportSecondError(out BackupStatus result)
    {
        return this.TryReportError(ErrorCode.Failed_Unkonow, out result); ;
    }

    private bool TryGetProcessEvent(BackupStatus itemProcessTask, out BackupStatus result)
    {
        // Sets the flag from 0 to 1 and returns the old value, so exactly one caller sees 0 and
        // gets the status; every other caller gets false and null.
        if (Interlocked.CompareExchange(ref _isFinished, 1, 0) != 0)
        {
            result = null;
            return false;
        }
        result = itemProcessTask;
        return true;
    }
}

/// <summary>
/// 后台动作队列单例
/// </summary>
public sealed class BackgroundActionQueue : IDisposable
{
    /// <summary>
    /// The worker takes delegates in enqueue order and ignores their bool results.
    /// </summary>
    private readonly ConcurrentQueue<Func<bool>> _actionQueue = new ConcurrentQueue<Func<bool>>();
    private CancellationTokenSource _cts = new CancellationTokenSource();
    public BackgroundActionQueue()
    {
        // The worker starts on construction, so the first GetInstance call also starts background
        // processing.
        StartWorker();
    }

    /// <summary>
    /// 延迟初始化，线程池安全的Lazy模式
    /// </summary>
    private static readonly Lazy<BackgroundActionQueue> _instance =
        new Lazy<BackgroundActionQueue>(() => new BackgroundActionQueue());

    /// <summary>
    /// 线程安全的单例实例
    /// </summary>
    public static BackgroundActionQueue GetInstance()
    {
        return _instance.Value;
    }

    /// <summary>
    /// 确保后台任务已启动
    /// </summary>
    public void StartWorker()
    {
        try
        {
            Task.Run(() => ProcessQueue(_cts.Token));
        }
        catch (Exception)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance10"));
            return;
        }
    }

    /// <summary>
    /// 添加自动清理队列动作
    /// </summary>
    /// <param name="action">自动清理队列动作</param>
    public void Enqueue(Func<bool> action)
    {
        if (action == null)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance11"));
            return;
        }

        _actionQueue.Enqueue(action);
    }

    /// <summary>
    /// 后台循环执行队列中的动作
    /// </summary>
    private void ProcessQueue(CancellationToken ctsToken)
    {
        try
        {
            while (!ctsToken.IsCancellationRequested)
            {
                if (_actionQueue.TryDequeue(out var action))
                {
                    try
                    {
                        if (action == null)
                        {
                            continue;
                        }
                        // An exception from one action is logged and the loop moves on, so one
                        // failing delete does not stop the worker.
                        action.Invoke();
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance13") + ex.Message);
                    }
                    continue;
                }

                if (_actionQueue.IsEmpty)
                {
                    try
                    {
                        // An empty queue makes the worker sleep up to 20 seconds, so a new action
                        // can wait that long. Cancellation ends the wait: a canceled Delay
                        // surfaces as an AggregateException that is logged here before the loop
                        // condition exits, while a canceled Wait throws OperationCanceledException
                        // to the outer handler.
                        Task.Delay(20000, ctsToken).Wait(ctsToken);
                    }
                    catch (AggregateException ex)
                    {
                        AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance14") + ex.Message);
                    }
                }
            }
        }
        catch (OperationCanceledException ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError") + ex.Message);
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError_BaseErro") + ex.Message);
        }
    }

    public void Shutdown()
    {
        try
        {
            // Cancelling first lets the worker see the request through the token it already holds;
            // the source is then disposed without waiting for the worker to end.
            _cts?.Cancel();
            _cts?.Dispose();
        }
        catch (Exception ex)
        {
            var message = Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance15") + ex.Message;
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// 自动清理数据队列添加数据
    /// </summary>
    public void EnqueueAutoClear(List<AutoClearPathInfo> autoClearPathInfos)
    {

        // Each item gets its own delegate, which returns true whatever DeletePath reports. A null
        // list throws from the foreach.
        foreach (var item in autoClearPathInfos)
        {
            Enqueue(() =>
            {
                this.DeletePath(item.Deleted_Dir_Path, item.Id);
                return true;
            });
        }
    }


    /// <summary>
    /// 清理路径，成功与否都从队列移除
    /// </summary>
    public bool DeletePath(string clearPath, long configId)
    {
        bool isSuccess = false;
        try
        {
            // A blank path counts as done without touching the database, so it is never retried.
            if (string.IsNullOrWhiteSpace(clearPath))
            {
                AppLogger3.LogInfo(StringResources.Get(1380040212));
                return true;
            }

            // 最多重试3次，总共3次尝试
            int maxRetries = 3;
            // attempt only advances in the catch, so the loop ends by break after a pass with no
            // exception or after three failures. Example: three failing deletes wait 6 seconds
            // after the first and second, about 12 seconds in all, then return false.
            for (int attempt = 0; attempt < maxRetries;)
            {
                try
                {
                    if (File.Exists(clearPath))
                    {
                        File.Delete(clearPath);
                        AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance16") + clearPath);
                    }
                    else if (Directory.Exists(clearPath)) // 需要递归删除目录
                    {
                        Directory.Delete(clearPath, true);
                        AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance17") + clearPath);
                    }
                    else
                    {
                        // A path that no longer exists is still treated as cleared, so the
                        // database update below runs for it too.
                        AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance18") + clearPath);
                    }

                    // The returned task is discarded, so DeletePath returns without waiting for
                    // the database update.
                    _ = BackupDataAccessHelper.Instance.UpdateAutoClearSuccessDataAsync(configId).ConfigureAwait(false);

                    isSuccess = true;
                    break;
                }
                catch (Exception ex)
                {
                    // 判断重试次数
                    attempt++;
                    AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance1100") + clearPath + Strings.Get("Log_FileBackupDetailsViewModel_ClearPath7") + ex.Message);


                    // 如果不是最后一次尝试，等待6秒后重试
                    if (attempt < maxRetries)
                    {
                        try
                        {
                            // Blocks the worker thread, so other queued deletes wait out the retry
                            // delay too.
                            Task.Delay(6000).Wait(); // 延迟6秒
                        }
                        catch (AggregateException ex1)
                        {
                            AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance19") + ex1.Message);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupRestoreWindowViewModel_ClientInstance1100") + ex.Message);
        }
        return isSuccess;
    }

    public void Dispose()
    {
        Shutdown();
    }
}
