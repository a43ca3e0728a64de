extern alias service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using ObvoTia.Servers;
using WindowsBackUp.Manager;
using Xunit;

namespace ServiceTests
{
    /// <summary>
    /// The service's two jobs on the database made by the client's SqliteWalDatabaseManager, in the
    /// install layout the service expects: the service in a folder below the root that holds the
    /// client exe, lanconfig.ini and Configures/backup.db. The client exe is a copy of sleep, run by
    /// the schtasks.exe stand-in from the wake-up task's command line.
    /// </summary>
    public class PlanDispatchAndAutoClearTests : IDisposable
    {
        private const string BootIdKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters";
        private static readonly object LayoutLock = new object();
        private static bool _layoutReady;

        private readonly string _root;
        private readonly string _appExePath;
        private readonly string _iniPath;
        private readonly SqliteWalDatabaseManager _db;

        public PlanDispatchAndAutoClearTests()
        {
            var serviceDir = Path.GetDirectoryName(typeof(WindowsBackUpPlanTaskServer).Assembly.Location);
            _root = Path.GetDirectoryName(serviceDir);
            _appExePath = Path.Combine(_root, "telriRel Windows Backup.exe");
            _iniPath = Path.Combine(_root, "lanconfig.ini");
            lock (LayoutLock)
            {
                if (!_layoutReady)
                {
                    // The client creates its database beside its own assembly; the service opens
                    // <root>/Configures. Here both assemblies share one folder, so <root>/Configures
                    // is linked to the client's folder.
                    _db = SqliteWalDatabaseManager.Instance;
                    var clientDir = Path.GetDirectoryName(typeof(SqliteWalDatabaseManager).Assembly.Location);
                    Run("rm", "-rf", Path.Combine(_root, "Configures"));
                    Run("ln", "-s", Path.Combine(clientDir, "Configures"), Path.Combine(_root, "Configures"));
                    File.Copy("/bin/sleep", _appExePath, true);
                    Run("chmod", "+x", _appExePath, Path.Combine(serviceDir, "host", "schtasks.exe"));
                    Environment.SetEnvironmentVariable("PATH", Path.Combine(serviceDir, "host") + ":" + Environment.GetEnvironmentVariable("PATH"));
                    Environment.SetEnvironmentVariable("SCHTASKS_STANDIN_DIR", Path.Combine(_root, "schtasks"));
                    _layoutReady = true;
                }
            }
            _db = SqliteWalDatabaseManager.Instance;
            _db.ExecuteNonQuery("DELETE FROM task_execute_plan");
            _db.ExecuteNonQuery("DELETE FROM auto_clear_pathinfo");
            SetAutoStart(true);
        }

        public void Dispose()
        {
            foreach (var process in Process.GetProcessesByName("telriRel Windows Backup"))
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        [Fact]
        public void DueTimedAndBootCountPlansAreSentOverThePipeAndUpdated()
        {
            // The wake-up task as the client's startup setting registers it; its argument keeps
            // the sleep stand-in running.
            Assert.True(service::ObvoTia.Helpers.CreateSchtasksHelper.CreateAppWakeUpPlanTask("schtasks.exe", service::ObvoTia.Helpers.CreateSchtasksHelper._planTaskName, _appExePath, "600"));
            SetBootId(13);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var timed = AddPlan(101, 1, now - 7200, timedPlanTime: 1, timedTimeType: 1);
            var boot = AddPlan(103, 2, now - 60, behavePlanCount: 3, createdStartCount: 10);
            var missed = AddPlan(104, 2, now - 60, behavePlanCount: 3, createdStartCount: 9); // due at boot 12, which had no check

            var received = ListenOnce();
            new WindowsBackUpPlanTaskServer().StartCheckDistributePlanTask();

            Assert.True(received.Wait(10000));
            Assert.Equal(new long[] { 101, 103, 104 }, JsonConvert.DeserializeObject<List<long>>(received.Result).OrderBy(id => id));
            var timedRow = Plan(timed);
            Assert.Equal(0L, timedRow["plan_type"]);
            Assert.Equal(0L, timedRow["timed_plan_time"]);
            Assert.Equal(1L, timedRow["is_deleted"]);
            Assert.Equal(13L, Plan(boot)["created_windows_start_count"]);
            Assert.Equal(13L, Plan(missed)["created_windows_start_count"]);
            Assert.Equal(0L, Plan(boot)["is_deleted"]);
        }

        [Fact]
        public void PlansNotYetDueAreLeftAlone()
        {
            SetBootId(13);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var timed = AddPlan(105, 1, now - 60, timedPlanTime: 2, timedTimeType: 2);
            var boot = AddPlan(107, 2, now - 60, behavePlanCount: 5, createdStartCount: 10);

            new WindowsBackUpPlanTaskServer().StartCheckDistributePlanTask();

            Assert.Equal(1L, Plan(timed)["plan_type"]);
            Assert.Equal(10L, Plan(boot)["created_windows_start_count"]);
        }

        [Fact]
        public void AutoStartOffLeavesRowsAsTheyWere()
        {
            SetAutoStart(false);
            var timed = AddPlan(109, 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200, timedPlanTime: 1, timedTimeType: 1);

            new WindowsBackUpPlanTaskServer().StartCheckDistributePlanTask();

            Assert.Equal(1L, Plan(timed)["plan_type"]);
            Assert.Equal(0L, Plan(timed)["is_deleted"]);
        }

        [Fact]
        public void FailedDeliveryLeavesRowsAsTheyWere()
        {
            // The client runs but nothing listens on the pipe.
            Process.Start(new ProcessStartInfo(_appExePath, "600") { UseShellExecute = false }).Dispose();
            var timed = AddPlan(111, 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200, timedPlanTime: 1, timedTimeType: 1);

            new WindowsBackUpPlanTaskServer().StartCheckDistributePlanTask();

            Assert.Equal(1L, Plan(timed)["plan_type"]);
            Assert.Equal(0L, Plan(timed)["is_deleted"]);
        }

        [Fact]
        public void AutoClearDeletesQueuedFilesAndFoldersAndMarksTheirRows()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "h5-autoclear-" + Guid.NewGuid().ToString("N")));
            var folder = Directory.CreateDirectory(Path.Combine(dir.FullName, "backup1", "inner")).Parent.FullName;
            File.WriteAllText(Path.Combine(folder, "inner", "a.bak"), "x");
            var file = Path.Combine(dir.FullName, "backup2.bak");
            File.WriteAllText(file, "x");
            var kept = Path.Combine(dir.FullName, "backup3.bak");
            File.WriteAllText(kept, "x");
            var folderRow = AddClearPath(folder, 0);
            var fileRow = AddClearPath(file, 0);
            var otherTypeRow = AddClearPath(kept, 1);

            using (var server = new AutoClearAnomalyDataClearServer())
            {
                server.GetAutoClearPathDataAllots();
                server.StartTimer();
                var deadline = DateTime.UtcNow.AddSeconds(15);
                while (DateTime.UtcNow < deadline && Convert.ToInt64(ClearPath(fileRow)["clear_states"]) == 0)
                {
                    Thread.Sleep(100);
                }
            }

            Assert.False(Directory.Exists(folder));
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(kept));
            foreach (var id in new[] { folderRow, fileRow })
            {
                Assert.Equal(1L, ClearPath(id)["clear_states"]);
                Assert.Equal(1L, ClearPath(id)["is_deleted"]);
            }
            Assert.Equal(0L, ClearPath(otherTypeRow)["clear_states"]);
            dir.Delete(true);
        }

        [Fact]
        public void AutoClearRunsQueuedCallbacksOneAtATimeWhenStartedTwice()
        {
            int running = 0, mostRunning = 0, finished = 0;
            var mostRunningLock = new object();
            Func<bool> callback = () =>
            {
                var now = Interlocked.Increment(ref running);
                lock (mostRunningLock) { mostRunning = Math.Max(mostRunning, now); }
                Thread.Sleep(300);
                Interlocked.Decrement(ref running);
                Interlocked.Increment(ref finished);
                return true;
            };

            using (var server = new AutoClearAnomalyDataClearServer())
            {
                server.EnqueueTask(callback);
                server.EnqueueTask(callback);
                server.StartTimer();
                server.StartTimer();
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (DateTime.UtcNow < deadline && Volatile.Read(ref finished) < 2)
                {
                    Thread.Sleep(50);
                }
            }

            Assert.Equal(2, finished);
            Assert.Equal(1, mostRunning);
        }

        [Fact]
        public void AutoClearMarksARowWhosePathIsAlreadyGone()
        {
            var missing = Path.Combine(Path.GetTempPath(), "h5-missing-" + Guid.NewGuid().ToString("N"));
            var row = AddClearPath(missing, 0);

            Assert.True(new AutoClearAnomalyDataClearServer().ClearDirectoryCommand(missing, row));

            Assert.Equal(1L, ClearPath(row)["clear_states"]);
        }

        private long AddPlan(long taskId, int planType, long createTime, long timedPlanTime = 0, int timedTimeType = 0,
            int behavePlanCount = 0, int createdStartCount = 0)
        {
            return _db.InsertAsync("task_execute_plan", new Dictionary<string, object>
            {
                ["task_id"] = taskId,
                ["plan_type"] = planType,
                ["create_time"] = createTime,
                ["timed_plan_time"] = timedPlanTime,
                ["timed_time_type"] = timedTimeType,
                ["behave_plan_count"] = behavePlanCount,
                ["created_windows_start_count"] = createdStartCount,
            }).GetAwaiter().GetResult();
        }

        private long AddClearPath(string path, int clearType)
        {
            return _db.InsertAsync("auto_clear_pathinfo", new Dictionary<string, object>
            {
                ["task_id"] = 1,
                ["deleted_dir_path"] = path,
                ["clear_type"] = clearType,
            }).GetAwaiter().GetResult();
        }

        private DataRow Plan(long id) => Row("task_execute_plan", id);

        private DataRow ClearPath(long id) => Row("auto_clear_pathinfo", id);

        private DataRow Row(string table, long id)
        {
            return _db.ExecuteQuery($"SELECT * FROM {table} WHERE id = @id", new SQLiteParameter("@id", id)).Rows[0];
        }

        private void SetAutoStart(bool on)
        {
            File.WriteAllText(_iniPath, "[Settings]\nAutoStart=" + (on ? "True" : "False") + "\n");
        }

        private static void SetBootId(int bootId)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(BootIdKey))
            {
                key.SetValue("BootId", bootId, RegistryValueKind.DWord);
            }
        }

        private static Task<string> ListenOnce()
        {
            var server = new NamedPipeServerStream("Rallebex_WinBackUpPipe_Server", PipeDirection.In);
            return Task.Run(() =>
            {
                using (server)
                using (var reader = new StreamReader(server))
                {
                    server.WaitForConnection();
                    return reader.ReadLine();
                }
            });
        }

        private static void Run(string file, params string[] args)
        {
            var info = new ProcessStartInfo(file, string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
    }
}
