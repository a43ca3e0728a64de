using ObvoTia.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace ObvoTia.Servers
{
    /// <summary>
    /// Every four hours, reads the folders due for clearing from the database and deletes them one
    /// at a time on a single queue worker.
    /// </summary>
    public class AutoClearAnomalyDataClearServer : IDisposable
    {
        private readonly ConcurrentQueue<Func<bool>> _queue = new ConcurrentQueue<Func<bool>>();
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Lazy singleton, so the process has one shared queue, timer and worker.
        /// </summary>
        private static readonly Lazy<AutoClearAnomalyDataClearServer> _instance = new Lazy<AutoClearAnomalyDataClearServer>(() => new AutoClearAnomalyDataClearServer());
        public static AutoClearAnomalyDataClearServer Instance => _instance.Value;

        private System.Timers.Timer _clearFileDirTimer;

        public void StartTimer()
        {
            try
            {
                // A repeat call keeps the existing timer and restarts its four-hour count.
                if (_clearFileDirTimer == null)
                {
                    LoggerHelper.Info("Clear File Dir Start Normal");
                    // Enabled does not fire Elapsed immediately, so the first clearing happens
                    // four hours after start.
                    _clearFileDirTimer = new System.Timers.Timer
                    {
                        AutoReset = true,
                        Interval = 4 * 60 * 60 * 1000, // 4h
                        Enabled = true
                    };
                    //绑定Elapsed事件
                    _clearFileDirTimer.Elapsed += (o, e) =>
                    {
                        LoggerHelper.Info("Start Get Data Allots");
                        // Elapsed runs on a pool thread and only enqueues work, so deletions run
                        // on the worker and never on the timer thread.
                        GetAutoClearPathDataAllots();
                    };
                    _clearFileDirTimer.Start(); //启动定时器
                    // 启动执行线程
                    Task.Run(() => ProcessQueueCommand(_cts.Token));
                }
                else
                {
                    LoggerHelper.Info("Clear File Dir Start Repeat");
                    _clearFileDirTimer.Stop();
                    _clearFileDirTimer.Interval = 4 * 60 * 60 * 1000;
                    _clearFileDirTimer.Start(); //启动定时器
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Clear File Dir Monitor Start Error:" + ex.Message);
            }
        }


        /// <summary>
        /// Null callbacks are dropped with a log entry.
        /// </summary>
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
        /// A single consumer runs queued deletions in order. When the queue is empty it sleeps up
        /// to 20 minutes, so a new item can wait that long before it starts.
        /// </summary>
        private void ProcessQueueCommand(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (_queue.TryDequeue(out Func<bool> execAsync))
                    {
                        try
                        {
                            if (execAsync == null)
                            {
                                continue;
                            }

                            execAsync.Invoke();
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Info("Execute Auto Clear Error: " + ex.Message);
                        }
                        continue;
                    }

                    if (_queue.IsEmpty)
                    {
                        // Cancelling the token ends the wait early. Wait(token) then throws
                        // OperationCanceledException, the outer catch takes it, and the loop ends.
                        try
                        {
                            // 20分钟
                            Task.Delay(1000 * 60 * 20, token).Wait(token);
                        }
                        catch (AggregateException aEx)
                        {
                            LoggerHelper.Info("Normal Cancel Task.Delay Aggregate:" + aEx.Message);
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                LoggerHelper.Info("Normal Cancel Operation:" + ex.Message);
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Process Queue Error: " + ex.Message);
            }
        }

        private void StopDispose()
        {
            try
            {
                _cts?.Cancel();
                _clearFileDirTimer?.Stop();
                _clearFileDirTimer?.Close();
                _clearFileDirTimer = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Stop Dispose Error: " + ex.Message);
            }
        }

        public void GetAutoClearPathDataAllots()
        {
            // Blocks the timer thread until the database read finishes. Each row becomes one
            // queued deletion.
            var datas = BackupDataAccessHelper.Instance.GetAutoClearPathInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            foreach (var item in datas)
            {
                // The foreach variable is fresh on each pass, so each queued task keeps its own
                // path and id.
                EnqueueTask(() => ClearDirectoryCommand(item.Deleted_Dir_Path, item.Id));
            }
        }

        /// <summary>
        /// Returns true when the folder is deleted or already absent, and also for an empty path.
        /// It makes up to 3 attempts 6 seconds apart, so it waits at most 12 seconds before
        /// returning false.
        /// </summary>
        public bool ClearDirectoryCommand(string dirPath, long id)
        {
            bool result = false;
            try
            {
                if (string.IsNullOrWhiteSpace(dirPath))
                {
                    LoggerHelper.Info("Clear Dir Path Is Null");
                    return true;
                }

                int maxRetry = 3;
                int retry = 0;
                while (retry < maxRetry)
                {
                    try
                    {
                        if (Directory.Exists(dirPath))
                        {
                            Directory.Delete(dirPath, true);
                            LoggerHelper.Info("Clear Dir Path Suc: " + dirPath);
                        }
                        else
                        {
                            LoggerHelper.Info("Dir Path Not Exists: " + dirPath);
                        }

                        BackupDataAccessHelper.Instance.UpdateAutoClearSuccessDataAsync(id).ConfigureAwait(false).GetAwaiter().GetResult();
                        result = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        retry++;
                        LoggerHelper.Info("Clear Dir Path Error: " + dirPath + ", Error Content: " + ex.Message);
                        if (retry < maxRetry)
                        {
                            try
                            {
                                Task.Delay(6 * 1000).Wait();
                            }
                            catch (AggregateException aEx)
                            {
                                LoggerHelper.Info("Clear Dir Path Task.Delay Aggregate Error:" + aEx.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Clear Dir Path Error: " + ex.Message);
            }
            return result;
        }

        public void Dispose()
        {
            StopDispose();
            _cts.Dispose();
        }
    }
}
