// The client's own pipe server (PipeServer, PipeServer.cs) receives the line that the
// service's own sending code (WindowsBackUpPlanTaskServer.ConnectPipeWithRetry) writes and hands the ids
// to ScheduledTaskRunner, the last class on that path without WPF (README, "From the service's pipe to a
// running backup"). The client's pipe name is hidden by the string table, so the service's code is
// handed the client's name through the same string-table call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ObvoTia.Servers;
using Xunit;

namespace ClientTests
{
    /// <summary>
    /// PipeServer is a process-wide singleton whose listener cannot start again once stopped, so it
    /// is started once for the class. On dispose it is stopped and a last connection releases the
    /// wait that cancellation alone does not interrupt, so Mono can exit.
    /// </summary>
    public sealed class PipeListenerFixture : IDisposable
    {
        public PipeListenerFixture()
        {
            PipeServer.GetInstance().StartDataListener();
        }

        public void Dispose()
        {
            PipeServer.GetInstance().StopDataListener();
            try
            {
                using (var client = new NamedPipeClientStream(".", StringResources.eco(1380039866), PipeDirection.Out))
                {
                    client.Connect(1000);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public class ServicePipeToClientTests : IClassFixture<PipeListenerFixture>
    {
        private static readonly string PipeName = StringResources.eco(1380039866);

        private readonly ScheduledTaskRunner _runner;

        public ServicePipeToClientTests()
        {
            // Stopping the singleton's worker keeps queued ids in its queue: running one needs WPF.
            _runner = ScheduledTaskRunner.GetInstance();
            _runner.Stop();
            ClearQueue();
        }

        [Fact]
        public void IdsSentByTheServiceReachTheScheduledTaskQueue()
        {
            Assert.True(SendWithServiceCode(new List<long> { 103, 101 }));

            Assert.Equal(new long[] { 103, 101 }, WaitForQueuedIds(2));
        }

        [Fact]
        public void MalformedLineIsRefusedAndTheNextLineIsStillReceived()
        {
            // Not JSON: DerializeJson throws, the loop logs it and ends only this connection.
            WriteRawLine("103,101");
            Thread.Sleep(3000);
            Assert.Empty(QueuedIds());

            // A JSON line of another shape is refused the same way.
            WriteRawLine("{\"id\":103}");
            Thread.Sleep(3000);
            Assert.Empty(QueuedIds());

            Assert.True(SendWithServiceCode(new List<long> { 7 }));
            Assert.Equal(new long[] { 7 }, WaitForQueuedIds(1));
        }

        /// <summary>
        /// The service's own sending code: the private ConnectPipeWithRetry with the ids in _planIds.
        /// It first looks for the client process by name, so it is given this process's name.
        /// </summary>
        private static bool SendWithServiceCode(List<long> ids)
        {
            var server = new WindowsBackUpPlanTaskServer();
            typeof(WindowsBackUpPlanTaskServer).GetField("_planIds", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(server, ids);
            var send = typeof(WindowsBackUpPlanTaskServer).GetMethod("ConnectPipeWithRetry", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)send.Invoke(server, new object[] { PipeName, 5000, 3, string.Empty, Process.GetCurrentProcess().ProcessName });
        }

        private static void WriteRawLine(string line)
        {
            using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                var bytes = Encoding.UTF8.GetBytes(line + Environment.NewLine);
                client.Write(bytes, 0, bytes.Length);
                client.Flush();
            }
        }

        private long[] WaitForQueuedIds(int count)
        {
            // The server pauses 2 s between connections; one read is quick after that.
            for (int i = 0; i < 100 && QueuedIds().Length < count; i++)
            {
                Thread.Sleep(100);
            }
            return QueuedIds();
        }

        private ConcurrentQueue<Func<bool>> Queue()
        {
            return (ConcurrentQueue<Func<bool>>)typeof(ScheduledTaskRunner)
                .GetField("_actionQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_runner);
        }

        private void ClearQueue()
        {
            while (Queue().TryDequeue(out _))
            {
            }
        }

        /// <summary>
        /// Each queued action is the closure EnqueueTaskIds builds around one id (its field taskId).
        /// </summary>
        private long[] QueuedIds()
        {
            return Queue().ToArray()
                .Select(action => (long)action.Target.GetType().GetField("taskId").GetValue(action.Target))
                .ToArray();
        }
    }
}
