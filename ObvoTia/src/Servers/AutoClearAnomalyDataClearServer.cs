/*
 * Deletes the files and folders that the database lists for cleanup. A four-hour timer reads the
 * pending records and queues one delete callback per record. A separate consumer loop, stopped
 * through the shared cancellation source, runs those callbacks one at a time and sleeps twenty
 * minutes whenever the queue is empty. Each callback retries its delete and then marks the record
 * cleared. Dispose cancels the loop and tears down the timer.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ObvoTia.Helpers;
using Timer = System.Timers.Timer;

namespace ObvoTia.Servers;

public class AutoClearAnomalyDataClearServer : IDisposable
{
    /// <summary>
    /// Lazy gives one shared instance, built on first use, even when threads race to get it.
    /// </summary>
    private static readonly Lazy<AutoClearAnomalyDataClearServer> _instance = new(() => new AutoClearAnomalyDataClearServer());
    public static AutoClearAnomalyDataClearServer Instance => _instance.Value;

    private Timer? _clearFileDirTimer;
    /// <summary>
    /// The timer thread fills this queue and the consumer loop drains it; the concurrent queue lets
    /// both use it without a lock.
    /// </summary>
    private readonly ConcurrentQueue<Func<bool>> _queue = new();
    private CancellationTokenSource _cts = new();

    public void StartTimer()
    {
        try
        {
            if (_clearFileDirTimer == null)
            {
                LoggerHelper.Info("Clear File Dir Start Normal");
                // 1000 * 60 * 60 * 4 ms is 14,400,000 ms, which is four hours. The timer first
                // fires after one full interval, so the first scan comes four hours after start.
                _clearFileDirTimer = new Timer
                {
                    AutoReset = true,
                    Interval = 1000d * 60 * 60 * 4,
                    Enabled = true
                };
                _clearFileDirTimer.Elapsed += (_, e) =>
                {
                    LoggerHelper.Info($"Start Get Data Allots");
                    GetAutoClearPathDataAllots();
                };
                _clearFileDirTimer.Start();
                // Runs the consumer loop on a pool thread, once per new timer. The loop reads
                // _cts.Token, so cancelling _cts ends it.
                Task.Run(() => ProcessQueueCommand(_cts.Token));
            }
            else
            {
                LoggerHelper.Info("Clear File Dir Start Repeat");
                // A repeated call only restarts the four-hour countdown and adds no second Elapsed
                // handler or consumer loop.
                _clearFileDirTimer.Stop();
                _clearFileDirTimer.Interval = 1000d * 60 * 60 * 4;
                _clearFileDirTimer.Start();
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"Clear File Dir Monitor Start Error:{ex.Message}");
        }
    }

    public void EnqueueTask(Func<bool> commonCallback)
    {
        if (commonCallback == null)
        {
            LoggerHelper.Info("Enqueue Task Async Callback Is Null");
            return;
        }

        _queue.Enqueue(commonCallback);
    }

    /// <summary>
    /// Takes at most one callback per pass. When the queue is then empty it waits 20 minutes (1000
    /// * 60 * 20 ms), so a record queued by the timer starts within about 20 minutes. The bool each
    /// callback returns is discarded.
    /// </summary>
    private void ProcessQueueCommand(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                if (_queue.TryDequeue(out var commonCallback))
                {
                    try
                    {
                        if (commonCallback == null)
                        {
                            continue;
                        }

                        commonCallback();
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Info($"Execute Auto Clear Error: {ex.Message}");
                    }
                }

                if (_queue.IsEmpty)
                {
                    try
                    {
                        // Passing the token lets cancellation cut the wait short with an
                        // OperationCanceledException, which the outer catch treats as a normal
                        // exit. If the delay task ends cancelled first, the AggregateException is
                        // caught here and the loop test sees the token.
                        Task.Delay(1000 * 60 * 20, token).Wait(token);
                    }
                    catch (AggregateException ex)
                    {
                        LoggerHelper.Info($"Normal Cancel Task.Delay Aggregate:{ex.Message}");
                    }
                }
            }
        }
        catch (OperationCanceledException ex)
        {
            LoggerHelper.Info($"Normal Cancel Operation:{ex.Message}");
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"Process Queue Error: {ex.Message}");
        }
    }

    private void StopDispose()
    {
        try
        {
            // Cancelling first ends the consumer's wait before the timer is closed.
            _cts?.Cancel();//仍在执行，需要先取消操作
            _clearFileDirTimer?.Stop();
            _clearFileDirTimer?.Close();
            _clearFileDirTimer = null;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Stop Dispose Error: {ex.Message}");
        }
    }

    public void GetAutoClearPathDataAllots()
    {
        // Blocks the timer thread until the pending records have been read.
        var dataAllots = BackupDataAccessHelper.Instance.GetAutoClearPathInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        foreach (var item in dataAllots)
        {
            // Each lambda captures its own item, because a foreach variable is fresh on every
            // pass.
            EnqueueTask(() => ClearDirectoryCommand(item.Deleted_Dir_Path, item.Id));
        }
    }

    /// <summary>
    /// Returns true once the path is gone and the record has been marked. A blank path
    /// also returns true, but its record is not touched.
    /// </summary>
    public bool ClearDirectoryCommand(string dirPath, long id)
    {
        var clearSuccess = false;
        try
        {
            if (string.IsNullOrWhiteSpace(dirPath))
            {
                LoggerHelper.Info("Clear Dir Path Is Null");
                return true;
            }

            // Allows three attempts, with a six-second pause after each failure except the last:
            // at most two pauses, twelve seconds in all.
            var maxRetryCount = 3;
            var curRetryCount = 0;
            while (curRetryCount < maxRetryCount)
            {
                // 开始尝试删除
                try
                {
                    // The recorded path may name a file or a folder. A folder is deleted with all
                    // its contents, and a path that no longer exists still counts as cleared.
                    if (File.Exists(dirPath))
                    {
                        File.Delete(dirPath);
                        LoggerHelper.Info($"Clear File Path Suc: {dirPath}");
                    }
                    else if (Directory.Exists(dirPath))
                    {
                        Directory.Delete(dirPath, true);
                        LoggerHelper.Info($"Clear Dir Path Suc: {dirPath}");
                    }
                    else
                    {
                        LoggerHelper.Info($"Clear Path Not Exists: {dirPath}");
                    }

                    BackupDataAccessHelper.Instance.UpdateAutoClearSuccessDataAsync(id).ConfigureAwait(false).GetAwaiter().GetResult();
                    clearSuccess = true;
                    break;
                }
                catch (Exception ex)
                {
                    curRetryCount++;
                    LoggerHelper.Info($"Clear Dir Path Error: {dirPath}, Error Content: {ex.Message}");
                    if (curRetryCount < maxRetryCount)
                    {
                        try
                        {
                            Task.Delay(1000 * 6).Wait();
                        }
                        catch (AggregateException ex2)
                        {
                            LoggerHelper.Info($"Clear Dir Path Task.Delay Aggregate Error:{ex2.Message}");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"Clear Dir Path Error: {ex.Message}");
        }

        return clearSuccess;
    }

    public void Dispose()
    {
        StopDispose();
        _cts.Dispose();
    }
}
