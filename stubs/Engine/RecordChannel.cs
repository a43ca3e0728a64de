// Stand-in for the backup engine BaseLib.exe: the progress/result records it hands the client
// through the named shared memory block (SharedMemoryPipeClient.ReceiveReportListenMsg,
// PipeClient2.ReadThreadAction read them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;

namespace EngineStandIn
{
    public sealed class Record
    {
        public int ModuleId;
        public int RequestCmd;
        public int Status;
        public int ErrorCode;
        public int DataType;
        public string Data;

        public override string ToString() => $"{ModuleId},{RequestCmd},{Status},{ErrorCode},{DataType},{Data}";
    }

    /// <summary>
    /// Layout of one record at offset 0 of the block: six Int32 in machine order (module id,
    /// request cmd, status, error code, data type, payload length), then the UTF-8 payload. The
    /// engine sets the record event; the client reads, resets it and sets the free event. Records
    /// go out one at a time, in the order they were posted.
    /// </summary>
    public sealed class RecordChannel : IDisposable
    {
        private readonly MemoryMappedFile map;
        private readonly MemoryMappedViewStream view;
        private readonly EventWaitHandle recordReady;
        private readonly EventWaitHandle slotFree;
        private readonly BlockingCollection<Record> queue = new BlockingCollection<Record>();
        private readonly List<Record> sent = new List<Record>();
        private volatile bool disposed;

        public RecordChannel(string mapName, string recordEventName, string freeEventName)
        {
            map = MemoryMappedFile.CreateOrOpen(mapName, EngineOptions.MapSize, MemoryMappedFileAccess.ReadWrite);
            view = map.CreateViewStream(0, EngineOptions.MapSize, MemoryMappedFileAccess.ReadWrite);
            recordReady = new EventWaitHandle(false, EventResetMode.ManualReset, recordEventName);
            slotFree = new EventWaitHandle(true, EventResetMode.ManualReset, freeEventName);
            new Thread(WriteLoop) { IsBackground = true }.Start();
        }

        public void Post(Record record)
        {
            if (!disposed) queue.Add(record);
        }

        /// <summary>Copies of the records written so far.</summary>
        public IList<Record> Sent
        {
            get { lock (sent) return sent.ToArray(); }
        }

        private void WriteLoop()
        {
            try
            {
                foreach (var record in queue.GetConsumingEnumerable())
                {
                    // Waits for the client to release the block; a client that never reads (not
                    // attached yet, or gone) leaves the record unread after 30 s and it is logged.
                    if (!slotFree.WaitOne(30000))
                    {
                        Log.Error("client did not read the last record within 30 s: " + record);
                    }
                    if (disposed) return;
                    slotFree.Reset();
                    byte[] payload = Encoding.UTF8.GetBytes(record.Data ?? string.Empty);
                    if (payload.Length > EngineOptions.MapSize - 24)
                    {
                        Log.Error("record too large for the block, dropped: " + record.RequestCmd);
                        slotFree.Set();
                        continue;
                    }
                    view.Seek(0, SeekOrigin.Begin);
                    foreach (int v in new[] { record.ModuleId, record.RequestCmd, record.Status, record.ErrorCode, record.DataType, payload.Length })
                    {
                        view.Write(BitConverter.GetBytes(v), 0, 4);
                    }
                    view.Write(payload, 0, payload.Length);
                    view.Flush();
                    lock (sent) sent.Add(record);
                    Log.Info("record " + record);
                    recordReady.Set();
                }
            }
            catch (Exception ex)
            {
                if (!disposed) Log.Error("record channel: " + ex.Message);
            }
        }

        public void Dispose()
        {
            disposed = true;
            queue.CompleteAdding();
            slotFree.Set();
            view.Dispose();
            map.Dispose();
            recordReady.Dispose();
            slotFree.Dispose();
        }
    }
}
