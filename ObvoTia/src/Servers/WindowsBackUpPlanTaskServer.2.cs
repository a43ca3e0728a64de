using ObvoTia.Models;
using ObvoTia.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using TS;

namespace ObvoTia.Servers
{
    /// <summary>
    /// Every six minutes, checks saved plans, marks the due ones in the database, wakes the desktop
    /// app and sends it the due task IDs over a named pipe.
    /// </summary>
    public class WindowsBackUpPlanTaskServer
    {
        private const string _pipeConnectName = "Rallebex_WinBackUpPipe_Server";


        private const string _appExeName = "telriRel Windows Backup";
        private const string _iniFileName = "lanconfig.ini";
        private Timer _timerCheckPlanTask;
        private int _isCheckIssuingTasksFlag = 0;
        private bool _isStopServer = false;

        private static readonly Lazy<WindowsBackUpPlanTaskServer> _instance = new Lazy<WindowsBackUpPlanTaskServer>(() => new WindowsBackUpPlanTaskServer());
        public static WindowsBackUpPlanTaskServer Instance => _instance.Value;

        private List<long> _planIds = new List<long>();

        private string _iniFilePath = string.Empty;
        private string _appExePath = string.Empty;


        public WindowsBackUpPlanTaskServer()
        {
            // Goes two levels up from this assembly's file, to the folder above the service's own
            // folder. The app exe and the ini file are expected there.
            string baseDir = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            _iniFilePath = Path.Combine(baseDir, _iniFileName);
            _appExePath = Path.Combine(baseDir, _appExeName + ".exe");
        }

        public void Start()
        {
            try
            {
                if (_timerCheckPlanTask == null)
                {
                    LoggerHelper.Info("BackUp Plan Task Monitor Start Normal");
                    _timerCheckPlanTask = new Timer();
                    _timerCheckPlanTask.AutoReset = true;
                    _timerCheckPlanTask.Elapsed += (o, e) =>
                    {
                        LoggerHelper.Info("======== Check Distribute BackUp Plan Task =======");
                        StartCheckDistributePlanTask();
                    };
                    // The first check runs six minutes after start, not immediately.
                    _timerCheckPlanTask.Interval = 6 * 60 * 1000;    // 6分钟
                    _timerCheckPlanTask.Enabled = true;             //是否执行System.Timers.Timer.Elapsed事件；
                    _timerCheckPlanTask.Start();                    //执行计时器
                }
                else
                {
                    LoggerHelper.Info("BackUp Plan Task Monitor Start Repeat");
                    _timerCheckPlanTask.Stop();                    //停止计时器
                    _timerCheckPlanTask.Interval = 6 * 60 * 1000;    // 6分钟
                    _timerCheckPlanTask.Start();                    //执行计时器
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("BackUp Plan Task Monitor Start Error:" + ex.Message);
            }
        }

        private void StartCheckDistributePlanTask()
        {
            // A check can outlast six minutes, since waking the app alone may take 5 × 20 s = 100
            // s. An Elapsed that finds the flag set skips its turn.
            if (System.Threading.Interlocked.CompareExchange(ref _isCheckIssuingTasksFlag, 1, 0) == 1)
            {
                LoggerHelper.Info("Last Check Issuie Task Not Finished");
                return;
            }
            System.Threading.Interlocked.Exchange(ref _isCheckIssuingTasksFlag, 1);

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

                var data = BackupDataAccessHelper.Instance.GetPlanTasksAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                int bootCount = RegistryKeyHelper.GetWindowsBootCount();
                DateTime now = DateTime.UtcNow;
                // Rebuilt on every run; this list is what gets sent over the pipe.
                _planIds.Clear();
                List<TaskExecutePlanInfo> updateDatas = new List<TaskExecutePlanInfo>();
                LoggerHelper.Info("Start Check Plan Task");

                foreach (var item in data)
                {
                    if (item.PlanType == 1)
                    {
                        DateTime planCreateTime = CommonContextHelper.ConvertFromUnixTimestamp(item.CreateTime);
                        double minutesDiff = (now - planCreateTime).TotalMinutes;

                        // A creation time in the future is skipped rather than treated as due.
                        if (minutesDiff < 0)
                        {
                            LoggerHelper.Info($"Minutes Diff Error:{minutesDiff}");
                            continue;
                        }

                        double planTaskValue = item.TimedPlanTime;
                        double totalMinutes = 0;
                        // TimedTimeType sets the unit: 0 is minutes, 1 hours, 2 days, and any
                        // other value falls back to minutes. For example, value 3 with type 1 is
                        // due 180 minutes after creation.
                        switch (item.TimedTimeType)
                        {
                            case 0:
                                totalMinutes = planTaskValue;
                                break;
                            case 1:
                                totalMinutes = planTaskValue * 60;
                                break;
                            case 2:
                                totalMinutes = planTaskValue * 60 * 24;
                                break;
                            default:
                                totalMinutes = planTaskValue;
                                break;
                        }

                        // A timed plan fires once. Its row is zeroed and flagged deleted when
                        // written back.
                        if (totalMinutes <= minutesDiff)
                        {
                            _planIds.Add(item.TaskId);
                            item.PlanType = 0;
                            item.TimedTimeType = 0;
                            item.TimedPlanTime = 0;
                            item.IsDeleted = true;
                            updateDatas.Add(item);
                        }
                    }
                    else if (item.PlanType == 2)
                    {
                        // Fires once at least BehavePlanCount boots have passed since the stored
                        // count. Storing the current count restarts the cycle: stored 10 with
                        // count 3 fires at boot 13, then at 16.
                        if (item.BehavePlanCount + item.CreatedWindowsStartCount <= bootCount)
                        {
                            _planIds.Add(item.TaskId);
                            item.CreatedWindowsStartCount = bootCount;
                            updateDatas.Add(item);
                        }
                    }
                }

                // 无需处理数据
                if (_planIds.Count() <= 0)
                {
                    LoggerHelper.Info("None Has Execute Plan");
                    return;
                }

                // Without the app exe or its ini file, nothing can receive the IDs, so the run
                // ends before the database is updated.
                if (!File.Exists(_appExePath) || !File.Exists(_iniFilePath))
                {
                    LoggerHelper.Info("Resource Not Exists, App Paht:" + _appExePath + ",File Path:" + _iniFilePath);
                    return;
                }

                if (_isStopServer)
                {
                    LoggerHelper.Info("server stop");
                    return;
                }

                LoggerHelper.Info("Start Update Data");
                bool updateResult = false;
                // Makes up to three update attempts and stops at the first success. A failure is
                // logged and the app is still notified.
                for (int index = 0; index < 3; index++)
                {
                    if (_isStopServer)
                    {
                        LoggerHelper.Info("server stop");
                        return;
                    }
                    if (updateResult)
                    {
                        break;
                    }

                    updateResult = BackupDataAccessHelper.Instance.UpdatePlanTasksBatchAsync(updateDatas).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                if (!updateResult)
                {
                    LoggerHelper.Info("Update Task Execute Plan DataTable Failed");
                }
                LoggerHelper.Info("Start Update Data End");

                IniFileHelper iniFileHelper = new IniFileHelper(_iniFilePath);
                // The app is only woken and told when Settings/AutoStart reads true, compared
                // case-insensitively, with "False" as the default value.
                if (iniFileHelper.IniReadValue("Settings", "AutoStart", "False").ToLower() == "true")
                {
                    bool result = ConnectPipeWithRetry(_pipeConnectName, 5000, 3, _appExePath, _appExeName);
                    LoggerHelper.Info($"Send Plan Task Result:{result}");
                }
                else
                {
                    LoggerHelper.Info($"Auto Start Setting is False");
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Check Distribute Plan Task Error:" + ex.Message);
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _isCheckIssuingTasksFlag, 0);
            }
        }

        /// <summary>
        /// Makes up to 5 checks 20 seconds apart and starts the app whenever it is not running. It
        /// then tries the pipe maxRetry times, with timeoutMs per connect and 1 second between
        /// tries. Returns true only after writing the ID list.
        /// </summary>
        private bool ConnectPipeWithRetry(string pipeName, int timeoutMs, int maxRetry, string wpfExePath, string wpfProcessName)
        {
            int retry = 0;

            try
            {
                LoggerHelper.Info($"Start Check App is Running");
                for (int index = 0; index < 5; index++)
                {
                    if (_isStopServer)
                    {
                        LoggerHelper.Info("server stop");
                        return false;
                    }

                    if (CommonContextHelper.IsWpfAppRunning(wpfProcessName))
                    {
                        LoggerHelper.Info($"wake up App Suc or has start");
                        break;
                    }

                    if (index <= 4)
                    {
                        LoggerHelper.Info($"Try to wake up App");
                        CommonContextHelper.StartWpfApp(wpfExePath);
                    }

                    System.Threading.Thread.Sleep(20000);
                }

                if (!CommonContextHelper.IsWpfAppRunning(wpfProcessName))
                {
                    LoggerHelper.Info($"wake up App Failed");
                    return false;
                }
                LoggerHelper.Info("Start Pip Issue Tasks");
                while (retry < maxRetry)
                {
                    if (_isStopServer)
                    {
                        LoggerHelper.Info("server stop");
                        return false;
                    }

                    try
                    {
                        using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                        {
                            client.Connect(timeoutMs);
                            if (client.IsConnected)
                            {
                                // The payload is one line: the ID list as JSON, ending in a
                                // newline, encoded as UTF-8.
                                string text = _planIds.ToJson();
                                LoggerHelper.Info($"Plan Task Value:{text}");
                                byte[] bytes = Encoding.UTF8.GetBytes(text + Environment.NewLine);
                                // Write and flush each wait up to 5 seconds.
                                if (client.WriteAsync(bytes, 0, bytes.Length).Wait(5000) && client.FlushAsync().Wait(5000))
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
                        LoggerHelper.Info($"Connect Pipe Error:" + ex.Message);
                    }
                    retry++;
                    System.Threading.Thread.Sleep(1000);
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.Info($"Connect Pipe Send Error:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// The stop flag is set first, so a check already running returns at its next flag test.
        /// Then the timer is disposed.
        /// </summary>
        public void Stop()
        {
            try
            {
                _isStopServer = true;
                _timerCheckPlanTask?.Stop();
                _timerCheckPlanTask?.Close();
                _timerCheckPlanTask = null;
            }
            catch(Exception ex)
            {
                LoggerHelper.Info("BackUp Plan Task Monitor Stop Error:" + ex.Message);
            }
        }
    }
}
