/*
 * The background steps of the task list: sending a stop or resume request for a backup task,
 * and loading a task's plan.
 */
using System;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;

public sealed partial class BackupViewModel2
{
    /// <summary>
    /// Sends the stop request. When the base library does not take it, the loading
    /// indicator raised for the request is cleared.
    /// </summary>
    private sealed class BackupStopContext
    {
        public BackupViewModel2 Owner;
        public BaseLibCommunicationSendInfo<StopMessage> StopInfo;

        internal void SendStop()
        {
            SendControl(StopInfo, "[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]");
        }
    }

    /// <summary>
    /// Sends the resume request, in the same way as BackupStopContext.
    /// </summary>
    private sealed class BackupResumeContext
    {
        public BackupViewModel2 Owner;
        public BaseLibCommunicationSendInfo<StopMessage> StopInfo;

        internal void SendResume()
        {
            SendControl(StopInfo, "[BackupTaskList] [BtnBackupTaskOperation_BackgroundSuspendClick]");
        }
    }

    /// <summary>
    /// Loads the stored plan of a task into its model.
    /// </summary>
    private sealed class BackupTaskRunner
    {
        public BackupTaskModel TaskModel;

        internal void LoadTaskPlan()
        {
            try
            {
                if (TaskModel?.BackupTaskCompleteInfo?.Task == null)
                {
                    return;
                }
                TaskModel.BackupTaskCompleteInfo.TaskPlanInfo = BackupDataAccessHelper.Instance
                    .GetTaskExecutePlanByTaskIdAsync(TaskModel.BackupTaskCompleteInfo.Task.TaskId)
                    .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AppLogger3.LogError("[BackupTaskList] [LoadTaskPlan]: " + ex.Message);
            }
        }
    }

    private static void SendControl(BaseLibCommunicationSendInfo<StopMessage> info, string logPrefix)
    {
        bool sent = false;
        try
        {
            sent = SharedMemoryPipeClient.GetInstance().SendSucceeded(info);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(logPrefix + ": " + ex.Message);
        }
        if (!sent)
        {
            AppLogger3.LogError(logPrefix + ": 发送请求失败");
            Messenger.Default.Send<bool>(false, MsgType.Load);
        }
    }
}
