/*
 * Every six minutes, picks the backup plans that are due, makes sure the backup app is running,
 * sends it the due plan ids over a named pipe, and then writes the changed plan records back. A
 * timed plan is due once enough minutes have passed since it was created; a startup plan is due
 * when the boot count reaches its target. Records are updated only after delivery succeeds, so
 * undelivered plans are picked again next time. An interlocked flag keeps checks from overlapping,
 * and Stop raises a flag that each step tests before going on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ObvoTia.Helpers;
using ObvoTia.Models;
using TS;

namespace ObvoTia.Servers;

public class WindowsBackUpPlanTaskServer
{
    private const string _pipeConnectName = "Rallebex_WinBackUpPipe_Server";
    private const string _appExeName = "telriRel Windows Backup";
    private const string _iniFileName = "lanconfig.ini";
    private static readonly Lazy<WindowsBackUpPlanTaskServer> _instance = new(() => new WindowsBackUpPlanTaskServer());

    public static WindowsBackUpPlanTaskServer Instance => _instance.Value;

    /// <summary>
    /// Refilled on each check and read by ConnectPipeWithRetry. Only one check runs at a time, so
    /// the list does not change while it is being sent.
    /// </summary>
    private List<long> _planIds = new();
    private string _iniFilePath = string.Empty;
    private string _appExePath = string.Empty;
    private System.Timers.Timer? _timerCheckPlanTask;
    /// <summary>
    /// Holds 1 while a check runs and 0 otherwise; it is switched only through Interlocked.
    /// </summary>
    private int _isCheckIssuingTasksFlag;
    /// <summary>
    /// Stop sets this flag, and each stage of a check reads it, so a running check gives up between
    /// steps.
    /// </summary>
    private bool _isStopServer;

    public WindowsBackUpPlanTaskServer()
    {
        // The two GetDirectoryName calls climb from the assembly file to the parent of its folder.
        // An assembly at A\B\svc.exe gives A, where the ini file and the app exe are looked for.
        var parentDir = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        _iniFilePath = Path.Combine(parentDir, _iniFileName);
        _appExePath = Path.Combine(parentDir, $"{_appExeName}.exe");
    }

    public void Start()
    {
        try
        {
            _isStopServer = false;

            if (_timerCheckPlanTask == null)
            {
                LoggerHelper.Info("BackUp Plan Task Monitor Start Normal");
                _timerCheckPlanTask = new System.Timers.Timer();
                _timerCheckPlanTask.AutoReset = true;
                _timerCheckPlanTask.Elapsed += (o, e) =>
                {
                    LoggerHelper.Info("======== Check Distribute BackUp Plan Task =======");
                    StartCheckDistributePlanTask();
                };
                // 360000 ms is six minutes; the first check runs one interval after Start.
                _timerCheckPlanTask.Interval = 360000;
                _timerCheckPlanTask.Enabled = true;
                _timerCheckPlanTask.Start();
            }
            else
            {
                LoggerHelper.Info("BackUp Plan Task Monitor Start Repeat");
                _timerCheckPlanTask.Stop();
                _timerCheckPlanTask.Interval = 360000;
                _timerCheckPlanTask.Start();
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"BackUp Plan Task Monitor Start Error:{ex.Message}");
        }
    }

    internal void StartCheckDistributePlanTask()
    {
        // The timer keeps firing while a slow check is still running, and starting the app alone
        // can take about 100 seconds. A tick that finds the flag already at 1 returns at once.
        if (Interlocked.CompareExchange(ref _isCheckIssuingTasksFlag, 1, 0) == 1)
        {
            LoggerHelper.Info("Last Check Issuie Task Not Finished");
            return;
        }

        Interlocked.Exchange(ref _isCheckIssuingTasksFlag, 1);

        try
        {
            if (_isStopServer)
            {
                LoggerHelper.Info("server stop");
                return;
            }

            if (!BackupDataAccessHelper.Instance.CheckBackUpTaskDBExists())
            {
                LoggerHelper.Info("DB File Not Exists");
                return;
            }

            var planTasks = BackupDataAccessHelper.Instance.GetPlanTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var wsbCOunt = RegistryKeyHelper.GetWindowsBootCount();
            var currentUtc = DateTime.UtcNow;

            // Cleared before the scan, so ids from an earlier check are never sent again.
            _planIds.Clear();
            var dataTable = new List<TaskExecutePlanInfo>();
            LoggerHelper.Info($"Start Check Plan Task");
            foreach (var item in planTasks)
            {
                if (item.PlanType == 1) //0:One Time,1:Timed,2:Startup
                {
                    var createDate = CommonContextHelper.ConvertFromUnixTimestamp(item.CreateTime);
                    // Minutes since the plan was created. A negative gap means the creation time
                    // is ahead of the clock, and the plan is skipped.
                    var diffMinutes = (currentUtc - createDate).TotalMinutes;
                    if (diffMinutes < 0)
                    {
                        LoggerHelper.Info($"Minutes Diff Error:{diffMinutes}");
                        continue;
                    }

                    var timedTime = item.TimedPlanTime;
                    var execuTime = 0d;
                    // Converts the interval to minutes. Type 1 with 3 gives 180, type 2 with 2
                    // gives 2880, and type 0 or any other value uses the number as minutes.
                    switch (item.TimedTimeType)
                    {
                        case 0:
                            execuTime = timedTime;
                            break;
                        case 1:
                            execuTime = timedTime * 60;
                            break;
                        case 2:
                            execuTime = timedTime * 60 * 24;
                            break;
                        default:
                            execuTime = timedTime;
                            break;
                    }

                    // A due timed plan is rewritten as a deleted one-time record. Once the update
                    // is stored it no longer matches PlanType 1, so it fires only once.
                    if (execuTime <= diffMinutes)
                    {
                        _planIds.Add(item.TaskId);
                        item.PlanType = 0;
                        item.TimedTimeType = 0;
                        item.TimedPlanTime = 0;
                        item.IsDeleted = true;

                        dataTable.Add(item);
                    }
                }
                else if (item.PlanType == 2)
                {
                    // Matches once the boot count reaches the sum, also when the due boot ended
                    // before a check ran. A plan created at count 10 with BehavePlanCount 3 fires
                    // at 13; storing 13 as the new base makes the next run due at 16.
                    if ((item.BehavePlanCount + item.CreatedWindowsStartCount) <= wsbCOunt) //行为+创建
                    {
                        _planIds.Add(item.TaskId);
                        item.CreatedWindowsStartCount = wsbCOunt;

                        dataTable.Add(item);
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            if (_planIds.Count() <= 0)
            {
                LoggerHelper.Info($"None Has Execute Plan");
                return;
            }

            // Nothing is launched unless both the app and its ini file are in the parent folder.
            if (!File.Exists(_appExePath) || !File.Exists(_iniFilePath))
            {
                LoggerHelper.Info($"Resource Not Exists, App Paht:{_appExePath},File Path:{_iniFilePath}");
                return;
            }

            if (_isStopServer)
            {
                LoggerHelper.Info("server stop");
                return;
            }

            var ini = new IniFileHelper(_iniFilePath);
            // Any AutoStart value other than true, in any letter case, stops the check here before
            // the app is started. The due plans stay unchanged and are found again on the next
            // check.
            var autoStart = ini.IniReadValue("Settings", "AutoStart", "False");
            if (autoStart.ToLower() != "true")
            {
                LoggerHelper.Info($"Auto Start Setting is False");
                return;
            }

            var getResult = ConnectPipeWithRetry(_pipeConnectName, 5000, 3, _appExePath, _appExeName);
            LoggerHelper.Info($"Send Plan Task Result:{getResult}");
            if (!getResult || _isStopServer)
            {
                LoggerHelper.Info("Plan task delivery was not confirmed; leaving plan data unchanged for retry.");
                return;
            }

            LoggerHelper.Info($"Start Update Data");
            var updateResult = false;
            // Tries the update up to three times; a stop request between attempts leaves the
            // records as they were.
            for (var i = 0; i < 3 && !updateResult; i++)
            {
                if (_isStopServer)
                {
                    LoggerHelper.Info("server stop");
                    return;
                }

                updateResult = BackupDataAccessHelper.Instance.UpdatePlanTasksBatchAsync(dataTable).ConfigureAwait(false).GetAwaiter().GetResult();
            }

            if (!updateResult)
            {
                LoggerHelper.Info("Update Task Execute Plan DataTable Failed after delivery; the task may be delivered again on the next check.");
            }
            LoggerHelper.Info($"Start Update Data End");

        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"Check Distribute Plan Task Error:{ex.Message}");
        }
        finally
        {
            // Clearing the flag in finally lets the next tick run even after an early return or an
            // error.
            Interlocked.Exchange(ref _isCheckIssuingTasksFlag, 0);
        }
    }

    /// <summary>
    /// First makes sure the app process is running, trying to start it up to five times with 20
    /// seconds after each try (at most 100 seconds). It then connects to the local pipe as a
    /// write-only client and sends the ids. Returns true once the write and flush have finished within
    /// five seconds each; a stop request, a failed app start or three failed tries give false.
    /// </summary>
    private bool ConnectPipeWithRetry(string pipeName, int timeoutMs, int maxRetry, string wpfExePath, string wpfProcessName)
    {
        var retryCount = 0;
        try
        {
            LoggerHelper.Info($"Start Check App is Running");
            for (var i = 0; i < 5; i++)
            {
                if (_isStopServer)
                {
                    LoggerHelper.Info("server stop");
                    return false;
                }

                if (CommonContextHelper.IsWpfAppRunning(wpfProcessName))
                {
                    LoggerHelper.Info("wake up App Suc or has start");
                    break;
                }

                if (i <= 4)
                {
                    LoggerHelper.Info("Try to wake up App");
                    CommonContextHelper.StartWpfApp(wpfExePath);
                }

                Thread.Sleep(1000 * 20);
            }

            if (!CommonContextHelper.IsWpfAppRunning(wpfProcessName))
            {
                LoggerHelper.Info("wake up App Failed");
                return false;
            }

            LoggerHelper.Info($"Start Pip Issue Tasks");
            while (retryCount < maxRetry)
            {
                if (_isStopServer)
                {
                    LoggerHelper.Info("server stop");
                    return false;
                }

                try
                {
                    using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                    {
                        // Connect throws TimeoutException after timeoutMs if no server is
                        // listening. That uses up one of the maxRetry tries and is followed by a
                        // one-second pause.
                        pipeClient.Connect(timeoutMs);
                        if (pipeClient.IsConnected)
                        {
                            var data = _planIds.ToJson();
                            LoggerHelper.Info($"Plan Task Value:{data}");
                            // The message is the serialized id list plus a newline, encoded as
                            // UTF-8.
                            var msgBytes = Encoding.UTF8.GetBytes(data + Environment.NewLine);
                            if (pipeClient.WriteAsync(msgBytes, 0, msgBytes.Length).Wait(5000) && pipeClient.FlushAsync().Wait(5000))
                            {
                                return true;
                            }
                            LoggerHelper.Info($"Pipe Write Timeout");
                        }
                    }
                }
                catch (TimeoutException)
                {
                    LoggerHelper.Info($"Connect Pipe Timeout");
                }
                catch (Exception ex)
                {
                    LoggerHelper.Info($"Connect Pipe Error:{ex.Message}");
                }

                retryCount++;
                Thread.Sleep(1000);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"Connect Pipe Send Error:{ex.Message}");
        }

        return false;
    }

    public void Stop()
    {
        try
        {
            // The flag is set before the timer is closed, so a check already in progress stops at
            // its next flag test.
            _isStopServer = true;

            _timerCheckPlanTask?.Stop();
            _timerCheckPlanTask?.Close();
            _timerCheckPlanTask = null;
        }
        catch (Exception ex)
        {
            LoggerHelper.Info($"BackUp Plan Task Monitor Stop Error:{ex.Message}");
        }
    }
}
