// Stand-in for the backup engine BaseLib.exe: serves the client's pipes and shared memory block.
// Runs as the exe (Program.Main) or inside a test process (new EngineHost(options).Start()).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace EngineStandIn
{
    public sealed class EngineHost : IDisposable
    {
        private readonly EngineOptions options;
        private readonly ManualResetEvent exited = new ManualResetEvent(false);
        private readonly List<Thread> servers = new List<Thread>();
        private RecordChannel records;
        private Jobs jobs;
        private volatile bool stopping;

        public EngineHost(EngineOptions options)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>Records written to the shared memory block so far (for tests and the log).</summary>
        public RecordChannel Records => records;

        public void Start()
        {
            // The block and both events exist before the pipes accept, because the client opens
            // them right after connecting and gives up after about two seconds.
            if (options.MapName != null && options.RecordEvent != null && options.FreeEvent != null)
            {
                records = new RecordChannel(options.MapName, options.RecordEvent, options.FreeEvent);
            }
            jobs = new Jobs(records, options.StepMilliseconds);
            if (options.RequestPipe != null && options.ResponsePipe != null)
            {
                StartThread(() => Serve(options.RequestPipe, options.ResponsePipe, jobs.HandleBaseLibRequest, true));
            }
            if (options.DiskRequestPipe != null && options.DiskResponsePipe != null)
            {
                StartThread(() => Serve(options.DiskRequestPipe, options.DiskResponsePipe, jobs.HandleDiskServiceRequest, false));
            }
            Log.Info($"started: request={options.RequestPipe} response={options.ResponsePipe} map={options.MapName} " +
                     $"record-event={options.RecordEvent} free-event={options.FreeEvent} disk-request={options.DiskRequestPipe} disk-response={options.DiskResponsePipe}");
        }

        public void WaitForExit()
        {
            exited.WaitOne();
        }

        private List<Thread> Alive()
        {
            lock (servers) return servers.FindAll(t => t.IsAlive);
        }

        private void StartThread(ThreadStart body)
        {
            var thread = new Thread(body) { IsBackground = true };
            lock (servers) servers.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// The request pipe carries base64 of the UTF-8 JSON request; the reply goes out on the
        /// response pipe, as base64 (BaseLib requests) or as plain JSON (PipeServiceClient.SendRequest,
        /// which decodes no base64). Each client connects request then response; its pair is served on
        /// a thread of its own and the next pair is made at once, so a client that left its pipes open
        /// (not disposed) does not keep the next client from being answered.
        /// </summary>
        private void Serve(string requestName, string responseName, Func<string, string> handle, bool replyBase64)
        {
            while (!stopping)
            {
                NamedPipeServerStream request = null, response = null;
                try
                {
                    request = new NamedPipeServerStream(requestName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.None);
                    response = new NamedPipeServerStream(responseName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.None);
                    request.WaitForConnection();
                    response.WaitForConnection();
                    if (stopping) break;
                    var pair = Tuple.Create(request, response);
                    request = response = null;
                    StartThread(() => Converse(pair.Item1, pair.Item2, handle, replyBase64));
                }
                catch (Exception ex)
                {
                    if (!stopping) Log.Error($"pipe {requestName}: {ex.GetType().Name} {ex.Message}");
                    Thread.Sleep(100);
                }
                finally
                {
                    response?.Dispose();
                    request?.Dispose();
                }
            }
        }

        /// <summary>One client's requests and replies, until it goes away or the host stops.</summary>
        private void Converse(NamedPipeServerStream request, NamedPipeServerStream response, Func<string, string> handle, bool replyBase64)
        {
            var buffer = new byte[1024 * 1024];
            using (request)
            using (response)
            {
                try
                {
                    while (!stopping)
                    {
                        string text = ReadMessage(request, buffer);
                        if (text == null) break;
                        string reply = handle(text);
                        byte[] bytes = replyBase64
                            ? Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(reply)))
                            : Encoding.UTF8.GetBytes(reply);
                        response.Write(bytes, 0, bytes.Length);
                        response.Flush();
                    }
                }
                catch (Exception ex)
                {
                    if (!stopping) Log.Error($"client: {ex.GetType().Name} {ex.Message}");
                }
            }
        }

        /// <summary>
        /// A request has no length prefix: bytes are read until they form base64 whose text parses
        /// as JSON (a pipe or socket may hand one write over in several reads). A client that leaves
        /// its pipe open does not keep the host from stopping: the wait gives up once it stops.
        /// </summary>
        private string ReadMessage(Stream pipe, byte[] buffer)
        {
            var received = new MemoryStream();
            while (true)
            {
                var read = pipe.ReadAsync(buffer, 0, buffer.Length);
                while (!read.Wait(100))
                {
                    if (stopping) return null;
                }
                int n = read.Result;
                if (n <= 0) return null;
                received.Write(buffer, 0, n);
                string text = TryDecode(received.ToArray());
                if (text != null) return text;
            }
        }

        private static string TryDecode(byte[] bytes)
        {
            string b64 = Encoding.UTF8.GetString(bytes).Trim();
            if (b64.Length == 0 || b64.Length % 4 != 0) return null;
            try
            {
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(b64));
                JToken.Parse(json);
                return json;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            stopping = true;
            jobs?.StopAll();
            // A blocked WaitForConnection returns only when someone connects. A server thread may be
            // between making its two pipes when a connect comes, so the pipes are poked until every
            // server thread has ended: a pipe left open would keep its name from the next host.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            List<Thread> alive;
            while ((alive = Alive()).Count > 0 && DateTime.UtcNow < deadline)
            {
                foreach (var name in new[] { options.RequestPipe, options.ResponsePipe, options.DiskRequestPipe, options.DiskResponsePipe })
                {
                    if (name == null) continue;
                    try
                    {
                        using (var c = new NamedPipeClientStream(".", name, PipeDirection.InOut)) c.Connect(50);
                    }
                    catch (Exception)
                    {
                    }
                }
                alive.ForEach(t => t.Join(100));
            }
            records?.Dispose();
            exited.Set();
        }
    }

    internal static class Log
    {
        public static void Info(string text) => Console.Error.WriteLine($"[BaseLib stand-in] {text}");
        public static void Error(string text) => Console.Error.WriteLine($"[BaseLib stand-in] error: {text}");
    }
}
