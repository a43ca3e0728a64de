/*
 * Runs scheduled backups one at a time on a single background worker owned by a lazily created
 * singleton. EnqueueTaskIds turns each task ID into a delegate that calls TryScheduleBackupTask.
 * That method reads the main window's state through application resources and sends the ID with
 * Messenger once the window is on the backup task list, first showing a warning or waiting if it
 * is busy. One lock coordinates start and stop: the worker starts at most once and never after
 * Stop, and the cancellation source is disposed only after the worker has ended.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Extensions;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// 定时备份任务队列单例
/// </summary>
public sealed class ScheduledTaskRunner
{
    /// <summary>
    /// Set once by StartWorker; Stop reads it to decide whether disposal must wait for the worker.
    /// </summary>
    private Task _backgroundTask;
    /// <summary>
    /// Once true, StartWorker refuses to start a worker and later Stop calls return immediately.
    /// </summary>
    private bool _isStopped;
    private readonly ConcurrentQueue<Func<bool>> _actionQueue = new ConcurrentQueue<Func<bool>>();
    private readonly object _monitoringLock = new object();
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();

    public ScheduledTaskRunner()
    {
        // 启动监控任务
        StartWorker();
    }

    /// <summary>
    /// 延迟初始化，线程池安全的Lazy模式
    /// </summary>
    private static readonly Lazy<ScheduledTaskRunner> _instance =
        new Lazy<ScheduledTaskRunner>(() => new ScheduledTaskRunner(), LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// 线程安全的单例实例
    /// </summary>
    public static ScheduledTaskRunner GetInstance()
    {
        return _instance.Value;
    }

    public static void ShutdownIfCreated()
    {
        // Checking IsValueCreated avoids constructing the runner, and starting its worker, only to
        // stop it.
        if (_instance.IsValueCreated)
        {
            _instance.Value.StopNow();
        }
    }


    public void StartWorker()
    {
        try
        {
            lock (_monitoringLock)
            {
                // Prevents a second worker, and prevents starting after Stop, when the source may
                // already be disposed.
                if (_isStopped || _backgroundTask != null)
                {
                    return;
                }
                // The token is read inside the lock while the source is still live, and the worker
                // keeps this copy instead of reading _cts later.
                var token = _cts.Token;
                _backgroundTask = Task.Run(() => BackgroundTaskHandle(token));
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError1") + ex.Message);
        }
    }
    public void Enqueue(Func<bool> action)
    {
        if (action == null)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_add_action"));
            return;
        }

        _actionQueue.Enqueue(action);
    }

    /// <summary>
    /// 后台循环执行队列中的动作
    /// </summary>
    private void BackgroundTaskHandle(CancellationToken ctsToken)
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
                        // Actions run one at a time, so a delegate blocked in
                        // WaitForTaskListAndSend holds back every task queued after it.
                        action.Invoke();
                        // The 500 ms pause spaces out consecutive sends. If cancellation
                        // interrupts it, the catch below logs the exception and the loop condition
                        // then ends the worker.
                        Task.Delay(500, ctsToken).Wait(ctsToken);
                    }
                    catch (Exception ex)
                    {
                        AppLogger3.LogInfo(Strings.Get("Log_BackupWin_action") + ex.Message);
                    }
                    continue;
                }

                if (_actionQueue.IsEmpty)
                {
                    try
                    {
                        // An idle worker checks the queue every 5 seconds, so a newly queued task
                        // can wait up to that long.
                        Task.Delay(5000, ctsToken).Wait(ctsToken);
                    }
                    catch (AggregateException ex)
                    {
                        AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError_BaseDal_wait") + ex.Message);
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

    public void Stop()
    {
        Task backgroundTask;
        // The flag is set and the task read under the lock, so no concurrent StartWorker can start
        // a worker after this point.
        lock (_monitoringLock)
        {
            if (_isStopped)
            {
                return;
            }
            _isStopped = true;
            backgroundTask = _backgroundTask;
        }

        try
        {
            // Cancel runs outside the lock and stops both the worker loop and any
            // WaitForTaskListAndSend poll, since both check this source.
            _cts.Cancel();
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError_Stop") + ex.Message);
        }

        // With no worker, or a finished one, nothing else uses the source, so it is disposed
        // immediately.
        if (backgroundTask == null || backgroundTask.IsCompleted)
        {
            CleanupResources();
            return;
        }

        // 任务结束后再释放资源
        backgroundTask.ContinueWith(OnCompleted,
            CancellationToken.None,
            TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);
    }

    private void CleanupResources()
    {
        try
        {
            _cts.Dispose();
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo(Strings.Get("Log_BackupWin_MonitoringError_Dis") + ex.Message);
        }
    }

    public void EnqueueTaskIds(List<long> taskIds)
    {

        foreach (var taskId in taskIds)
        {
            // The foreach variable is fresh on each pass, so each delegate keeps its own ID. A
            // null list throws from the foreach.
            Enqueue(() => TryScheduleBackupTask(taskId));
        }
    }

    public void StopNow()
    {
        Stop();
    }

    public bool TryScheduleBackupTask(long taskId)
    {
        bool isScheduled = false;
        try
        {
            // Without the registered RestoreResources or its main window nothing can receive the
            // task, so false is returned and the delegate has already left the queue with no
            // retry.
            var resources = Application.Current.Resources[StringResources.Get(1380033611)] as RestoreResources;
            if (resources == null || resources.Main == null)
            {
                return isScheduled;
            }

            // The async lookup is waited on synchronously, so the worker blocks until the task
            // record is loaded.
            BackupTask backupTask = BackupDataAccessHelper.Instance.GetBackupTaskAsync(taskId).ConfigureAwait(false).GetAwaiter().GetResult();
            var properties = new Dictionary<string, string>();
            // The task-type property gets a fixed value for a missing task and one value each for
            // Disk, Files and System; any other type adds no entry.
            if (backupTask == null)
            {
                properties.Add(StringResources.Get(1379992438), StringResources.Get(1380033537));
            }
            else
            {
                switch (backupTask.TaskType)
                {
                    case BackupType.Disk:
                        properties.Add(StringResources.Get(1379992438), StringResources.Get(1380033653));
                        break;
                    case BackupType.Files:
                        properties.Add(StringResources.Get(1379992438), StringResources.Get(1380033638));
                        break;
                    case BackupType.System:
                        properties.Add(StringResources.Get(1379992438), StringResources.Get(1380033559));
                        break;
                }
            }

            string state = StringResources.Get(1380033586);
            // A minimized main window is first sent back to the main page and then receives the
            // task at once.
            if (resources.Main.IsMinToSalverState)
            {
                Messenger.Default.Send<string>(string.Empty, MsgType.BackMainPage);
                Messenger.Default.Send<long>(taskId, MsgType.AddScheduledTask);
                isScheduled = true;
                properties.Add(StringResources.Get(1379992417), state ?? string.Empty);
                AppLogger2.LogEvent(UsageEventType.ScheduledTask, UiEventType.ScheduledBackupStart, properties);
            }
            else if (resources.Main.ViewType == MainWindowViewType.BackupTaskList)
            {
                // On the task list the flag decides: when it is off the task is sent at once; when
                // it is on, the event is logged first and the call then waits for the flag to
                // clear.
                if (!FeatureFlags.IsImporting())
                {
                    Messenger.Default.Send<long>(taskId, MsgType.AddScheduledTask);
                    isScheduled = true;
                    properties.Add(StringResources.Get(1379992417), state ?? string.Empty);
                    AppLogger2.LogEvent(UsageEventType.ScheduledTask, UiEventType.ScheduledBackupStart, properties);
                }
                else
                {
                    state = StringResources.Get(1380033597);
                    properties.Add(StringResources.Get(1379992417), state ?? string.Empty);
                    AppLogger2.LogEvent(UsageEventType.ScheduledTask, UiEventType.ScheduledBackupStart, properties);
                    isScheduled = WaitForTaskListAndSend(resources, taskId);
                }
            }
            else
            {
                // Any other view gets a warning notice, with a separate message while a disk
                // partition or system restore is running. The task is then held until the window
                // returns to the task list.
                if (resources.Main.ViewType == MainWindowViewType.BackupRestoreAllType
                    && resources.BackupRestoreAllType != null
                    && (resources.BackupRestoreAllType.RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessRestoring
                        || resources.BackupRestoreAllType.RestoreViewProcessStateType == RestoreViewProcessType.SystemRestoreProcessRestoring))
                {
                    state = StringResources.Get(1380033597);
                    DialogService.ShowAsyncNotice(Localizer.GetString(StringResources.Get(1380033576)), Localizer.GetString(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                }
                else
                {
                    state = StringResources.Get(1380033995);
                    DialogService.ShowAsyncNotice(Localizer.GetString(StringResources.Get(1380034043)), Localizer.GetString(StringResources.Get(1379994538)), null, MessageLevel.Warning);
                }

                properties.Add(StringResources.Get(1379992417), state ?? string.Empty);
                AppLogger2.LogEvent(UsageEventType.ScheduledTask, UiEventType.ScheduledBackupStart, properties);
                isScheduled = WaitForTaskListAndSend(resources, taskId);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from the database lookup, is logged and the method
            // reports false.
            AppLogger3.LogInfo(StringResources.Get(1380033936) + ex.Message);
        }
        return isScheduled;
    }

    /// <summary>
    /// 等待回到任务列表页后再发送定时任务
    /// </summary>
    private bool WaitForTaskListAndSend(RestoreResources resources, long taskId)
    {
        // Checks repeatedly with no delay until the window shows the task list with the flag off,
        // then sends once and returns true. Cancellation through Stop ends the loop with false.
        while (!_cts.IsCancellationRequested)
        {
            if (resources.Main.ViewType == MainWindowViewType.BackupTaskList && !FeatureFlags.IsImporting())
            {
                Messenger.Default.Send<long>(taskId, MsgType.AddScheduledTask);
                return true;
            }
        }
        return false;
    }

    private void OnCompleted(Task task)
    {
        // Runs after the worker task ends, whatever its outcome, since the continuation was
        // registered with no completion condition.
        CleanupResources();
    }
}
