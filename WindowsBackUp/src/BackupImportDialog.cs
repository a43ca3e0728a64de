/*
 * Drives a wait dialog that imports a backup image. Changed checks that the file exists, sends
 * request 20 over SharedMemoryPipeClient and starts a timer. OnBaseLibCommunicationInfo receives
 * every reply through the Messenger registration. A request 20 reply picks the backup kind: file
 * backups finish at once, while disk and system backups trigger request 2 or 10, whose reply fills
 * DataDialogResult, logs the import and closes the dialog by raising CancelRequested on the UI
 * thread. Failures switch DialogViewType to ImportFailed and send statistics. StartTime,
 * LastErrorCode and the image path are static and shared by every instance, and OnCleanup must run
 * to unregister from Messenger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using ErrorCode = WindowsBackUp.Models.Enums.ErrorCode;

/// <summary>
/// 导入备份文件等待中对话框
/// </summary>
public sealed class BackupImportDialog : ViewModelBase2
{
    #region 委托

    /// <summary>
    /// 取消按钮事件
    /// </summary>
    public event EventHandler CancelRequested;

    #endregion

    #region 字段

    /// <summary>
    /// 开始解析时间
    /// </summary>
    public static DateTime StartTime = DateTime.Now;

    /// <summary>
    /// 记录结果码
    /// </summary>
    public static ErrorCode LastErrorCode = ErrorCode.Failed_Unkonow;

    /// <summary>
    /// 镜像文件路径
    /// </summary>
    private static string _imagePath = string.Empty;

    /// <summary>
    /// 弹窗显示
    /// </summary>
    private ImportDialogViewType _dialogViewType = ImportDialogViewType.ImportParsing;

    /// <summary>
    /// 返回实体
    /// </summary>
    private CustomDialogResult _dataDialogResult = new CustomDialogResult();

    /// <summary>
    /// 是否为独立启动
    /// </summary>
    private bool _isPEInvoke = false;

    /// <summary>
    /// 是否有待上报的结果
    /// </summary>
    private bool hasEditPassDialog = false;

    /// <summary>
    /// 结果上报
    /// </summary>
    private ResultReporter _resultReporter;
    #endregion

    ///<summary>
    ///构造函数
    ///</summary>
    public BackupImportDialog(string path, bool _isPE = false)
    {
        // Registers OnBaseLibCommunicationInfo for messages tagged BackUpAndRestore; the
        // registration stays in force until OnCleanup unregisters it, so each live instance
        // handles every such reply.
        TS.MvvmLight.Messaging.Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, OnBaseLibCommunicationInfo, true);

        // _imagePath is static, so constructing another dialog changes the path that an earlier
        // instance uses in later preview requests and in its import log.
        _imagePath = path;

        IsPEInovke = _isPE;

        // Parsing starts inside the constructor; the retry command reruns the same method on this
        // instance.
        Changed();
    }

    #region  实体

    /// <summary>
    /// 弹窗显示
    /// </summary>
    public ImportDialogViewType DialogViewType
    {
        get { return _dialogViewType; }
        set
        {
            // Notifies only on a real change, so the several failure paths that assign
            // ImportFailed raise PropertyChanged once.
            if (_dialogViewType != value)
            {
                _dialogViewType = value;
                RaisePropertyChanged("DialogViewType");
            }
        }
    }

    /// <summary>
    /// 数据弹窗返回结果
    /// </summary>
    public CustomDialogResult DataDialogResult
    {
        get
        {
            return _dataDialogResult;
        }
        set
        {
            // The handlers mostly change members of the existing object, which does not go through
            // this setter and raises no notification.
            if (_dataDialogResult != value)
            {
                _dataDialogResult = value;
                RaisePropertyChanged("DataDialogResult");
            }
        }
    }



    /// <summary>
    /// 是否为独立启动
    /// </summary>
    public bool IsPEInovke
    {
        get { return _isPEInvoke; }
        set
        {
            if (_isPEInvoke != value)
            {
                _isPEInvoke = value;
                RaisePropertyChanged("IsPEInovke");
            }
        }
    }


    /// <summary>
    /// 取消按钮
    /// </summary>
    public DelegateCommand ExecuteCancelImportDialog
    {
        // A new DelegateCommand is built on each read; each one runs OnCancelClick, which only
        // raises CancelRequested.
        get { return new DelegateCommand(OnCancelClick); }
    }

    /// <summary>
    /// 重试按钮
    /// </summary>
    public DelegateCommand ExecuteRetryImportDialog
    {
        // Retry restarts the whole parse through Changed, with a new start time and a reset error
        // code.
        get { return new DelegateCommand(OnRetryClick); }
    }

    #endregion

    #region OnUnload

    /// <summary>
    /// 卸载时
    /// </summary>
    protected override void OnDeactivated()
    {
        base.OnDeactivated();

        // Stops the timer that was started by Changed or by a preview request.
        CloseTimer();

        Logger.Info($"尝试关闭计时器");

        // The flag is still true only while request 20 has not reached Finish; clearing it before
        // reporting ensures the pending result is reported once.
        if (hasEditPassDialog)
        {
            hasEditPassDialog = false;

            CloseEditPasswordDialog();
        }

        // The view is left in the failed state whether or not the import succeeded.
        DialogViewType = ImportDialogViewType.ImportFailed;
    }

    /// <summary>
    /// 清理时
    /// </summary>
    protected override void OnCleanup()
    {
        base.OnCleanup();

        // Pairs with the registration in the constructor; without it Messenger keeps delivering
        // replies to this instance.
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);
    }


    /// <summary>
    /// 上报解析失败
    /// </summary>
    private void ReportImportFailed(BackupType eType)
    {
        try
        {
            // Changed set StartTime from UtcNow, so both sides of the subtraction use UTC.
            var size = System.DateTime.UtcNow - StartTime;

            // Minutes is the minutes component of the span; for example, 3 min 20 s gives 3.
            int au = size.Minutes;

            // The enum is sent as its integer code.
            int vvv = (int)LastErrorCode;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            // Duration carries a unit key and Duration_num carries the count; every kind of report
            // except Files includes both.
            dic.Add(ParameterDictKeyShowTheSend.Duration, "i18n_trayWindow_InfoUnit_Minutes");  //耗时

            dic.Add(ParameterDictKeyShowTheSend.Duration_num, string.Format("{0}", au));//耗时数量

            switch (eType)
            {
                case BackupType.Disk:

                    dic.Add(ParameterDictKeyShowTheSend.ImportInfo, string.Format("{0}", vvv));  //失败原因代码

                    AppLogger2.SendEvent(UsageEventType.Import, UiEventType.DiskImportResult, dic);

                    break;

                case BackupType.Files:

                    // File imports do not use the dictionary; BackupEventLogger records the
                    // failure with StartTime and LastErrorCode instead.
                    BackupEventLogger.LogRecordWithTime(false, StartTime, -1, -1, -1L, LastErrorCode);

                    break;

                case BackupType.System:

                    // System failures put the code under ImportFail and "-" under ImportInfo,
                    // whereas disk failures put the code under ImportInfo.
                    dic.Add(ParameterDictKeyShowTheSend.ImportInfo, "-");

                    dic.Add(ParameterDictKeyShowTheSend.ImportFail, string.Format("{0}", vvv));  //失败原因代码

                    AppLogger2.SendEvent(UsageEventType.Import, UiEventType.SystemImportResult, dic);

                    break;
            }
        }
        catch
        {
            // Errors in sending statistics are logged and swallowed, so they never interrupt the
            // dialog's own failure handling.
            Logger.Info("上报导入失败信息异常");
        }
    }


    /// <summary>
    /// 计算镜像大小
    /// </summary>
    private void ParseImageSize(DiskPreviewPipeMsgReceiveInfo _carry, BackupType eType)
    {
        try
        {
            // Success statistics measure elapsed time from the same StartTime that
            // ReportImportFailed uses.
            var size = System.DateTime.UtcNow - StartTime;

            int au = size.Minutes;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add(ParameterDictKeyShowTheSend.Duration, "i18n_trayWindow_InfoUnit_Minutes");  //耗时

            dic.Add(ParameterDictKeyShowTheSend.Duration_num, string.Format("{0}", au));//耗时数量

            switch (eType)
            {
                case BackupType.Disk:

                    // A successful disk import sends only the duration, plus "-" as ImportInfo.
                    dic.Add(ParameterDictKeyShowTheSend.ImportInfo, "-");

                    AppLogger2.SendEvent(UsageEventType.Import, UiEventType.DiskImportResult, dic);

                    break;

                case BackupType.System:
                    {
                        long sysSize = 0;
                        long dataSize = 0;

                        // Sums Part_size over every partition of every disk: Boot_type 1 through 4
                        // adds to the system total, and any other value adds to the data total.
                        foreach (PreviewDiskInfo disk in _carry.Disks)
                        {
                            foreach (PreviewPartitionInfo part in disk.Parts)
                            {
                                //系统分区 引导分区 这几个分区加起来是系统分区
                                if ((part.Boot_type == 1) || (part.Boot_type == 2) || (part.Boot_type == 3) || (part.Boot_type == 4))
                                {
                                    sysSize += part.Part_size;
                                }
                                //其他的为数据分区
                                else
                                {
                                    dataSize += part.Part_size;
                                }
                            }
                        }

                        // Division happens before the cast, so bytes are truncated to whole MB;
                        // for example, sysSize 524288000 and dataSize 1610612736 give
                        // "500MB/1536MB".
                        int sysMB = (int)(sysSize / (1024 * 1024));

                        int dataMB = (int)(dataSize / (1024 * 1024));

                        string sysDataString = string.Format("{0}MB/{1}MB", sysMB, dataMB);

                        dic.Add(ParameterDictKeyShowTheSend.ImportInfo, sysDataString);

                        dic.Add(ParameterDictKeyShowTheSend.ImportFail, "-");

                        AppLogger2.SendEvent(UsageEventType.Import, UiEventType.SystemImportResult, dic);
                    }
                    break;

                case BackupType.Files:
                    // File imports send no success statistics from here.
                    break;
            }
        }
        catch
        {
            Logger.Info("上报导入信息异常");
        }
    }

    #endregion

    #region 动态加载


    /// <summary>
    /// 发送镜像解析请求
    /// </summary>
    private void Changed()
    {
        // Resets the clock on every attempt, including retries, so durations count from the latest
        // request; ResultReporter is given the same start.
        StartTime = DateTime.UtcNow;

        _resultReporter = new ResultReporter(StartTime);

        // Marks a result as pending until request 20 finishes or this method fails early;
        // OnDeactivated reports it if it is still pending.
        hasEditPassDialog = true;

        //发送解析请求,进入解析模式

        if (!File.Exists(_imagePath))
        {
            // A missing file fails at once, without sending anything or starting the timer.
            Logger.Info($"未找到该路径下的镜像文件{_imagePath}");

            hasEditPassDialog = false;

            CloseEditPasswordDialog();

            DialogViewType = ImportDialogViewType.ImportFailed;

            return;
        }

        Logger.Info($"开始恢复镜像解析{_imagePath}");

        // Request 20 carries only the path; its reply states which kind of backup the image holds.
        BackupFileTypePreviewSendInfo dt = new BackupFileTypePreviewSendInfo
        {
            Backup_file_path = _imagePath
        };

        // The JSON is built only to measure Data_size, which is its byte count in
        // Encoding.Default; Data itself holds the object.
        string json = SerializableHelper.SerializeJsonCaseName(dt);

        var sendInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>
        {
            Request_cmd = 20,

            Control_cmd = ControlCommand.Start,

            Module_id = BackupScenario.BackUpAndRestore,

            Has_data = true,

            Data_size = Encoding.Default.GetByteCount(json),

            Data = dt
        };

        // Switches back to the parsing view, which matters on retry after ImportFailed;
        // LastErrorCode is reset so an earlier attempt's code is not reported.
        DialogViewType = ImportDialogViewType.ImportParsing;

        LastErrorCode = ErrorCode.Failed_Unkonow;

        // Sent on a worker thread so that the constructor and the retry command return at once;
        // the reply arrives through OnBaseLibCommunicationInfo.
        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo));

        // StartTimer gets 10000 for type detection and 20000 for previews; the reply handlers call
        // CloseTimer.
        StartTimer(10000);
    }

    /// <summary>
    /// 发送系统镜像预览请求
    /// </summary>
    private void RequestSystemPreview()
    {
        Logger.Info($"发送镜像预览请求：{_imagePath}");

        DiskPreviewPipeMsgSendInfo dt = new DiskPreviewPipeMsgSendInfo();

        dt.Backup_file_path = _imagePath;

        string json = SerializableHelper.SerializeJsonCaseName(dt);

        // Request 10 asks for a system-image preview; case 10 of the handler receives its reply.
        var sendInfo = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>
        {
            Request_cmd = 10,

            Control_cmd = ControlCommand.Start,

            Module_id = BackupScenario.BackUpAndRestore,

            Has_data = true,

            Data_size = Encoding.Default.GetByteCount(json),

            Data = dt
        };

        // Sent synchronously on the thread that delivered the request 20 reply.
        SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);

        StartTimer(20000);
    }

    /// <summary>
    /// 发送磁盘镜像预览请求
    /// </summary>
    private void RequestDiskPreview()
    {
        Logger.Info($"发送镜像预览请求：{_imagePath}");

        DiskPreviewPipeMsgSendInfo dt = new DiskPreviewPipeMsgSendInfo();

        dt.Backup_file_path = _imagePath;

        string json = SerializableHelper.SerializeJsonCaseName(dt);

        // Same payload as RequestSystemPreview; only Request_cmd 2 differs, which routes the reply
        // to case 2.
        var sendInfo = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>
        {
            Request_cmd = 2,

            Control_cmd = ControlCommand.Start,

            Module_id = BackupScenario.BackUpAndRestore,

            Has_data = true,

            Data_size = Encoding.Default.GetByteCount(json),

            Data = dt
        };

        SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);

        StartTimer(20000);
    }

    #endregion

    #region 各类相关按钮实现

    /// <summary>
    /// 取消按钮实现
    /// </summary>
    private void OnCancelClick()
    {
        // Raised both by the cancel button and by every successful finish; success paths set
        // DataDialogResult.DialogResult to true first, so the owner can tell the two apart.
        if (CancelRequested != null)
            CancelRequested(this, EventArgs.Empty);
    }

    /// <summary>
    /// 重试按钮实现
    /// </summary>
    private void OnRetryClick()
    {
        // Retry reuses the same instance and path; Changed resets the timing, the error code and
        // the view.
        Changed();
    }

    #endregion

    #region 镜像解析接收处理

    /// <summary>
    /// 收到MSG事件
    /// </summary>
    /// <param name="e"></param>
    private void OnBaseLibCommunicationInfo(BaseLibCommunicationInfo<string> e)
    {
        try
        {

            // Request_cmd matches the request that produced the reply: 20 for type detection, 10
            // for system preview and 2 for disk preview. Any other value is ignored.
            switch (e.Request_cmd)
            {

                #region 20

                case 20:
                    {
                        // Only the Finish stage matters for type detection; earlier stages are
                        // dropped.
                        if (e.Status != ExecutionStage.Finish) //状态过滤
                        {
                            return;
                        }

                        // The pending flag is cleared before the outcome is checked, so
                        // OnDeactivated will not report this attempt again.
                        hasEditPassDialog = false;

                        // Any nonzero code is a failure; the code is kept in LastErrorCode, but
                        // this stage sends no statistics.
                        if ((int)e.Error_code != 0)
                        {
                            Logger.Info($"解析失败-硬件获取模式：备份镜像解析失败");

                            CloseTimer();

                            LastErrorCode = e.Error_code;

                            CloseEditPasswordDialog();

                            DialogViewType = ImportDialogViewType.ImportFailed;

                            return;
                        }


                        // NullValueHandling.Ignore leaves members at their defaults where the JSON
                        // holds null for them.
                        BackupFileTypePreviewReceiveInfo sendMsg = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(e.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                        CloseTimer();

                        // A null result, for example when Data is the JSON literal null, fails
                        // without changing LastErrorCode.
                        if (sendMsg == null)
                        {
                            Logger.Info($"解析失败：命令解析-20-json解析失败");

                            CloseEditPasswordDialog();

                            DialogViewType = ImportDialogViewType.ImportFailed;

                            return;
                        }


                        var backidfiTyp = sendMsg.Backup_type;

                        switch (backidfiTyp)
                        {
                            case BackupType.Disk:

                                // The kind is recorded before the preview request, so the owner
                                // knows it once case 2 completes.
                                DataDialogResult.Import_BackUp_Type = BackupType.Disk;

                                RequestDiskPreview();

                                break;
                            case BackupType.Files:

                                // File backups need no preview, so the import completes right
                                // here.
                                ImportFileComplete();

                                break;
                            case BackupType.System:

                                DataDialogResult.Import_BackUp_Type = BackupType.System;

                                RequestSystemPreview();

                                break;
                            default:
                                // Any other backup kind fails the import.
                                Logger.Info(string.Format("预留ID{0}", sendMsg.Backup_type));

                                CloseEditPasswordDialog();

                                DialogViewType = ImportDialogViewType.ImportFailed;
                                break;
                        }
                    }
                    break;

                #endregion

                #region 10
                case 10:
                    {
                        // Executing and Finish pass this filter. Executing with code 0 is only a
                        // progress notice and returns, while a nonzero code at either stage is
                        // treated as a failure.
                        if ((e.Status != ExecutionStage.Finish) && (e.Status != ExecutionStage.Excuting)) //状态过滤
                        {
                            return;
                        }

                        if (e.Status == ExecutionStage.Excuting && (int)e.Error_code == 0)
                        {
                            Logger.Info("5荐独占模式：备份镜像解析成功，转换为解析模式");

                            return;
                        }

                        if ((int)e.Error_code == 0)
                        {
                            // The timer stops as soon as a successful final reply arrives, before
                            // the payload is checked.
                            CloseTimer();

                            DiskPreviewPipeMsgReceiveInfo msssg = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(e.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                            if (msssg != null)
                            {
                                //插入用户日志
                                long logImageSize = 0;
                                // The logged size is 0 if the image file has disappeared since the
                                // parse began.
                                if (File.Exists(_imagePath))
                                {
                                    logImageSize = new FileInfo(_imagePath).Length;
                                }
                                // The log write is started but not awaited, so closing the dialog
                                // does not wait for it.
                                BackupLogManager.Instance.AddUserImportLogAsync(_imagePath, logImageSize, 1, "i18n_status_ErrorLog_Success", ErrorCode.None).ConfigureAwait(false);

                                // For system images, statistics are sent before closing; case 2
                                // sends them after closing.
                                ParseImageSize(msssg, BackupType.System);

                                DataDialogResult.DialogResult = true;

                                DataDialogResult.ParseData = msssg;

                                // Closes through CancelRequested on the UI thread, with
                                // DialogResult already true and ParseData set.
                                DispatcherHelper.SyncRunOnUI(() =>
                                {

                                    OnCancelClick();

                                });
                            }
                            else
                            {
                                Logger.Info($"解析失败-系统模式：命令解析-10-json解析失败");

                                DialogViewType = ImportDialogViewType.ImportFailed;

                                // The report carries whatever LastErrorCode holds, which Changed
                                // reset to Failed_Unkonow.
                                ReportImportFailed(BackupType.System);
                            }
                        }
                        else
                        {
                            Logger.Info($"解析失败-系统模式：备份镜像解析失败");

                            CloseTimer();

                            // The service's code is kept so the failure report can include it.
                            LastErrorCode = e.Error_code;

                            DialogViewType = ImportDialogViewType.ImportFailed;

                            ReportImportFailed(BackupType.System);
                        }
                    }
                    break;
                #endregion

                #region 2
                case 2:
                    {
                        // Stage filtering and handling of progress notices match case 10.
                        if ((e.Status != ExecutionStage.Finish) && (e.Status != ExecutionStage.Excuting)) //状态过滤
                        {
                            return;
                        }

                        if (e.Status == ExecutionStage.Excuting && (int)e.Error_code == 0)
                        {
                            Logger.Info("5荐独占模式：备份镜像解析成功，转换为解析模式");

                            return;
                        }

                        if ((int)e.Error_code == 0)
                        {
                            CloseTimer();

                            DiskPreviewPipeMsgReceiveInfo msssg = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(e.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                            if (msssg != null)
                            {
                                //插入用户日志
                                long logImageSize = 0;
                                if (File.Exists(_imagePath))
                                {
                                    logImageSize = new FileInfo(_imagePath).Length;
                                }
                                // Records a successful import with the image's current size, or 0
                                // if the file is gone.
                                BackupLogManager.Instance.AddUserImportLogAsync(_imagePath, logImageSize, 1, "i18n_status_ErrorLog_Success", ErrorCode.None).ConfigureAwait(false);

                                DataDialogResult.DialogResult = true;

                                DataDialogResult.ParseData = msssg;

                                DispatcherHelper.SyncRunOnUI(() =>
                                {

                                    OnCancelClick();

                                });

                                // Disk statistics are sent after the close has been requested.
                                ParseImageSize(msssg, BackupType.Disk);
                            }
                            else
                            {
                                Logger.Info($"解析失败-5荐模式：命令解析-2-json解析失败");

                                DialogViewType = ImportDialogViewType.ImportFailed;

                                ReportImportFailed(BackupType.Disk);
                            }
                        }
                        else
                        {
                            Logger.Info($"解析失败-5荐模式：备份镜像解析失败");

                            CloseTimer();

                            LastErrorCode = e.Error_code;

                            DialogViewType = ImportDialogViewType.ImportFailed;

                            // Disk failures put the saved code under ImportInfo in the report.
                            ReportImportFailed(BackupType.Disk);
                        }
                    }
                    break;
                    #endregion
            }

        }
        catch (Exception ex) { Logger.Error(ex, ex.Message); }
    }

    #endregion

    #region 非UI操作

    /// <summary>
    /// 文件类型镜像导入完成
    /// </summary>
    private void ImportFileComplete()
    {
        Logger.Info("文件类型镜像导入完成");

        // File imports set only the kind and DialogResult; ParseData keeps its previous value.
        DataDialogResult.Import_BackUp_Type = BackupType.Files;

        DataDialogResult.DialogResult = true;

        DispatcherHelper.SyncRunOnUI(() =>
        {

            OnCancelClick();

        });
    }

    /// <summary>
    /// 上报结果
    /// </summary>
    private void CloseEditPasswordDialog()
    {
        // Creates a reporter timed from now if Changed has not yet created one.
        if (_resultReporter == null)
            _resultReporter = new ResultReporter(DateTime.UtcNow);

        BackupStatus status;

        // Elapsed time is logged only when TryReportSecondError returns true and supplies a
        // status.
        if (_resultReporter.TryReportSecondError(out status))
        {
            BackupEventLogger.LogElapsedSince(status.Timestamp());
        }
    }
    #endregion
}
