// Stand-in for the outside native backup engine "BaseLib.exe" that the client starts beside its own
// exe (PipeServiceClient.ServiceExecutablePath: <entry dir>\<Name>.exe) and drives through
// SharedMemoryPipeClient/PipeClient2 (requests as base64 JSON over a request pipe, the accept/refuse
// reply over a response pipe, progress and results as 24-byte-header records in a named shared
// memory block, handed over with two named events) and through PipeClient (PipeMsg/PipeReturnResult
// over a second pipe pair). It is not the engine: file-level jobs (file backup, preview, file
// restore) do their small file work for real; disk and partition imaging, restore, clone and format
// only report their steps and touch no device. Every reply is computed from the request.
//
// Start: BaseLib.exe [<engine name> <client id>] [--request-pipe N] [--response-pipe N] [--map N]
//        [--record-event N] [--free-event N] [--disk-request-pipe N] [--disk-response-pipe N]
// Names not given on the command line come from BASELIB_<OPTION> variables (e.g.
// BASELIB_REQUEST_PIPE), then from the client id the client passes (PipeClient2.StartArguments).
// "{pid}" in a name stands for the id of the client process that started the stand-in.
using System;
using System.Threading;

namespace EngineStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            EngineOptions options = EngineOptions.Parse(args);
            WatchParent();
            // Under Mono the named shared memory and named events live inside one process only, so
            // a test hosts EngineHost in its own process and lets the client start this exe only as
            // the process it watches; with BASELIB_STANDIN_IDLE=1 the exe serves nothing and waits.
            if (Environment.GetEnvironmentVariable("BASELIB_STANDIN_IDLE") == "1")
            {
                Thread.Sleep(Timeout.Infinite);
                return 0;
            }
            using (var host = new EngineHost(options))
            {
                host.Start();
                host.WaitForExit();
            }
            return 0;
        }

        /// <summary>
        /// The client kills the engine when it disposes its pipe client; a client that ends without
        /// that leaves the engine alone. The stand-in then ends with it: it exits when its parent
        /// process is gone.
        /// </summary>
        private static void WatchParent()
        {
            int parent = ParentProcess.Id();
            if (parent <= 0) return;
            new Thread(() =>
            {
                while (ParentProcess.IsAlive(parent))
                {
                    Thread.Sleep(1000);
                }
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
        }
    }
}
