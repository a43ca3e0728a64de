using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Command;
using TS.MvvmLight.Threading;
using Newtonsoft.Json;
using WindowsBackUp;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Manager;

/// <summary>
/// 导入备份对话框 View 数据对象
/// </summary>
public sealed class ImportDialogViewModel : DiskViewModel
{
    public ImportDialogViewModel(string backupFile, bool isPEInovke = false)
    {
        // Registered before AnalyzeBackupFile runs, because that call sends the first request on a
        // worker thread and its reply could otherwise arrive with no receiver. The token limits
        // delivery to BackUpAndRestore messages, and OnPageUnloaded removes the registration.
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, msg => this.HandlePipeMessage(msg), true);
        backupFilePath = backupFile;
        this.IsPEInovke = isPEInovke;
        this.AnalyzeBackupFile();
    }

    #region public Events

    //回调 事件委托定义
    private EventHandler cancelRequested;

    public void AddCancelRequested(EventHandler handler)
    {
        // Lock-free add: read the field, build the combined delegate, and store it only if the
        // field still holds what was read. If another thread changed it meanwhile, the loop
        // retries with the new value so no handler is lost.
        EventHandler current = this.cancelRequested;
        EventHandler original;
        do
        {
            original = current;
            EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
            current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.cancelRequested, combined, original);
        } while (current != original);
    }

    public void RemoveCancelRequested(EventHandler handler)
    {
        // Same compare-and-swap loop as AddCancelRequested. Removing a handler that was never
        // added leaves the list unchanged and exits after one pass.
        EventHandler current = this.cancelRequested;
        EventHandler original;
        do
        {
            original = current;
            EventHandler removed = (EventHandler)Delegate.Remove(original, handler);
            current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.cancelRequested, removed, original);
        } while (current != original);
    }

    #endregion public Events

    #region public Fields
    /// <summary>
    /// [辅助] 解析开始时间，用来计算解析用时
    /// </summary>
    public static DateTime operationStart = DateTime.Now;
    /// <summary>
    /// Both fields are static, so every dialog instance shares them, and AnalyzeBackupFile resets
    /// them on each attempt. lastErrorCode stays Failed_Unkonow unless a preview reply with
    /// Excuting status overwrites it.
    /// </summary>
    public static WindowsBackUp.Models.Enums.ErrorCode lastErrorCode = ErrorCode.Failed_Unkonow;
    #endregion public Fields

    #region private member

    /// <summary>
    /// Static as well, so constructing another dialog replaces the path that every existing
    /// instance reads.
    /// </summary>
    private static string backupFilePath = string.Empty;

    private bool isPEInovke;
    /// <summary>
    /// Starts in the parsing state, and AnalyzeBackupFile sets it again for retries.
    /// </summary>
    private ImportDialogViewType dialogViewType = ImportDialogViewType.ImportParsing;
    private CustomDialogResult dataDialogResult = new CustomDialogResult();
    #endregion private member

    #region public Property
    /// <summary>
    /// 导入窗体显示界面
    /// </summary>
    public ImportDialogViewType DialogViewType
    {
        get { return this.dialogViewType; }
        set
        {
            if (this.dialogViewType != value)
            {
                this.dialogViewType = value;
                base.RaisePropertyChanged("DialogViewType");
            }
        }
    }

    /// <summary>
    /// 导入窗体数据返回对象
    /// </summary>
    public CustomDialogResult DataDialogResult
    {
        get { return this.dataDialogResult; }
        set
        {
            if (this.dataDialogResult != value)
            {
                this.dataDialogResult = value;
                base.RaisePropertyChanged("DataDialogResult");
            }
        }
    }

    public bool IsPEInovke
    {
        get { return this.isPEInovke; }
        set
        {
            if (this.isPEInovke != value)
            {
                this.isPEInovke = value;
                base.RaisePropertyChanged("IsPEInovke");
            }
        }
    }

    #endregion public Property

    #region public commandExecuter

    /// <summary>
    /// 关闭对话框命令
    /// </summary>
    public DelegateCommand ExecuteCancelImportDialog
    {
        get { return new DelegateCommand(new System.Action(this.CancelImportDialog)); }
    }

    /// <summary>
    /// 重试解析 命令
    /// </summary>
    public DelegateCommand ExecuteRetryImportDialog
    {
        get { return new DelegateCommand(new System.Action(this.RetryImportDialog)); }
    }
    #endregion public commandExecuter

    #region override function

    /// <summary>
    /// 超时处理
    /// </summary>
    protected override void OnDiskRefreshed()
    {
        // Reached when the timeout armed by StartTimer runs out: 10 s for the type query, 20 s for
        // a preview. The timer is stopped before switching to the failed state, and
        // RetryImportDialog can then start over.
        base.OnDiskRefreshed();
        this.StopTimer();

        Logger.Info("Timeout!!!");

        this.DialogViewType = ImportDialogViewType.ImportFailed;
    }

    protected override void OnPageUnloaded()
    {
        base.OnPageUnloaded();
        // Pairs with the registration in the constructor, so a closed dialog no longer reacts to
        // pipe replies.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
    }
    #endregion override function

    #region private method

    /// <summary>
    /// 数据解析检测
    /// </summary>
    private void AnalyzeBackupFile()
    {
        // A missing file fails at once, with no request, no timer and no usage report.
        if (!File.Exists(backupFilePath))
        {
            Logger.Info("Import backup file is not found" + backupFilePath);
            this.DialogViewType = ImportDialogViewType.ImportFailed;
            return;
        }

        Logger.Info("Import backup file is found, begin to analysis file type for " + backupFilePath);

        BackupFileTypePreviewSendInfo data = new BackupFileTypePreviewSendInfo()
        {
            Backup_file_path = backupFilePath
        };

        // Serialized only to measure the payload. Data_size is the JSON's byte count under
        // Encoding.Default, the system ANSI code page, so a path with non-ASCII characters can
        // differ in size from its UTF-8 form.
        string dataJson = SerializableHelper.SerializeJsonCaseName(data);
        // Request_cmd 20 asks for the backup type, and the reply is handled under case 20 in
        // HandlePipeMessage.
        var sendInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
        {
            Request_cmd = 20,
            Control_cmd = ControlCommand.Request,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(dataJson),
            Data = data
        };

        this.DialogViewType = ImportDialogViewType.ImportParsing;
        // Start time and error code are reset before sending, so the usage report for this
        // attempt, including a retry, measures from here and does not inherit an earlier code.
        operationStart = DateTime.Now;
        lastErrorCode = ErrorCode.Failed_Unkonow;
        // Sent on a worker thread so the pipe write does not block the UI. The 10 s timeout is
        // armed right after the send is queued, not after the write completes.
        Task.Run(() => { SharedMemoryPipeClient.GetInstance().SendSucceeded<BackupFileTypePreviewSendInfo>(sendInfo); });
        this.StartTimer(10 * 1000);
    }

    /// <summary>
    /// Request_cmd 10, whose reply is handled in case 10 and reported as System. It is sent
    /// synchronously on whichever thread delivered the type reply, and then a 20 s timeout is
    /// armed.
    /// </summary>
    private void RequestSystemPreview()
    {
        Logger.Info("Import backup file is found, begin to analysis disk info for " + backupFilePath);

        DiskPreviewPipeMsgSendInfo data = new DiskPreviewPipeMsgSendInfo();
        data.Backup_file_path = backupFilePath;

        string dataJson = SerializableHelper.SerializeJsonCaseName(data);
        var sendInfo = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>()
        {
            Request_cmd = 10,
            Control_cmd = ControlCommand.Request,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(dataJson),
            Data = data
        };
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskPreviewPipeMsgSendInfo>(sendInfo);
        this.StartTimer(20 * 1000);
    }

    /// <summary>
    /// Same payload as RequestSystemPreview but with Request_cmd 2. The reply is handled in case 2
    /// and reported as Disk.
    /// </summary>
    private void RequestDiskPreview()
    {
        Logger.Info("Import backup file is found, begin to analysis disk info for " + backupFilePath);

        DiskPreviewPipeMsgSendInfo data = new DiskPreviewPipeMsgSendInfo();
        data.Backup_file_path = backupFilePath;

        string dataJson = SerializableHelper.SerializeJsonCaseName(data);
        var sendInfo = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>()
        {
            Request_cmd = 2,
            Control_cmd = ControlCommand.Request,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = Encoding.Default.GetByteCount(dataJson),
            Data = data
        };
        SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskPreviewPipeMsgSendInfo>(sendInfo);
        this.StartTimer(20 * 1000);
    }

    private void HandlePipeMessage(BaseLibCommunicationInfo<string> cmdInfo)
    {
        try
        {
            switch (cmdInfo.Request_cmd)
            {
                case 20:
                    {
                        // Only the final message of the type query is used. Progress messages are
                        // ignored and the timer keeps running.
                        if (cmdInfo.Status != ExecutionStage.Finish)
                        { return; }

                        if (cmdInfo.Error_code == 0)
                        {
                            BackupFileTypePreviewReceiveInfo dataReceive = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(cmdInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                            //关闭 超时Timer
                            this.StopTimer();
                            // The timer was stopped above, so from here no timeout applies. Files,
                            // unknown types and an empty reply all end in ImportDisplay without
                            // closing the dialog or reporting usage.
                            if (dataReceive != null)
                            {
                                var backupType = dataReceive.Backup_type;

                                switch (backupType)
                                {
                                    case BackupType.Disk:
                                        {
                                            // The type is stored in the result before the preview
                                            // is requested, so the caller sees it once the dialog
                                            // closes.
                                            this.DataDialogResult.Import_BackUp_Type = WindowsBackUp.Models.Enums.BackupType.Disk;
                                            this.RequestDiskPreview();
                                            break;
                                        }

                                    case BackupType.Files:
                                        {
                                            Logger.Info("Import backup file type is files");
                                            this.DialogViewType = ImportDialogViewType.ImportDisplay;
                                            break;
                                        }

                                    case BackupType.System:
                                        {
                                            this.DataDialogResult.Import_BackUp_Type = WindowsBackUp.Models.Enums.BackupType.System;
                                            this.RequestSystemPreview();
                                            break;
                                        }

                                    default:
                                        {
                                            Logger.Info(string.Format("Other Backup_type ({0})", dataReceive.Backup_type));
                                            this.DialogViewType = ImportDialogViewType.ImportDisplay;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                Logger.Info("DataReceive is null");
                                this.DialogViewType = ImportDialogViewType.ImportDisplay;
                            }
                        }
                        else
                        {
                            Logger.Info("Anaylysis File Failed");
                            this.StopTimer();
                            this.DialogViewType = ImportDialogViewType.ImportFailed;
                        }

                        break;
                    }
                case 10:
                    {
                        // Both progress and final messages pass this check. Any other status is
                        // ignored and leaves the timer running.
                        if (cmdInfo.Status != ExecutionStage.Finish && cmdInfo.Status != ExecutionStage.Excuting)
                        {
                            return;
                        }

                        if (cmdInfo.Error_code == 0)
                        {
                            //关闭 超时Timer
                            this.StopTimer();

                            // Only a Finish message carries the preview. An Excuting message with
                            // a zero error code ends in the failed state and stores that code in
                            // lastErrorCode for the report.
                            if (cmdInfo.Status == ExecutionStage.Finish)
                            {
                                DiskPreviewPipeMsgReceiveInfo dataReceive = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(cmdInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                if (dataReceive != null)
                                {
                                    long srcFileSize = 0;
                                    // The file may have been removed while parsing ran, and its
                                    // size is then logged as 0.
                                    if (File.Exists(backupFilePath))
                                    {
                                        var fileInfo = new FileInfo(backupFilePath);
                                        srcFileSize = fileInfo.Length;
                                    }
                                    //增加日志记录
                                    BackupLogManager.Instance.AddUserImportLogAsync(backupFilePath, srcFileSize, 1, BackupLogState.Finish, ErrorCode.None).ConfigureAwait(continueOnCapturedContext: false);

                                    //日志记录
                                    this.ReportAnalysisSucceeded(dataReceive, WindowsBackUp.Models.Enums.BackupType.System);

                                    this.DataDialogResult.DialogResult = true;
                                    this.DataDialogResult.ParseData = dataReceive;
                                    // Runs on the UI thread and waits for it, so cancelRequested
                                    // handlers run there after DialogResult and ParseData are
                                    // already set.
                                    DispatcherHelper.SyncRunOnUI(() => { this.CancelImportDialog(); });
                                }
                                else
                                {
                                    Logger.Info("analysis Backup_type result is null");
                                    this.DialogViewType = ImportDialogViewType.ImportFailed;

                                    this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.System);
                                }
                            }
                            else
                            {
                                lastErrorCode = cmdInfo.Error_code;
                                Logger.Info("analysis Backup_type result is null");
                                this.DialogViewType = ImportDialogViewType.ImportFailed;

                                this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.System);
                            }

                        }
                        else
                        {
                            Logger.Info("System Analysis File Failed");
                            this.StopTimer();
                            this.DialogViewType = ImportDialogViewType.ImportFailed;

                            this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.System);
                        }

                        break;
                    }

                case 2:
                    {
                        // Same status filter and outcomes as case 10. Only the request number and
                        // the reported type, Disk, differ.
                        if (cmdInfo.Status != ExecutionStage.Finish && cmdInfo.Status != ExecutionStage.Excuting)
                        {
                            return;
                        }

                        if (cmdInfo.Error_code == 0)
                        {
                            //关闭 超时Timer
                            this.StopTimer();

                            if (cmdInfo.Status == ExecutionStage.Finish)
                            {
                                DiskPreviewPipeMsgReceiveInfo dataReceive = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(cmdInfo.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                if (dataReceive != null)
                                {
                                    long srcFileSize = 0;
                                    if (File.Exists(backupFilePath))
                                    {
                                        var fileInfo = new FileInfo(backupFilePath);
                                        srcFileSize = fileInfo.Length;
                                    }
                                    //增加日志记录
                                    BackupLogManager.Instance.AddUserImportLogAsync(backupFilePath, srcFileSize, 1, BackupLogState.Finish, ErrorCode.None).ConfigureAwait(continueOnCapturedContext: false);

                                    this.DataDialogResult.DialogResult = true;
                                    this.DataDialogResult.ParseData = dataReceive;
                                    DispatcherHelper.SyncRunOnUI(() => { this.CancelImportDialog(); });

                                    //日志记录
                                    this.ReportAnalysisSucceeded(dataReceive, WindowsBackUp.Models.Enums.BackupType.Disk);
                                }
                                else
                                {
                                    Logger.Info("analysis Backup_type result is null");
                                    this.DialogViewType = ImportDialogViewType.ImportFailed;

                                    this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.Disk);
                                }
                            }
                            else
                            {
                                lastErrorCode = cmdInfo.Error_code;
                                Logger.Info("analysis Backup_type result is null");
                                this.DialogViewType = ImportDialogViewType.ImportFailed;

                                this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.Disk);
                            }

                        }
                        else
                        {
                            Logger.Info("Src Analysis File Failed");
                            this.StopTimer();
                            this.DialogViewType = ImportDialogViewType.ImportFailed;

                            this.ReportAnalysisFailed(WindowsBackUp.Models.Enums.BackupType.Disk);
                        }

                        break;
                    }

                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as malformed JSON in Data, is only logged. The view state and
            // the timer stay as they were at the throw.
            Logger.Error(ex, ex.Message);
        }
    }

    /// <summary>
    /// 点击关闭按钮动作处理
    /// </summary>
    private void CancelImportDialog()
    {
        // Used both by the close command and, after a successful parse, to hand the filled
        // DataDialogResult to listeners.
        if (this.cancelRequested != null)
        {
            this.cancelRequested(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// 重试 处理
    /// </summary>
    private void RetryImportDialog()
    {
        // A retry reuses the same file path and restarts the whole sequence, including the type
        // query and its timer.
        this.AnalyzeBackupFile();
    }

    /// <summary>
    /// [辅助] 解析失败时调用，用来计算用户解析本文件的用时，同时日志
    /// </summary>
    /// <param name="backuptype">备份类型</param>
    private void ReportAnalysisFailed(BackupType backuptype)
    {
        try
        {
            TimeSpan diff_time = DateTime.Now - operationStart;
            int min_time = diff_time.Minutes;

            // For Disk the numeric error code goes into FinlishFlag, and for System it goes into
            // FlagCode. Files and other types send nothing.
            var iErrorCode = (int)lastErrorCode;
            var eventDic = new Dictionary<string, string>();
            eventDic.Add("TenantId", "3036");
            eventDic.Add("Time", string.Format("{0}", min_time));

            switch (backuptype)
            {
                case BackupType.Disk:
                    {
                        eventDic.Add("FinlishFlag", string.Format("{0}", iErrorCode));
                        AppInfo.SendMultiLabelReport((TrackingEvent)10, (PageEvent)63, eventDic);
                        break;
                    }
                case BackupType.System:
                    {
                        eventDic.Add("FinlishFlag", "Succeed");
                        eventDic.Add("FlagCode", string.Format("{0}", iErrorCode));
                        AppInfo.SendMultiLabelReport((TrackingEvent)10, (PageEvent)40, eventDic);
                        break;
                    }
                case BackupType.Files:
                default:
                    break;
            }
        }
        catch
        {
            // Reporting errors are only logged, so usage reporting never interrupts the import
            // flow.
            Logger.Info("[辅助日志] User analysis data time failed!");
        }
    }

    /// <summary>
    /// [辅助] 解析成功
    /// </summary>
    /// <param name="infoData">解析结果</param>
    /// <param name="backuptype">备份类型</param>
    private void ReportAnalysisSucceeded(DiskPreviewPipeMsgReceiveInfo infoData, BackupType backuptype)
    {
        try
        {
            TimeSpan diff_time = DateTime.Now - operationStart;
            int min_time = diff_time.Minutes;

            var eventDic = new Dictionary<string, string>();
            eventDic.Add("TenantId", "3036");
            eventDic.Add("Time", string.Format("{0}", min_time));

            switch (backuptype)
            {
                case BackupType.Disk:
                    {
                        eventDic.Add("FinlishFlag", "Succeed");
                        AppInfo.SendMultiLabelReport((TrackingEvent)10, (PageEvent)63, eventDic);
                        break;
                    }
                case BackupType.System:
                    {
                        long win_size_mb = 0;
                        long other_size_mb = 0;
                        // Partitions with Boot_type 1 to 4 count towards the first figure, and
                        // every other partition counts towards the second.
                        foreach (var item in infoData.Disks)
                        {
                            foreach (var item1 in item.Parts)
                            {
                                if (item1.Boot_type == 1 || item1.Boot_type == 2 || item1.Boot_type == 3 || item1.Boot_type == 4)
                                {
                                    win_size_mb += item1.Part_size;
                                }
                                else
                                {
                                    other_size_mb += item1.Part_size;
                                }
                            }
                        }
                        // Each sum is divided by 1024 twice and truncated, so 3221225472 gives
                        // 3072 and 536870912 gives 512, and FinlishFlag reads "3072+512".
                        int win_mb = (int)(win_size_mb / 1024 / 1024);
                        int other_mb = (int)(other_size_mb / 1024 / 1024);
                        var si = string.Format("{0}+{1}", win_mb, other_mb);
                        eventDic.Add("FinlishFlag", si);

                        eventDic.Add("FlagCode", "Succeed");
                        AppInfo.SendMultiLabelReport((TrackingEvent)10, (PageEvent)40, eventDic);
                        break;
                    }
                case BackupType.Files:
                default:
                    break;
            }
        }
        catch
        {
            Logger.Info("[辅助日志] AnalysisSucceed failed!");
        }
    }
    #endregion private method
}
