using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Models;
using WindowsBackUp.Views;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using Newtonsoft.Json;
using System.Threading.Tasks;

/// <summary>
/// 主程序备份结果页
/// </summary>
public sealed class BackupArchiveManageViewModel : DiskViewModel
{
    public BackupArchiveManageViewModel()
    {
    }

    /// <summary>
    /// True means replies on the BackUpAndRestore channel are ignored. Every command that leaves
    /// the page sets it to true, and OnLoaded clears it.
    /// </summary>
    private bool IsReciveMsg = false;
    /// <summary>
    /// These fields are static, so every instance of this view model shares them and they outlive
    /// the page. ResetState returns them to their starting values.
    /// </summary>
    private static string beforeChangedBackupTaskNameStr = string.Empty;
    private static bool NotReallyChangeTaskNameStr = true;
    private static string beforeChangedBackupTaskFileSavePath = string.Empty;
    private static bool NotReallyChangeTaskFileSavePath = true;

    /// <summary>
    /// This holds deep copies of the archive list as last saved. A rename takes the old file path
    /// from here, and a failed rename rebuilds the list from it.
    /// </summary>
    private static List<SuccessDocument> initSuccessDocumentDataCollection = null;
    /// <summary>
    /// The archive id and the picked file path are kept from ChooseArchiveFileForTask until the
    /// engine reply reaches ReplaceArchiveFilePath. An id of -1 means no archive is being
    /// re-linked.
    /// </summary>
    private static long CurrentSelectedArchiveId = -1;
    private static string BackupArchiveFileErrorImportFilePath = string.Empty;
    private static bool NotReallyHandlChangedTaskSuccessDocumentsText = true;
    private static BackupTask CurrentBackupTaskDataModel = null;

    /// <summary>
    /// 备份管理页面对外部页面的调用类型
    /// 用于确定存档管理页的不同样式
    /// </summary>
    private BackupArchiveManageInvokeType _ArchiveManageInvokeType;
    /// <summary>
    /// 备份管理页面对外部页面的调用类型
    /// 用于确定存档管理页的不同样式
    /// </summary>
    public BackupArchiveManageInvokeType ArchiveManageInvokeType
    {
        get { return _ArchiveManageInvokeType; }
        set
        {
            if (_ArchiveManageInvokeType != value)
            {
                _ArchiveManageInvokeType = value;
                RaisePropertyChanged("ArchiveManageInvokeType");
            }
        }
    }

    private ArchiveListState _NormalArchiveManageStateType;
    /// <summary>
    /// 控制备份存档管理内容页的状态切换
    /// </summary>
    public ArchiveListState NormalArchiveManageStateType
    {
        get { return _NormalArchiveManageStateType; }
        set
        {
            if (_NormalArchiveManageStateType != value)
            {
                _NormalArchiveManageStateType = value;
                RaisePropertyChanged("NormalArchiveManageStateType");
            }
        }
    }

    private string _BackupTaskNameStr;
    /// <summary>
    /// 当前的备份任务名称
    /// </summary>
    public string BackupTaskNameStr
    {
        get { return _BackupTaskNameStr; }
        set
        {
            if (_BackupTaskNameStr != value)
            {

                // The first assignment after ResetState only records the loaded name as the
                // baseline. Every later change counts as a rename of the task and moves its save
                // folder.
                if (NotReallyChangeTaskNameStr)
                {
                    NotReallyChangeTaskNameStr = false;
                    _BackupTaskNameStr = value;
                    beforeChangedBackupTaskNameStr = value;
                    RaisePropertyChanged("BackupTaskNameStr");
                    return;
                }

                var TargetPath = string.Empty;
                var Flag = ValidateTaskPathChange(value, out TargetPath);
                if (Flag)
                {
                    // The field is set and raised before BackupTaskFileSavePath is assigned,
                    // because ApplyBackupTaskPathChange writes BackupTaskNameStr into the task
                    // record. In the other order, the old name would be stored with the new path.
                    _BackupTaskNameStr = value;
                    RaisePropertyChanged("BackupTaskNameStr");
                    BackupTaskFileSavePath = TargetPath;
                }
            }
        }
    }

    private string _BackupTaskFileSavePath;
    /// <summary>
    /// 当前备份任务保存存档的路径
    /// </summary>
    public string BackupTaskFileSavePath
    {
        get { return _BackupTaskFileSavePath; }
        set
        {
            if (_BackupTaskFileSavePath != value)
            {
                //注意
                //首先必须在备份名称修改前判断是否合法
                //预先保存备份名称和备份保存路径的值
                if (NotReallyChangeTaskFileSavePath)
                {
                    // The first assignment after ResetState only records the baseline path and
                    // moves nothing. The name setter derives new paths from this value, so it must
                    // already be recorded before any rename.
                    NotReallyChangeTaskFileSavePath = false;
                    _BackupTaskFileSavePath = value;
                    beforeChangedBackupTaskFileSavePath = value;
                }
                else
                {
                    //如果判断是否合法
                    var Flag = ApplyBackupTaskPathChange(value);
                    // On success the new name and path become the baseline for the next rename,
                    // since ValidateTaskPathChange derives paths from exactly these two values.
                    if (Flag)
                    {
                        //首先保存当前任务名
                        beforeChangedBackupTaskNameStr = BackupTaskNameStr;
                        beforeChangedBackupTaskFileSavePath = value;
                        _BackupTaskFileSavePath = value;
                    }
                    else
                    {
                        //修正当前任务名
                        NotReallyChangeTaskNameStr = true;
                        // The flag set just above makes this assignment only record the name.
                        // Without it, restoring the old name would run ValidateTaskPathChange
                        // again and try another move.
                        BackupTaskNameStr = beforeChangedBackupTaskNameStr;
                        _BackupTaskFileSavePath = beforeChangedBackupTaskFileSavePath;
                    }
                }
                // This is raised on both outcomes, so after a failed move the view shows the
                // restored path.
                RaisePropertyChanged("BackupTaskFileSavePath");
            }
        }
    }

    /// <summary>
    /// Only the first assignment to BackupTaskSuccessDocuments after ResetState takes a deep-copied
    /// snapshot into initSuccessDocumentDataCollection. Later assignments, such as the rollback in
    /// OnTextEditCompleted, leave the snapshot alone, so it keeps the last saved values.
    /// </summary>
    private ObservableCollection<SuccessDocument> _BackupTaskSuccessDocuments = new ObservableCollection<SuccessDocument> { };

    /// <summary>
    /// 当前备份任务所存在的存档数量集合
    /// </summary>
    public ObservableCollection<SuccessDocument> BackupTaskSuccessDocuments { get { return _BackupTaskSuccessDocuments; } set { if (_BackupTaskSuccessDocuments != value) { if (NotReallyHandlChangedTaskSuccessDocumentsText) { NotReallyHandlChangedTaskSuccessDocumentsText = false; initSuccessDocumentDataCollection = BackDiskDataConvertToUnallocatedCollection(value); } _BackupTaskSuccessDocuments = value; RaisePropertyChanged("BackupTaskSuccessDocuments"); } } }

    private BackupType _CurrentTaskBackupType = BackupType.System;
    /// <summary>
    /// 当前备份任务的备份类型
    /// </summary>
    public BackupType CurrentTaskBackupType
    {
        get { return _CurrentTaskBackupType; }
        set
        {
            if (_CurrentTaskBackupType != value)
            {
                _CurrentTaskBackupType = value;
                RaisePropertyChanged("CurrentTaskBackupType");
            }
        }
    }

    private List<BackupContentDiskInfo> _CurrentTaskBackupContentInfo = new List<BackupContentDiskInfo>();
    /// <summary>
    /// 当前备份任务备份磁盘和分区的信息
    /// </summary>
    public List<BackupContentDiskInfo> CurrentTaskBackupContentInfo
    {
        get { return _CurrentTaskBackupContentInfo; }
        set
        {
            if (_CurrentTaskBackupContentInfo != value)
            {
                _CurrentTaskBackupContentInfo = value;
                RaisePropertyChanged("CurrentTaskBackupContentInfo");
            }
        }
    }

    private int _CurrentBackupPartCount;
    /// <summary>
    /// 当前备份任务包含的分区总数
    /// </summary>
    public int CurrentBackupPartCount
    {
        get { return _CurrentBackupPartCount; }
        set
        {
            if (_CurrentBackupPartCount != value)
            {
                _CurrentBackupPartCount = value;
                RaisePropertyChanged("CurrentBackupPartCount");
            }
        }
    }

    /// <summary>
    /// 开始创建新的备份
    /// </summary>
    public DelegateCommand ExecuteCreateNewBackupCommand => new DelegateCommand(CreateNewBackup);

    /// <summary>
    /// 导入备份文件还原的按钮
    /// </summary>
    public DelegateCommand ExecuteImportBackUpFileRestore => new DelegateCommand(ImportBackUpFile);

    /// <summary>
    /// 编辑备份名称之后的回车确认按钮
    /// </summary>
    public DelegateCommand<object> ExecuteTextEditCompletedCommond => new DelegateCommand<object>(OnTextEditCompleted);

    /// <summary>
    /// 还原已存在存档
    /// </summary>
    public DelegateCommand<object> ExecuteStarArchiveRestoreCommond => new DelegateCommand<object>(StarArchiveRestoreCommond);

    /// <summary>
    /// 打开备份文件夹
    /// </summary>
    public DelegateCommand<object> ExecuteOpenBackupArchiveFileFolderCommond => new DelegateCommand<object>(OpenBackupArchiveFileFolderCommond);

    /// <summary>
    /// 删除备份存档的命令按钮
    /// </summary>
    public DelegateCommand<object> ExecuteDeleteBackupArchiveDataCommond => new DelegateCommand<object>(DeleteBackupArchiveDataCommond);

    /// <summary>
    /// 备份的存档文件丢失，需要重新导入
    /// </summary>
    public DelegateCommand<object> ExecuteBackupArchiveFileErrorImportCommond => new DelegateCommand<object>(BackupArchiveFileErrorImportCommond);

    /// <summary>
    /// 无已知错误纯重新创建新的备份按钮
    /// </summary>
    public DelegateCommand ExecuteRunCurrentBackupTaskCommond => new DelegateCommand(OpenBackupArchiveFileFolderCommond);

    /// <summary>
    /// 返回主页的命令按钮
    /// </summary>
    public DelegateCommand ExecuteBackToMainCommand { get { return new DelegateCommand(BackToMain); } }

    /// <summary>
    /// 只有无已知错误状态才有效
    /// 设置备份任务相关内容的命令按钮
    /// </summary>
    public DelegateCommand ExecuteBackupSettingsCommand { get { return new DelegateCommand(ShowCurrentTaskResult); } }


    public override void OnLoaded(object invokeData)
    {
        base.OnLoaded(invokeData);

        var tmploadType = invokeData as ArchiveManageInovkeParameter;

        // Messages are accepted again from here on.
        IsReciveMsg = false;

        //使用备份任务的所有数据项实体类型
        if (tmploadType != null)
        {
            // Without an ArchiveManageInovkeParameter, nothing is loaded and the page keeps
            // whatever state ResetState left.
            HandleArchiveManageInvoke(tmploadType);
        }
    }

    /// <summary>
    /// 这里添加相关资源要伙伴的套路处理
    /// </summary>
    protected override void OnPageUnloaded()
    {
        /* 在这里注销相关这里对其它模块接受的消息进行的注册 */
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);

        // This runs after unregistering and clears the static fields, so the next load records
        // fresh baselines through the property setters.
        ResetState();
        base.OnPageUnloaded();
    }
    #region 外部调用本页面

    /// <summary>
    /// 进入备份页面之后的交互处理
    /// </summary>
    private void CreateNewBackup()
    {
        // This is set before sending, so replies that arrive after the page is left are ignored by
        // CommunicationInfoProcess.
        IsReciveMsg = true;
        Messenger.Default.Send("", MsgType.CreateBackup);
    }

    /// <summary>
    /// 从备份文件导入按钮
    /// </summary>
    private void ImportBackUpFile()
    {
        Logger.Info("MainBackupResult导入备份按钮被点击");

        AppInfo.SendReport(TrackingEvent.BackUpAndRestore, PageEvent.BackUpAndRestore_34, "");

        var FilePath = string.Empty;
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);     //默认桌面
            dialog.Multiselect = false;     //只能选择一个文件
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Filter = StringHelper.UI_Backup_Import_Filter; //设置过滤器

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                FilePath = dialog.FileName;
            }
            else
            {
                FilePath = string.Empty;
            }
        }
        if (string.IsNullOrEmpty(FilePath))
        {
            return;
        }

        // Windows paths are limited to 260 characters including the terminator, so 260 or more is
        // refused before the file is handed on.
        if (FilePath.Length >= 260)
        {
            //提示选择的路径过长
            DialogService.StartAsyncDialog(LanguageManager.Translate("UI_Customize_Tips"), LanguageManager.Translate("NR_Backup_Cannot_Restore_TooLongPath"), null, MessageLevel.Warning);
            return;
        }

        //注销当前的消息监听通道
        Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore);

        // The page stays unregistered from the BackUpAndRestore channel while the modal dialog
        // below is open, so messages sent during that time are not handled here. Afterwards
        // ImportFileProcess is registered in place of RetryIgnoreErrorProcess.
        AppInfo.SendReport(TrackingEvent.BackUpAndRestore, PageEvent.BackUpAndRestore_35, "");

        //选择备份文件之后的弹出框
        var dialogResult = DialogService.ShowCustomDialog(FilePath, false);

        //重新登记消息监听通道
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, ImportFileProcess, true);

        // Only system and disk backups go on to the restore page. Any other type, or a cancelled
        // dialog, ends here with the handler already registered again.
        if (dialogResult.DialogResult)
        {
            if (dialogResult.Import_BackUp_Type == BackupType.System || dialogResult.Import_BackUp_Type == BackupType.Disk)
            {
                var ImportInvokeParameter = new ImportBackUpRestoreParameter()
                {
                    BackUp_File_Name = Path.GetFileNameWithoutExtension(FilePath),
                    BackUp_File_Path = FilePath,
                    Backup_Import_Time = File.GetLastWriteTime(FilePath),
                    Backup_Type = dialogResult.Import_BackUp_Type,
                    Backup_Preview_Data = dialogResult.ParseData,
                };

                var TransmitData = new RestorePageParameter();
                TransmitData.InvokeType = SystemRestoreInvokeType.ImportInvoke;
                TransmitData.InvokeParameter = ImportInvokeParameter;
                IsReciveMsg = true;
                Messenger.Default.Send(TransmitData, MsgType.BackupRestoreAllType);
            }
        }
    }
    #endregion

    /// <summary>
    /// 点击回车按钮之后的处理方法
    /// </summary>
    /// <param name="obj"></param>
    public void OnTextEditCompleted(object obj)
    {
        Logger.Info("MainBackupResult TextEditCompletedCommond");
        var SuccessDocumentData = obj as SuccessDocument;
        if (SuccessDocumentData != null)
        {
            // On success the snapshot is retaken, so the next rename compares against the new
            // name. On failure the whole list is rebuilt from the snapshot, which puts the edited
            // cell back to its saved text.
            if (ResetFileArchiveName(SuccessDocumentData))
            {
                initSuccessDocumentDataCollection = BackDiskDataConvertToUnallocatedCollection(BackupTaskSuccessDocuments);
            }
            else
            {
                //修正单元格
                BackupTaskSuccessDocuments = BackDiskDataConvertToAllocatedCollection(initSuccessDocumentDataCollection);
            }
        }
    }

    /// <summary>
    /// 备份任务进入已存在的存档列表
    /// </summary>
    /// <param name="obj"></param>
    private void StarArchiveRestoreCommond(object obj)
    {
        Logger.Info("MainBackupResult StarArchiveRestoreCommond");
        var SuccessDocumentData = obj as SuccessDocument;
        if (SuccessDocumentData != null)
        {
            //如果存档文件不存在就弹出文件丢失的提示
            if (!File.Exists(SuccessDocumentData.FilePath))
            {
                // A missing archive file starts the re-link flow instead of a restore, and the
                // restore page is not opened.
                ChooseArchiveFileForTask(SuccessDocumentData.Archive_Id);
                return;

            }

            RestorePageParameter TransmitData = new RestorePageParameter();
            TransmitData.InvokeType = SystemRestoreInvokeType.BackupArchiveInvoke;

            //设置磁盘恢复界面的模式
            switch (CurrentTaskBackupType)
            {
                // Any other task type leaves CurrentBackupTaskType at its default.
                case BackupType.Files: TransmitData.CurrentBackupTaskType = CanNoneBackupType.Files; break;
                case BackupType.System: TransmitData.CurrentBackupTaskType = CanNoneBackupType.System; break;
                case BackupType.Disk: TransmitData.CurrentBackupTaskType = CanNoneBackupType.DiskPart; break;
            }

            TransmitData.Task_ID = SuccessDocumentData.TaskId;
            TransmitData.Archive_ID = SuccessDocumentData.Archive_Id;
            IsReciveMsg = true;
            Messenger.Default.Send(TransmitData, MsgType.BackupRestoreAllType);
        }
    }

    /// <summary>
    /// 打开备份存档的文件所在的文件目录
    /// </summary>
    /// <param name="obj"></param>
    private void OpenBackupArchiveFileFolderCommond(object obj)
    {
        Logger.Info("MainBackupResult OpenBackupArchiveFileFolderCommond");
        var SuccessDocumentData = obj as SuccessDocument;
        if (SuccessDocumentData != null)
        {

            //如果存档文件不存在就弹出文件丢失的提示
            if (!File.Exists(SuccessDocumentData.FilePath))
            {
                ChooseArchiveFileForTask(SuccessDocumentData.Archive_Id);
                return;
            }

            // Only the folder is opened in Explorer; the file is not selected. A failure to start
            // Explorer is logged and otherwise ignored.
            var filePath = SuccessDocumentData.FilePath;
            //如果文件存在
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    //打开文件包含文件夹的窗口
                    var dirPath = Path.GetDirectoryName(filePath);
                    if (Directory.Exists(dirPath))
                        System.Diagnostics.Process.Start("explorer.exe", @"" + dirPath + @"");
                    else
                        Logger.Error("需要在“文件资源管理器”中显示的目录不存在 " + filePath);
                }
                catch (Exception exp)
                {
                    Logger.Error("使用“文件资源管理器”打开文件项失败，异常：" + exp.Message);
                }
            }
            else
            {
                Logger.Error("需要在“文件资源管理器”中显示的文件不存在 " + filePath);
            }
        }
    }

    /// <summary>
    /// 删除备份存档的命令按钮
    /// </summary>
    /// <param name="obj"></param>
    private void DeleteBackupArchiveDataCommond(object obj)   //删除备份存档列表中的存档
    {
        Logger.Info("MainBackupResult DeleteBackupArchiveDataCommond");
        var SuccessDocumentData = obj as SuccessDocument;
        try
        {
            if (SuccessDocumentData != null)
            {
                if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate("UI_Backup_Archive_Delete_Button"), LanguageManager.Translate("UI_Backup_Archive_Delete_Warning"), LanguageManager.Translate("UI_Customize_Delete"), MessageLevel.Warning))
                {
                    return;
                }

                // Only an item still present in the bound list is deleted. Otherwise only a log
                // line is written, and the disk and database are left alone.
                var xItem = BackupTaskSuccessDocuments.FirstOrDefault(p => p == SuccessDocumentData);
                if (xItem != null)
                {
                    BackupTaskSuccessDocuments.Remove(xItem);
                    // The snapshot is retaken so it no longer holds the removed archive.
                    initSuccessDocumentDataCollection = BackDiskDataConvertToUnallocatedCollection(BackupTaskSuccessDocuments);
                    if (BackupTaskSuccessDocuments.Count() == 0)
                    {
                        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
                    }
                    var xFileArchivePath = SuccessDocumentData.FilePath;
                    // The size is read before the folder is deleted because the delete log needs
                    // it. A missing file logs a size of 0.
                    long xKis = 0;
                    if (File.Exists(xFileArchivePath))
                    {
                        xKis = new FileInfo(xFileArchivePath).Length;
                    }
                    var xFileArchiveDir = Path.GetDirectoryName(xFileArchivePath);
                    // The whole folder holding the archive file is deleted, with everything in it.
                    // A failure here is logged, and the database record is still flagged.
                    if (Directory.Exists(xFileArchiveDir))
                    {
                        try
                        {
                            Directory.Delete(xFileArchiveDir, true);
                        }
                        catch (Exception e)
                        {
                            Logger.Info("备份存档文件夹已不存在，尝试强行删除备份存档所在的文件夹时发生异常：" + e.Message + "|需要删除的存档文件夹路径为:" + xFileArchiveDir);
                        }
                    }
                    // The database record is kept and only flagged as deleted.
                    xItem.IsDeleted = 1;
                    var xIsDeleted = BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(SuccessDocumentData).ConfigureAwait(false).GetAwaiter().GetResult();
                    if (!xIsDeleted)
                    {
                        Logger.Info("危险问题：删除存档的标识符在数据库层删除失败");
                    }
                    // The log write is started but not waited on, and its result and any exception
                    // are not observed here.
                    BackupLogManager.Instance.AddDeleteDocumentSuccessLogAsync(xItem.TaskId, xItem.Archive_Id, xFileArchivePath, xKis).ConfigureAwait(false);
                }
                else
                {
                    Logger.Info(string.Format("删除存档项时亦好像和存档项的更新出现了同步问题, Archive_Id = {0}", SuccessDocumentData.Archive_Id));
                }
            }
        }
        catch (Exception e)
        {
            Logger.Info("删除备份存档时发生异常：" + e.Message);
        }
    }

    /// <summary>
    /// 备份的存档文件丢失，需要重新导入
    /// </summary>
    /// <param name="obj"></param>
    private void BackupArchiveFileErrorImportCommond(object obj)  //重新寻找存档文件命令按钮
    {
        Logger.Info("MainBackupResult BackupArchiveFileErrorImportCommond");
        var SuccessDocumentData = obj as SuccessDocument;
        if (SuccessDocumentData != null)
        {
            ChooseArchiveFileForTask(SuccessDocumentData.Archive_Id);
        }
    }

    /// <summary>
    /// 点击这个图像是否执行当前备份设置任务
    /// </summary>
    private void OpenBackupArchiveFileFolderCommond()
    {
        Logger.Info("MainBackupResult OpenBackupArchiveFileFolderCommond");
        if (CurrentBackupTaskDataModel != null)
        {
            // This overload sends the task to run again through BackupTaskList, and
            // ExecuteRunCurrentBackupTaskCommond binds to it.
            var ExecuteBackupTaskParameter = new BackupSystemParamer();
            ExecuteBackupTaskParameter.InvokeType = BackupSystemInvokeType.ExcuteBackupList;
            ExecuteBackupTaskParameter.Task_ID = CurrentBackupTaskDataModel.TaskId;
            IsReciveMsg = true;
            Messenger.Default.Send(ExecuteBackupTaskParameter, MsgType.BackupTaskList);
        }
        else
        {
            Logger.Info("传入的任务数据模型为null");
        }
    }

    /// <summary>
    /// 返回主页的命令按钮
    /// </summary>
    public void BackToMain()
    {
        //发送一些消息清除缓存的东西
        IsReciveMsg = true;
        Messenger.Default.Send(string.Empty, MsgType.BackMainPage);
    }

    /// <summary>
    /// 查看备份设置信息
    /// </summary>
    public void ShowCurrentTaskResult()
    {
        if (CurrentBackupTaskDataModel == null)
        {
            Logger.Info("查看备份设置时已经导入备份存储记录时，对应的任务信息为null，不合法的参数");
            return;
        }

        var xResult = DialogService.ShowCommonDialog(CurrentBackupTaskDataModel.TaskId, false);
        Logger.Info(string.Format("DialogResult = {0}, CurrentBackupTaskDataModel.TaskId = {1}", xResult.DialogResult, CurrentBackupTaskDataModel.TaskId));
    }
    #region 辅助自定义方法

    /// <summary>
    /// 接收从备份管理页传过来的参数
    /// </summary>
    /// <param name="ArchiveManageInovkeParameter"></param>
    public void HandleArchiveManageInvoke(ArchiveManageInovkeParameter ArchiveManageInovkeParameter)
    {
        Logger.Info(string.Format("ArchiveManageInovkeParameter.PageInovkeType = {0}", ArchiveManageInovkeParameter.PageInovkeType));

        //初始状态变为列表为空
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
        // Both states start empty, so a load that fails to find its task leaves the page in the
        // null state.
        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
        //注册消息接收监听通道
        Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, RetryIgnoreErrorProcess, true);
        // RetryIgnoreErrorProcess is registered on every call, and ImportBackUpFile later swaps it
        // for ImportFileProcess.
        switch (ArchiveManageInovkeParameter.PageInovkeType)
        {
            case ArchiveManageInovkeType.NullValueInovke:
                //不做任何显示或操作
                ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
                break;
            case ArchiveManageInovkeType.RestorePageInovke:
                //从系统还原页调用备份管理页
                LoadBackupTaskForRestore(ArchiveManageInovkeParameter.Task_ID);
                break;
            case ArchiveManageInovkeType.EnterRestorePageBackInovke:
                //从恢复页面正在恢复时弹出确认之后的时候返回的时候
                LoadBackupTaskWithSelectedArchive(ArchiveManageInovkeParameter.Task_ID, ArchiveManageInovkeParameter.Archive_ID);
                break;
            case ArchiveManageInovkeType.NormalProccessInovke:
                //正常备份成功之后通知打开备份结果页
                LoadBackupTaskForManage(ArchiveManageInovkeParameter.Task_ID);
                break;
        }
    }

    /// <summary>
    /// 从任务管理列表页进入备份存档管理页
    /// </summary>
    /// <param name="TaskId"></param>
    public void LoadBackupTaskForRestore(long TaskId)
    {
        var xCurrentBackupTaskDataModel = GetBackupTask(TaskId);//是否为备份任务
        if (xCurrentBackupTaskDataModel == null)
        {
            Logger.Info("通过实体的任务ID未能匹配到备份任务的数据记录");
            //提示没法进入备份记录
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }
        CurrentBackupTaskDataModel = xCurrentBackupTaskDataModel;
        // The name is assigned before the path, and both right after ResetState. These first
        // assignments only record the baselines, while any later assignment is treated as a rename
        // and moves folders.
        BackupTaskNameStr = xCurrentBackupTaskDataModel.TaskName;
        BackupTaskFileSavePath = xCurrentBackupTaskDataModel.FileSavePath;
        CurrentTaskBackupType = xCurrentBackupTaskDataModel.TaskType;


        if (!string.IsNullOrWhiteSpace(xCurrentBackupTaskDataModel.BackupDiskPartData))
        {
            // Null values in the stored JSON leave the matching properties at their defaults.
            var xCurrentTaskBackupContentInfo = JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(xCurrentBackupTaskDataModel.BackupDiskPartData, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            if (xCurrentTaskBackupContentInfo != null)
            {
                UpdateToPartitionEntityDataCollection(xCurrentTaskBackupContentInfo);
                // Partitions are counted over all disks; for example, disks with 3 and 1
                // partitions give 4.
                CurrentBackupPartCount = xCurrentTaskBackupContentInfo.Sum(p => p.Partition_Info.Count);
            }
        }

        //获取存档列表
        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;

        // Passing true disables every archive row on this path.
        BackupTaskSuccessDocuments = LoadSuccessDocuments(TaskId, true);
        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;
            return;
        }
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }

    /// <summary>
    /// 从还原页面结束的时候回到这个页面
    /// </summary>
    /// <param name="TaskId"></param>
    public void LoadBackupTaskForManage(long TaskId)
    {
        var xCurrentBackupTaskDataModel = GetBackupTask(TaskId);
        if (xCurrentBackupTaskDataModel == null)
        {
            Logger.Info("通过实体的任务ID未能匹配到备份任务的数据记录");
            //提示没法进入备份记录
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }
        CurrentBackupTaskDataModel = xCurrentBackupTaskDataModel;
        BackupTaskNameStr = xCurrentBackupTaskDataModel.TaskName;
        BackupTaskFileSavePath = xCurrentBackupTaskDataModel.FileSavePath;
        CurrentTaskBackupType = xCurrentBackupTaskDataModel.TaskType;

        if (!string.IsNullOrWhiteSpace(xCurrentBackupTaskDataModel.BackupDiskPartData))
        {
            var xCurrentTaskBackupContentInfo = JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(xCurrentBackupTaskDataModel.BackupDiskPartData, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            if (xCurrentTaskBackupContentInfo != null)
            {
                UpdateToPartitionEntityDataCollection(xCurrentTaskBackupContentInfo);
                CurrentBackupPartCount = xCurrentTaskBackupContentInfo.Sum(p => p.Partition_Info.Count);
            }
        }

        //获取存档列表
        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;
        // Passing false disables only the rows whose file is missing.
        BackupTaskSuccessDocuments = LoadSuccessDocuments(TaskId, false);
        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;
            return;
        }
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }

    /// <summary>
    /// 从正常备份过程结束通知重新打开备份存档结果整列表
    /// </summary>
    /// <param name="TaskId"></param>
    /// <param name="Archive_ID"></param>
    public void LoadBackupTaskWithSelectedArchive(long TaskId, long Archive_ID)
    {
        var xCurrentBackupTaskDataModel = GetBackupTask(TaskId);
        if (xCurrentBackupTaskDataModel == null)
        {
            Logger.Info("通过实体的任务ID未能匹配到备份任务的数据记录");
            //提示没法进入备份记录
            ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
            return;
        }
        CurrentBackupTaskDataModel = xCurrentBackupTaskDataModel;
        BackupTaskNameStr = xCurrentBackupTaskDataModel.TaskName;
        BackupTaskFileSavePath = xCurrentBackupTaskDataModel.FileSavePath;
        CurrentTaskBackupType = xCurrentBackupTaskDataModel.TaskType;
        if (!string.IsNullOrWhiteSpace(xCurrentBackupTaskDataModel.BackupDiskPartData))
        {
            var xCurrentTaskBackupContentInfo = JsonConvert.DeserializeObject<List<BackupContentDiskInfo>>(xCurrentBackupTaskDataModel.BackupDiskPartData, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            if (xCurrentTaskBackupContentInfo != null)
            {
                UpdateToPartitionEntityDataCollection(xCurrentTaskBackupContentInfo);
                CurrentBackupPartCount = xCurrentTaskBackupContentInfo.Sum(p => p.Partition_Info.Count);
            }
        }

        //获取存档列表
        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NormalArchiveManage;
        BackupTaskSuccessDocuments = LoadSuccessDocuments(TaskId, false);
        if (BackupTaskSuccessDocuments.Count() > 0)
        {
            // The archive is read from the database and then matched by id in the freshly loaded
            // list, and that row is disabled as well.
            var xfirstItem = GetSuccessDocument(Archive_ID);
            if (xfirstItem != null)
            {
                var xfirstItem2 = BackupTaskSuccessDocuments.FirstOrDefault(p => p.Archive_Id == xfirstItem.Archive_Id);

                if (xfirstItem2 != null)
                {
                    xfirstItem2.IsEnabled = false;
                }
            }
            NormalArchiveManageStateType = ArchiveListState.NormalArchiveList;
            return;
        }
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
    }

    /// <summary>
    /// 当备份丢失之后重新导入
    /// </summary>
    /// <param name="Archive_Id"></param>
    public void ChooseArchiveFileForTask(long Archive_Id)
    {
        Logger.Info("用户直接点击的文件丢失的备份存档的重新导入");
        if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate("UI_Backup_Archive_Error_Import_Button"), LanguageManager.Translate("UI_Backup_Archive_Error_Warning"), LanguageManager.Translate("UI_Customize_Modify"), MessageLevel.Warning))
        {
            return;
        }

        //单独选择备份文件
        var FilePath = string.Empty;
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);     //默认桌面
            dialog.Multiselect = false;     //只能选择一个文件
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Filter = StringHelper.UI_Backup_Import_Filter; //设置过滤器

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                FilePath = dialog.FileName;
            }
            else
            {
                FilePath = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(FilePath))
        {
            return;
        }

        // Windows paths are limited to 260 characters including the terminator, so 260 or more is
        // refused before the file is handed on.
        if (FilePath.Length >= 260)
        {
            //提示选择的路径过长
            DialogService.StartAsyncDialog(LanguageManager.Translate("UI_Customize_Tips"), LanguageManager.Translate("NR_Backup_Cannot_Restore_TooLongPath"), null, MessageLevel.Warning);
            return;
        }

        //重新导入存档文件
        CurrentSelectedArchiveId = Archive_Id;
        // The id and path are kept in static fields because the result arrives later through the
        // messenger, and ReplaceArchiveFilePath reads them there.
        BackupArchiveFileErrorImportFilePath = FilePath;
        TransmitPreviewArchiveFileRequstInfo(FilePath);
    }

    public void ResetState()
    {
        Logger.Info("MainBackupResult ClearResources");
        // From here until the next OnLoaded, replies on the channel are ignored.
        IsReciveMsg = true;
        beforeChangedBackupTaskNameStr = string.Empty;
        NotReallyChangeTaskNameStr = true;
        beforeChangedBackupTaskFileSavePath = string.Empty;
        NotReallyChangeTaskFileSavePath = true;
        NotReallyHandlChangedTaskSuccessDocumentsText = true;
        initSuccessDocumentDataCollection = new List<SuccessDocument>();
        CurrentSelectedArchiveId = -1;
        BackupArchiveFileErrorImportFilePath = string.Empty;
        CurrentBackupTaskDataModel = null;

        ArchiveManageInvokeType = BackupArchiveManageInvokeType.NullStateImport;
        NormalArchiveManageStateType = ArchiveListState.ArchiveListIsNull;
        // Assigning through the setter while the flag is set only records an empty baseline and
        // clears the flag. The flag is therefore set again on the next line, so the next load
        // records fresh baselines.
        BackupTaskNameStr = string.Empty;
        NotReallyChangeTaskNameStr = true;
        // As above, the path setter clears its flag, so the flag is set again for the next load.
        BackupTaskFileSavePath = string.Empty;
        NotReallyChangeTaskFileSavePath = true;
        // The first assignment after the flag is set takes an empty snapshot and clears the flag,
        // so it is set again below.
        BackupTaskSuccessDocuments = new ObservableCollection<SuccessDocument>();
        NotReallyHandlChangedTaskSuccessDocumentsText = true;
        CurrentTaskBackupContentInfo = new List<BackupContentDiskInfo>();
        CurrentBackupPartCount = 0;
        Logger.Info("MainBackupResult ClearResources Finished");
    }
    #endregion

    #region 数据处理辅助类
    /// <summary>
    /// 获取特定任务下的存档列表
    /// </summary>
    /// <param name="TaskId"></param>
    /// <param name="NotSpecifiedFlag">为true时禁用全部存档，否则只禁用文件不存在的存档</param>
    /// <returns></returns>
    public ObservableCollection<SuccessDocument> LoadSuccessDocuments(long TaskId, bool NotSpecifiedFlag)
    {
        var xSuccessDocumentDataCollection = new ObservableCollection<SuccessDocument>(BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(TaskId).ConfigureAwait(false).GetAwaiter().GetResult());

        foreach (var x in xSuccessDocumentDataCollection)
        {
            if (NotSpecifiedFlag)
            {
                x.IsEnabled = false;
            }
            else
            {
                //判断当前的备份存档文件是否有效以禁用部分UI元素
                if (!File.Exists(x.FilePath))
                {
                    x.IsEnabled = false;
                }
            }
        }
        return xSuccessDocumentDataCollection;
    }

    /// <summary>
    /// 把存档数据模型转为非数据库绑定映射的类型
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private List<SuccessDocument> BackDiskDataConvertToUnallocatedCollection(ObservableCollection<SuccessDocument> a)
    {
        // Each item is copied, so edits to the bound items never reach the snapshot.
        var xOriginalReferenceCollection = new List<SuccessDocument>();
        foreach (var x in a)
        {
            xOriginalReferenceCollection.Add(x.DeepCopyAsUnallocated());
        }
        return xOriginalReferenceCollection;
    }

    /// <summary>
    /// 把存档数据模型重新转为非数据库绑定映射的类型
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private ObservableCollection<SuccessDocument> BackDiskDataConvertToAllocatedCollection(List<SuccessDocument> a)
    {
        // Items are copied again on the way back, so the snapshot stays separate from the new
        // bound list.
        var xNewestReferenceCollection = new ObservableCollection<SuccessDocument>();
        foreach (var x in a)
        {
            xNewestReferenceCollection.Add(x.DeepCopyAsUnallocated());
        }
        return xNewestReferenceCollection;
    }

    /// <summary>
    /// 返回指定存档ID在数据库中的实体
    /// </summary>
    /// <param name="ArchiveId"></param>
    /// <returns></returns>
    public SuccessDocument GetSuccessDocument(long ArchiveId)
    {
        var xType = BackupDataAccessHelper.Instance.GetSpecifiedSuccessDocumentsByDocumentIdAsync(ArchiveId).ConfigureAwait(false).GetAwaiter().GetResult();
        return xType;
    }

    /// <summary>
    /// 返回指定任务ID在数据库中的实体
    /// </summary>
    /// <param name="TaskId"></param>
    /// <returns></returns>
    public BackupTask GetBackupTask(long TaskId)
    {
        // Callers treat a null result as an unknown task id.
        var xType = BackupDataAccessHelper.Instance.GetBackupTaskAsync(TaskId).ConfigureAwait(false).GetAwaiter().GetResult();
        return xType;
    }

    #endregion

    #region 导入存档文件 

    /// <summary>
    /// 引擎返回预览结果后替换存档文件路径
    /// </summary>
    public void ReplaceArchiveFilePath(string FilePath, bool status)
    {
        try
        {
            if (status)
            {
                // The FilePath argument holds the Backup_guid from the engine reply. The picked
                // file is linked only to the archive chosen in ChooseArchiveFileForTask, matched
                // by id, and only when that archive's BackupGuid equals the returned GUID.
                var xItem = BackupTaskSuccessDocuments.FirstOrDefault(p => p.Archive_Id == CurrentSelectedArchiveId);
                if (xItem != null && xItem.BackupGuid == FilePath)
                {
                    Logger.Info("匹配到当前的Guid处理项");

                    // The path comes from the static field set when the file was picked, not from
                    // the reply.
                    xItem.FilePath = BackupArchiveFileErrorImportFilePath;
                    xItem.IsEnabled = true;

                    // The snapshot is retaken so a later rename starts from the re-linked path.
                    initSuccessDocumentDataCollection = BackDiskDataConvertToUnallocatedCollection(BackupTaskSuccessDocuments);
                    //更新数据库中的相关记录记录
                    //状态设置为成功
                    if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(xItem).ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        Logger.Info("保存指定备份存档文件数据库记录失败");
                    }

                    // This dialog is shown once the GUID matched, whether or not the database
                    // update above succeeded.
                    DialogService.StartAsyncDialog(LanguageManager.Translate("NR_Backup_Archive_Replace_Succeeded"), LanguageManager.Translate("UI_Customize_Tips"), string.Empty, MessageLevel.Success);
                }
                else
                {
                    Logger.Info("没有匹配到当前的Guid处理项 Guid = " + FilePath);
                    DialogService.StartAsyncDialog(LanguageManager.Translate("NR_Backup_Archive_Replace_Failed"), LanguageManager.Translate("UI_Customize_Tips"), string.Empty, MessageLevel.Error);
                }
            }
            else
            {
                Logger.Info("存档文件重新还原文件逻辑执行失败");
                DialogService.StartAsyncDialog(LanguageManager.Translate("NR_Backup_Archive_Replace_Failed"), LanguageManager.Translate("UI_Customize_Tips"), string.Empty, MessageLevel.Error);

            }
        }
        catch (Exception exp)
        {
            Logger.Info("重新还原存档文件逻辑发生异常:" + exp.Message);
            DialogService.StartAsyncDialog(LanguageManager.Translate("NR_Backup_Archive_Replace_Failed"), LanguageManager.Translate("UI_Customize_Tips"), string.Empty, MessageLevel.Error);
        }
    }

    /// <summary>
    /// 修改存档名称后移动存档文件并更新数据库
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private bool ResetFileArchiveName(SuccessDocument a)
    {

        string Oldpath = string.Empty, Newpath = string.Empty;
        string Oldfile = string.Empty, Newfile = string.Empty;
        bool IsMkDir = false;
        bool IsRename = false;

        try
        {
            //获取原有文件路径
            var xEntity = initSuccessDocumentDataCollection.FirstOrDefault(p => p.Archive_Id == a.Archive_Id);
            // The old path comes from the snapshot because the bound item already carries the
            // edited path. An archive missing from the snapshot is refused.
            if (xEntity == null)
            {
                Logger.Info("当前变化的内容和初始化状态加载的列表内容比对发现，这一行的内容在初始状态下不存在");
                return false;
            }

            //当前的父级文件夹 加 存档文件名称
            Oldpath = Path.GetDirectoryName(xEntity.FilePath);
            Oldfile = xEntity.FilePath;
            Logger.Info("MainBackupResult Oldfile = " + Oldfile);

            // If the old file is gone, only the database record is updated and nothing on disk is
            // moved.
            if (File.Exists(xEntity.FilePath))
            {
                //计算新的文件路径
                Newpath = Path.GetDirectoryName(a.FilePath);
                Newfile = a.FilePath;
                Logger.Info("TextEditCompletedCommond newpath = " + Newfile);

                // When the folder name changed, the folder is moved first and the file is then
                // renamed inside it. For example, old D:\B\T\A1\A1.img and new D:\B\T\A2\A2.img:
                // A1 moves to A2, the file then sits at D:\B\T\A2\A1.img, and it is renamed to
                // A2.img.
                if (Oldpath != Newpath)
                {
                    Directory.Move(Oldpath, Newpath);
                    // IsMkDir and IsRename record which steps are done, so a rollback undoes only
                    // those.
                    IsMkDir = true;
                }
                // Every occurrence of Oldpath in Oldfile is swapped for Newpath, which gives where
                // the file is after the folder move.
                var xXOldfile = Oldfile.Replace(Oldpath, Newpath);

                Logger.Info("最终的旧文件名 = " + xXOldfile);

                File.Move(xXOldfile, Newfile);
                IsRename = true;

                //数据库层次更正这一项内容是否可以操作
                if (BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(a).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    return true;
                }
                Logger.Info("备份存档的重命名操作不合法，更新数据库失败");

                // The undo runs in reverse. The folder goes back first, so the renamed file is at
                // Newfile with Newpath swapped for Oldpath, and it is then renamed to Oldfile.
                if (IsMkDir)
                {
                    Directory.Move(Newpath, Oldpath);
                }
                File.Move(Newfile.Replace(Newpath, Oldpath), Oldfile);

                return false;
            }

            if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(a).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                Logger.Info("备份存档的重命名操作不合法，更新数据库失败");
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.Info("备份存档的重命名操作不合法" + ex.Message);
            // Errors while undoing are swallowed, and the rename is reported as failed either way.
            try
            {

                if (IsMkDir && !string.IsNullOrEmpty(Oldpath) && !string.IsNullOrEmpty(Newpath))
                {
                    Logger.Info("赋值给静态目录名");
                    Directory.Move(Newpath, Oldpath);
                }

                if (IsRename && !string.IsNullOrEmpty(Oldfile) && !string.IsNullOrEmpty(Newfile))
                {
                    Logger.Info("赋值给静态文件名");
                    File.Move(Newfile.Replace(Newpath, Oldpath), Oldfile);
                }
            }
            catch (Exception)
            {
                Logger.Info("写一个不能失败的方法失败了");
            }

            return false;
        }
    }

    /// <summary>
    /// 获取磁盘空间最大的盘符作为存储目标盘
    /// </summary>
    /// <returns></returns>
    private string GetDefaultDiskByMaxStorageSpace()
    {
        var DiskInfo = PipeClient.GetInstance().CloneDisks();
        var xInitDiskName = string.Empty;
        if (DiskInfo != null && CollectionHelpers.HasItems(DiskInfo))
        {
            long tmpFree = 0;
            //get the most free partition
            foreach (var item in DiskInfo)
            {
                foreach (var par in item.Partitions)
                {
                    // Partitions without a mount point, and the one equal to
                    // TDK_Backup_System_Local_Disk, are never chosen.
                    if (string.IsNullOrEmpty(par.Mount_point) || par.Mount_point == StringHelper.TDK_Backup_System_Local_Disk)
                    {
                        continue;
                    }
                    var tmpSize = (long)(par.Total_size - par.Used_size);
                    // The comparison is strictly greater, so on a tie the first partition found
                    // wins. For example, 50 GB free on D: and 80 GB on E: gives E:. An empty
                    // string is returned when no partition qualifies.
                    if (tmpSize > tmpFree)
                    {
                        tmpFree = tmpSize;
                        xInitDiskName = par.Mount_point;
                    }
                }
            }
        }
        return xInitDiskName;
    }

    /// <summary>
    /// 数据模型修改为占用比较多字段的模型
    /// </summary>
    /// <param name="CurrentTaskBackupContentInfo"></param>
    private void UpdateToPartitionEntityDataCollection(List<BackupContentDiskInfo> CurrentTaskBackupContentInfo)
    {
        List<DiskInfo> xAllRealAttatcedDisks = PipeClient.GetInstance().CloneDisks();
        if (xAllRealAttatcedDisks != null)
        {
            foreach (var x in CurrentTaskBackupContentInfo)
            {
                // Disks are matched by device id and partitions by mount point against the
                // live scan. Entries with no live match keep their stored values.
                var xInfo = xAllRealAttatcedDisks.FirstOrDefault(p => p.Device_id == x.Device_ID);

                //只用实时的来计算
                if (xInfo != null)
                {
                    foreach (var y in x.Partition_Info)
                    {
                        var xInfo2 = xInfo.Partitions?.FirstOrDefault(p => p.Mount_point == y.Mount_Point);

                        if (xInfo2 != null)
                        {
                            y.Used_Size = xInfo2.Used_size;
                            y.Name = xInfo2.Name;
                            y.Mount_Point = xInfo2.Mount_point;
                        }
                    }
                }
            }
        }
        // The passed list is changed in place and then bound. If the scan returns null, the list
        // is bound unchanged.
        this.CurrentTaskBackupContentInfo = CurrentTaskBackupContentInfo;
    }
    #endregion

    #region 检查目标磁盘是否存在已存在相同名称备份

    /// <summary>
    /// 检查修改备份任务名称之后新的保存路径是否可用
    /// </summary>
    /// <param name="TaskName">新的备份任务名称</param>
    /// <param name="TargetPath">新的备份任务保存路径</param>
    /// <returns></returns>
    public bool ValidateTaskPathChange(string TaskName, out string TargetPath)
    {
        TargetPath = string.Empty;
        try
        {
            if (!FileNameValidator.IsValidFileName(TaskName))
            {
                return false;
            }

            // Both baselines come from the first assignments in the property setters. Without them
            // no new path can be derived, so the rename is refused.
            if (string.IsNullOrEmpty(beforeChangedBackupTaskFileSavePath) || string.IsNullOrEmpty(beforeChangedBackupTaskNameStr))
            {
                Logger.Info("修改备份任务名称时原始数据为空，任务名称 = " + beforeChangedBackupTaskNameStr + "，保存路径 = " + beforeChangedBackupTaskFileSavePath);
                return false;
            }

            // The new path is derived from the baseline path, the baseline name and the new name.
            // An empty result is refused.
            TargetPath = FileNameValidator.ReplaceLast(beforeChangedBackupTaskFileSavePath, beforeChangedBackupTaskNameStr, TaskName);
            if (string.IsNullOrEmpty(TargetPath))
            {
                Logger.Info("计算新的备份任务保存路径失败");
                return false;
            }

            Logger.Info("新的备份任务保存路径 = " + TargetPath);
            // An existing target is refused because Directory.Move cannot move onto an existing
            // directory.
            if (Directory.Exists(TargetPath))
            {
                Logger.Info("新的备份任务保存路径已存在");
                return false;
            }

            if (TargetPath.Length >= 260)
            {
                Logger.Info("新的备份任务保存路径过长");
                return false;
            }

            foreach (var x in BackupTaskSuccessDocuments)
            {
                var xFilePath = x.FilePath;
                if (string.IsNullOrEmpty(xFilePath))
                {
                    continue;
                }

                // Archive paths are matched by substring, and every occurrence of the old save
                // path is replaced. Each affected archive's new folder must not already exist, and
                // its new file path must stay under 260 characters.
                if (xFilePath.Contains(beforeChangedBackupTaskFileSavePath))
                {
                    var xNewFilePath = xFilePath.Replace(beforeChangedBackupTaskFileSavePath, TargetPath);
                    var xNewDir = Path.GetDirectoryName(xNewFilePath);
                    if (Directory.Exists(xNewDir))
                    {
                        Logger.Info("存档文件的新目录已存在 " + xNewDir);
                        return false;
                    }
                    if (xNewFilePath.Length >= 260)
                    {
                        Logger.Info("新的备份任务保存路径过长");
                        return false;
                    }
                    continue;
                }
                // An archive outside the save path does not block the rename; it is only logged.
                Logger.Info(string.Format("存档文件路径不在备份任务保存路径下, Archive_Id = {0}", x.Archive_Id));
            }
            return true;
        }
        catch (Exception exp)
        {
            Logger.Info("检查备份任务名称修改时发生异常：" + exp.Message);
            return false;
        }
    }

    #endregion

    #region 更改备份文件存储位置

    /// <summary>
    /// 把备份任务的保存目录移动到新的路径并更新数据库
    /// </summary>
    /// <param name="NewPath"></param>
    /// <returns></returns>
    public bool ApplyBackupTaskPathChange(string NewPath)
    {
        bool IsMoved = false;
        try
        {
            // When the old folder exists, it is moved before the database write. When it does not
            // exist, only the task record is updated.
            if (Directory.Exists(beforeChangedBackupTaskFileSavePath))
            {
                Logger.Info("备份任务保存目录存在，原路径 = " + beforeChangedBackupTaskFileSavePath + "，新路径 = " + NewPath);
                if (CurrentBackupTaskDataModel == null)
                {
                    Logger.Info("当前备份任务数据模型为null");
                    return false;
                }

                Directory.Move(beforeChangedBackupTaskFileSavePath, NewPath);
                IsMoved = true;
                Logger.Info("备份任务目录已移动到 " + NewPath);

                // A new record is built instead of editing CurrentBackupTaskDataModel, so the
                // in-memory task changes only after the database accepts it. TaskName is read from
                // BackupTaskNameStr, which the name setter has already set to the new name.
                var xTask = new BackupTask()
                {
                    TaskId = CurrentBackupTaskDataModel.TaskId,
                    TaskName = BackupTaskNameStr,
                    TaskType = CurrentBackupTaskDataModel.TaskType,
                    TaskStatus = CurrentBackupTaskDataModel.TaskStatus,
                    FileSavePath = NewPath,
                    LastSuccessTime = CurrentBackupTaskDataModel.LastSuccessTime,
                    BackupDiskPartData = CurrentBackupTaskDataModel.BackupDiskPartData,
                    IsDeleted = CurrentBackupTaskDataModel.IsDeleted,
                };
                if (!BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(xTask).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info("更新备份任务数据库记录失败");
                    // A rejected database write moves the folder back to its old path.
                    Directory.Move(NewPath, beforeChangedBackupTaskFileSavePath);
                    return false;
                }

                CurrentBackupTaskDataModel.TaskName = BackupTaskNameStr;
                CurrentBackupTaskDataModel.FileSavePath = NewPath;
                try
                {
                    // Each archive path is written on its own, and a rejected write restores only
                    // that item's path in memory. An exception ends the loop, leaves the archives
                    // not yet reached on their old paths, and does not make the method fail.
                    foreach (var x in BackupTaskSuccessDocuments)
                    {
                        var xOldFilePath = x.FilePath;
                        if (xOldFilePath.Contains(beforeChangedBackupTaskFileSavePath))
                        {
                            x.FilePath = xOldFilePath.Replace(beforeChangedBackupTaskFileSavePath, NewPath);
                            if (!BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(x).ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                x.FilePath = xOldFilePath;
                                Logger.Info(string.Format("更新存档文件路径失败, Archive_Id = {0}", x.Archive_Id));
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    Logger.Info("更新存档文件路径时发生异常：" + exp.Message);
                }
                // The snapshot is retaken so later archive renames start from the moved paths.
                initSuccessDocumentDataCollection = BackDiskDataConvertToUnallocatedCollection(BackupTaskSuccessDocuments);
            }
            else
            {
                Logger.Info("备份任务保存目录不存在，原路径 = " + beforeChangedBackupTaskFileSavePath + "，新路径 = " + NewPath);
                if (CurrentBackupTaskDataModel == null)
                {
                    Logger.Info("当前备份任务数据模型为null");
                    return false;
                }

                var xTask = new BackupTask()
                {
                    TaskId = CurrentBackupTaskDataModel.TaskId,
                    TaskName = BackupTaskNameStr,
                    TaskType = CurrentBackupTaskDataModel.TaskType,
                    TaskStatus = CurrentBackupTaskDataModel.TaskStatus,
                    FileSavePath = NewPath,
                    LastSuccessTime = CurrentBackupTaskDataModel.LastSuccessTime,
                    BackupDiskPartData = CurrentBackupTaskDataModel.BackupDiskPartData,
                    IsDeleted = CurrentBackupTaskDataModel.IsDeleted,
                };
                if (!BackupDataAccessHelper.Instance.UpdateBackupTaskAsync(xTask).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    Logger.Info("更新备份任务数据库记录失败");
                    return false;
                }
                CurrentBackupTaskDataModel.TaskName = BackupTaskNameStr;
                CurrentBackupTaskDataModel.FileSavePath = NewPath;
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.Info("修改备份任务保存路径时发生异常：" + ex.Message);
            try
            {
                // Only a move that completed is undone, and errors while undoing are ignored.
                if (IsMoved)
                {
                    Logger.Info("赋值给静态目录名");
                    Directory.Move(NewPath, beforeChangedBackupTaskFileSavePath);
                }
            }
            catch
            {
            }
            return false;
        }
    }

    #endregion

    #region 和引擎进行存档操作的命令处理

    /// <summary>
    /// 发送指定存档文件的预览请求
    /// </summary>
    /// <param name="FilePath"></param>
    private void TransmitPreviewArchiveFileRequstInfo(string FilePath)
    {
        //发送的数据
        var xSendData = new BackupFileTypePreviewSendInfo()
        {
            Backup_file_path = FilePath,
        };
        // Data_size counts bytes of this JSON in the system default encoding, not characters.
        var JsonStr = SerializableHelper.SerializeJsonCaseName(xSendData);
        // Request_cmd 20 is the value CommunicationInfoProcess checks for the preview reply.
        var info = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
        {
            Request_cmd = 20,
            Control_cmd = ControlCommand.StartPreviewBackupFile,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
            Data_size = System.Text.Encoding.Default.GetByteCount(JsonStr),
            Data = xSendData,
        };

        Task.Run(() => SharedMemoryPipeClient.GetInstance().SendSucceeded(info));
        // A finished reply stops this timer in CommunicationInfoProcess, whatever its error code.
        StartTimer(10 * 1000);
    }

    /// <summary>
    /// 其它模块消息接收
    /// </summary>
    /// <param name="a"></param>
    private void CommunicationInfoProcess(BaseLibCommunicationInfo<string> a)
    {
        if (IsReciveMsg)
        {
            Logger.Info("当前页面不接收该消息");
            return;
        }
        try
        {
            // Only request 20, the archive preview, is handled, and only once its phase is Finish;
            // earlier phases are dropped.
            if (20 == a.Request_cmd)
            {
                //判断任务是不是完成了
                if (a.Status != ExecutionStage.Finish)
                {
                    return;
                }

                if (a.Error_code == 0)
                {
                    var xBackupFileTypePreviewReceiveInfo = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(a.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                    // The timer stops for every finished reply with error code 0, before its
                    // content is checked.
                    StopTimer();
                    if (xBackupFileTypePreviewReceiveInfo != null)
                    {
                        //判断类型
                        switch (xBackupFileTypePreviewReceiveInfo.Backup_type)
                        {
                            // Disk and system backups can be linked. A file backup or an unknown
                            // type counts as a failure.
                            case BackupType.Disk:
                                ReplaceArchiveFilePath(xBackupFileTypePreviewReceiveInfo.Backup_guid, true);
                                break;
                            case BackupType.Files:
                                Logger.Info("选择的文件恢复类型错误");
                                ReplaceArchiveFilePath(string.Empty, false);
                                break;
                            case BackupType.System:
                                ReplaceArchiveFilePath(xBackupFileTypePreviewReceiveInfo.Backup_guid, true);
                                break;
                            default:
                                Logger.Info(string.Format("文件预览文件与当前备份任务类型错误，需要还原的备份存档文件类型 = {0}，当前备份存档任务的类型 = None", xBackupFileTypePreviewReceiveInfo.Backup_type));
                                ReplaceArchiveFilePath(string.Empty, false);
                                break;
                        }
                    }
                    else
                    {
                        Logger.Info("没有解析到引擎返回的备份文件的数据实体");
                        ReplaceArchiveFilePath(string.Empty, false);
                    }
                }
                else
                {
                    Logger.Info("预览备份文件的操作不成功");
                    //通知信道关闭
                    StopTimer();

                    ReplaceArchiveFilePath(string.Empty, false);
                }
            }
        }
        catch (Exception)
        {
            // Exceptions are only logged, and no failure dialog is shown for them.
            Logger.Error("处理错误还原备份存档内容时出现异常");
        }
    }

    /// <summary>
    /// Both handlers forward to the same processing; which one is registered depends on how the
    /// page was entered.
    /// </summary>
    private void ImportFileProcess(BaseLibCommunicationInfo<string> a)
    {
        CommunicationInfoProcess(a);
    }

    private void RetryIgnoreErrorProcess(BaseLibCommunicationInfo<string> a)
    {
        CommunicationInfoProcess(a);
    }
    #endregion

}
