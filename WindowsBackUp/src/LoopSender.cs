using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;

/// <summary>
/// Sends restore requests to the base library one after another on a worker thread. A request
/// the base library does not accept is tried again, up to three times one second apart.
/// </summary>
public sealed class LoopSender
{
    /// <summary>
    /// Request word of a system restore.
    /// </summary>
    private const int RestoreRequestCmd = 11;
    private const int MaxAttempts = 3;

    private static readonly Lazy<LoopSender> instance = new Lazy<LoopSender>(() => new LoopSender());

    private readonly BlockingCollection<DiskRestorePipeMsgSendInfo> queue = new BlockingCollection<DiskRestorePipeMsgSendInfo>();

    public static LoopSender Instance => instance.Value;

    private LoopSender()
    {
        Task.Factory.StartNew(SendLoop, TaskCreationOptions.LongRunning);
    }

    public void AddSendMsg(DiskRestorePipeMsgSendInfo restoreInfo)
    {
        if (restoreInfo != null)
        {
            queue.Add(restoreInfo);
        }
    }

    private void SendLoop()
    {
        foreach (DiskRestorePipeMsgSendInfo restoreInfo in queue.GetConsumingEnumerable())
        {
            string json = SerializableHelper.SerializeJsonCaseName(restoreInfo);
            BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
            {
                Request_cmd = RestoreRequestCmd,
                Control_cmd = ControlCommand.Pipe_control_message,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(json),
                Data = restoreInfo,
            };
            for (int attempt = 1; attempt <= MaxAttempts; attempt++)
            {
                try
                {
                    if (SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo))
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    AppLogger3.LogError(ex, "发送还原请求异常");
                }
                AppLogger3.LogWarn($"发送还原请求失败，第{attempt}次");
                if (attempt < MaxAttempts)
                {
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
