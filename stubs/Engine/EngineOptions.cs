// Stand-in for the backup engine BaseLib.exe: the names of its pipes, shared memory and events.
using System;
using System.Collections.Generic;

namespace EngineStandIn
{
    public sealed class EngineOptions
    {
        /// <summary>Pipe the client writes requests to (PipeClient2.RequestPipeName).</summary>
        public string RequestPipe { get; set; }
        /// <summary>Pipe the client reads the accept/refuse reply from (PipeClient2.ResponsePipeName).</summary>
        public string ResponsePipe { get; set; }
        /// <summary>Shared memory block for progress and result records (6 MiB).</summary>
        public string MapName { get; set; }
        /// <summary>Event set by the engine when a record is in the block (client waits on it).</summary>
        public string RecordEvent { get; set; }
        /// <summary>Event set by the client when it has read the record.</summary>
        public string FreeEvent { get; set; }
        /// <summary>Request pipe of PipeClient (disk service), served only when given.</summary>
        public string DiskRequestPipe { get; set; }
        /// <summary>Response pipe of PipeClient (disk service).</summary>
        public string DiskResponsePipe { get; set; }
        /// <summary>Pause between two steps of a job, in milliseconds.</summary>
        public int StepMilliseconds { get; set; } = 200;

        public const int MapSize = 1024 * 1024 * 6;

        public static EngineOptions Parse(string[] args)
        {
            var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var plain = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--", StringComparison.Ordinal) && i + 1 < args.Length)
                {
                    named[args[i].Substring(2)] = args[++i];
                }
                else
                {
                    plain.Add(args[i]);
                }
            }
            // "{pid}" in a name stands for the id of the process that started the stand-in (the client),
            // for clients whose names carry their own process id but whose start arguments do not.
            string Pick(string key)
            {
                if (!named.TryGetValue(key, out var v))
                {
                    v = Environment.GetEnvironmentVariable("BASELIB_" + key.Replace('-', '_').ToUpperInvariant());
                }
                if (string.IsNullOrEmpty(v)) return null;
                return v.Contains("{pid}") ? v.Replace("{pid}", ParentProcess.Id().ToString()) : v;
            }
            // PipeClient2 starts the engine with "<engine name> <client id>" and builds every name
            // from that id; the same forms are the defaults here. A single argument
            // (SharedMemoryPipeClient) names nothing the stand-in can use.
            string clientId = plain.Count > 1 ? plain[1] : null;
            var o = new EngineOptions
            {
                RequestPipe = Pick("request-pipe") ?? (clientId == null ? null : $"BaseLib_SM_{{{clientId}}}"),
                ResponsePipe = Pick("response-pipe") ?? (clientId == null ? null : $"BaseLib_ReadThreadEvent_{{{clientId}}}"),
                MapName = Pick("map") ?? (clientId == null ? null : $"ShareMemory_{{{clientId}}}"),
                RecordEvent = Pick("record-event") ?? (clientId == null ? null : $"BaseLib_ReadThreadEvent_{{{clientId}}}"),
                FreeEvent = Pick("free-event") ?? (clientId == null ? null : $"BaseLib_WriteThreadEvent_{{{clientId}}}"),
                DiskRequestPipe = Pick("disk-request-pipe"),
                DiskResponsePipe = Pick("disk-response-pipe"),
            };
            if (int.TryParse(Pick("step-ms"), out int ms) && ms >= 0)
            {
                o.StepMilliseconds = ms;
            }
            return o;
        }
    }
}
