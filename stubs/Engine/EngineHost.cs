// Stand-in for the backup engine BaseLib.exe: serves the client's pipes and shared memory block.
// Runs as the exe (Program.Main) or inside a test process (new EngineHost(options).Start()).
using System;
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

        private static void StartThread(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One client at a time: the request pipe carries base64 of the UTF-8 JSON request; the reply
        /// goes out on the response pipe, as base64 (BaseLib requests) or as plain JSON
        /// (PipeServiceClient.SendRequest, which decodes no base64). When the client goes away both
        /// pipes are made again for the next connection.
        /// </summary>
        private void Serve(string requestName, string responseName, Func<string, string> handle, bool replyBase64)
        {
            var buffer = new byte[1024 * 1024];
            while (!stopping)
            {
                try
                {
                    using (var request = new NamedPipeServerStream(requestName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None))
                    using (var response = new NamedPipeServerStream(responseName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None))
                    {
                        request.WaitForConnection();
                        response.WaitForConnection();
                        if (stopping) break;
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
                }
                catch (Exception ex)
                {
                    if (!stopping) Log.Error($"pipe {requestName}: {ex.GetType().Name} {ex.Message}");
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// A request has no length prefix: bytes are read until they form base64 whose text parses
        /// as JSON (a pipe or socket may hand one write over in several reads).
        /// </summary>
        private static string ReadMessage(Stream pipe, byte[] buffer)
        {
            var received = new MemoryStream();
            while (true)
            {
                int n = pipe.Read(buffer, 0, buffer.Length);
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
            // A blocked WaitForConnection returns only when someone connects.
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
