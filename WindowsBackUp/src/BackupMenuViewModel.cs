using System;
using System.IO;
using System.Windows.Forms;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Views;

public sealed class BackupMenuViewModel : DiskViewModel
{
    /// <summary>
    /// Each read builds a new command, so these getters keep no state.
    /// </summary>
    public DelegateCommand<object> ExcuteCreateBackupTask
    {
        get
        {
            return new DelegateCommand<object>(this.ExcuteCreateBackupTaskCommand);
        }
    }

    public DelegateCommand ExcuteImportRestore
    {
        get
        {
            return new DelegateCommand(this.ImportCustomerBackup);
        }
    }

    public DelegateCommand ExcuteRestoreBackup
    {
        get
        {
            return new DelegateCommand(this.ExcuteRestoreBackupCommand);
        }
    }

    public DelegateCommand ExcuteDocumentManager
    {
        get
        {
            return new DelegateCommand(this.ExcuteDocumentManagerCommand);
        }
    }

    public DelegateCommand ExcuteMakeRescueUSB
    {
        get
        {
            return new DelegateCommand(this.ExcuteMakeRescueUSBCommand);
        }
    }

    private void ExcuteCreateBackupTaskCommand(object tag)
    {
        BackupReports.ReportStatusText(string.Format("{0}", tag));

        var item = string.Empty;
        // Tags are compared as formatted text, so a null tag becomes an empty string and matches
        // neither button; item then stays empty and is still sent.
        if (string.Format("{0}", tag) == "GoldAptBtn")
        {
            item = nameof(MsgType.CreateBackup);
        }

        if (string.Format("{0}", tag) == "PEBurpBtn")
        {
            item = nameof(MsgType.MakeRescueUSBPage);
        }

        // Both buttons use the CreateBackup token; the payload names which page to open.
        Messenger.Default.Send<string>(item, MsgType.CreateBackup);
    }

    private void ImportCustomerBackup()
    {
        Logger.Info("点击了导入备份");

        AppInfo.SendReport(TrackingEvent.BackupMenu, PageEvent.ImportBackup, UserBehavioral.点击.ToString());

        BackupReports.ReportStatusText(string.Format("{0}", NavigationTarget.Import_Restore));

        string file = string.Empty;

        using (var iOpenFileDialog = new OpenFileDialog())
        {
            iOpenFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            iOpenFileDialog.Multiselect = false;

            iOpenFileDialog.CheckFileExists = true;

            iOpenFileDialog.CheckPathExists = true;

            // The text before the bar is the label, and the part after it limits the list to the
            // backup extension.
            iOpenFileDialog.Filter = $"{"BackUp File"}(*{ WindowsBackUp.Models.Common.Constant.BackupExtensionStr})|*{ WindowsBackUp.Models.Common.Constant.BackupExtensionStr}";

            // Cancelling leaves file empty, which the check below turns into a silent return.
            if (iOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                file = iOpenFileDialog.FileName;
            }
            else
            {
                file = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(file) == true)
        {
            return;
        }

        // Paths of 260 characters or more, the classic Windows path limit, are refused with a
        // message before the file is parsed.
        if (file.Length >= 260)
        {
            DialogService.StartAsyncDialog(LanguageManager.Translate("MaxFileNameSize"), LanguageManager.Translate("MessageUpdateTitle"), null, MessageLevel.One);
            return;
        }

        // 统计
        AppInfo.SendReport(TrackingEvent.BackupMenu, PageEvent.ImportExport, UserBehavioral.点击.ToString());

        CustomDialogResult temp = DialogService.ShowCustomDialog(file, false);

        if (temp.DialogResult)
        {
            // Only System and Disk backups go on to restore. Any other type, or a declined dialog,
            // ends here without navigating.
            if (temp.Import_BackUp_Type == BackupType.System || temp.Import_BackUp_Type == BackupType.Disk)
            {
                // The import time is the file's last write time, not the time of this import.
                var iBackupRestoreData = new ImportBackUpRestoreParameter()
                {
                    BackUp_File_Name = Path.GetFileNameWithoutExtension(file),
                    BackUp_File_Path = file,
                    Backup_Import_Time = System.IO.File.GetLastWriteTime(file),
                    Backup_Type = temp.Import_BackUp_Type,
                    Backup_Preview_Data = temp.ParseData
                };

                // 创建消息
                var jsonMsg = new RestorePageParameter();
                jsonMsg.InvokeType = SystemRestoreInvokeType.ImportInvoke;
                jsonMsg.InvokeParameter = iBackupRestoreData;

                Messenger.Default.Send<RestorePageParameter>(jsonMsg, MsgType.BackupRestoreAllType);

                Messenger.Default.Send<string>(string.Empty, MsgType.BackupTaskList);
            }
        }
    }

    private void ExcuteRestoreBackupCommand()
    {
        BackupReports.ReportStatusText(string.Format("{0}", NavigationTarget.Restore_Content));

        // 创建消息
        var jsonMsg = new RestorePageParameter();
        // InvokeParameter is left unset for this invoke type.
        jsonMsg.InvokeType = SystemRestoreInvokeType.NullValueInvoke;

        Messenger.Default.Send<RestorePageParameter>(jsonMsg, MsgType.BackupRestoreAllType);
    }

    private void ExcuteDocumentManagerCommand()
    {
        BackupReports.ReportStatusText(string.Format("{0}", NavigationTarget.Manage_Content));
        // 创建消息
        ArchiveManageInovkeParameter iArchiveManageParameter = new ArchiveManageInovkeParameter();
        iArchiveManageParameter.PageInovkeType = ArchiveManageInovkeType.NullValueInovke;
        Messenger.Default.Send<ArchiveManageInovkeParameter>(iArchiveManageParameter, MsgType.BackupArchiveManage);
    }

    private void ExcuteMakeRescueUSBCommand()
    {
        BackupReports.ReportStatusText(string.Format("{0}", NavigationTarget.PEBurp));

        AppInfo.SendReport(TrackingEvent.RescueMedia, PageEvent.PEBURP, UserBehavioral.点击.ToString());

        Messenger.Default.Send<string>(
            string.Empty,
            MsgType.MakeRescueUSBPage
        );
    }
}
