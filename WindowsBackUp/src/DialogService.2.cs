using System;
using System.Windows;
using System.Windows.Media;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// Shows modal windows owned by the main window. Most methods send MsgType.BackGray true before
/// showing and false after it closes, so the main window is dimmed only while a dialog is open.
/// </summary>
public static class DialogService
{
    /// <summary>
    /// Only ShowCustomDialog sets this; it is true only while that method's window is open.
    /// </summary>
    public static bool BackGrayActive;

    private static RegisterPromptWindow _promptWindow;

    /// <summary>
    /// Stops ShowSingleInstanceDialog from opening twice. A call made while the prompt is open
    /// returns true without showing a second window.
    /// </summary>
    private static bool DialogIsShowLoad;

    public static void ShowMainDialog()
    {
        try
        {
            var dialog = new AboutWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            // ShowDialog blocks until the window closes. Its result is not used, and any exception
            // is swallowed.
            var dialogResult = dialog.ShowDialog();
        }
        catch
        {
        }
    }

    /// <summary>
    /// 显示msgbox
    /// </summary>
    public static bool ShowSyncBoolDialog(string content, string title, string rightBtnName, MessageKind img)
    {
        bool result = false;
        // The caller waits on SyncRunOnUI until the user answers, so a worker thread can call this
        // and still get the choice back.
        DispatcherHelper.SyncRunOnUI(() =>
        {
            // The icon's resource key is a fixed prefix plus the MessageKind name. If no resource
            // has that key, the as cast yields null.
            result = ConfirmDialog.Show(content, title, rightBtnName, string.Empty,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true);
        });
        return result;
    }

    public static bool ShowStringDialog(string content, string title, string rightBtnName, string leftBtnName, MessageKind img)
    {
        bool result = false;
        DispatcherHelper.SyncRunOnUI(() =>
        {
            result = ConfirmDialog.Show(content, title, rightBtnName, leftBtnName,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true);
        });
        return result;
    }

    public static void StartAsyncDialog(string content, string title, string rightBtnName, MessageKind img)
    {
        // The dialog is queued on the UI thread and not awaited, so the user's choice is dropped.
        DispatcherHelper.AsyncRunOnUI(() =>
        {
            ConfirmDialog.Show(content, title, rightBtnName, string.Empty,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true);
        });
    }

    public static void StartAsyncTextDialog(string content, string title, string rightBtnName, MessageKind img)
    {
        DispatcherHelper.AsyncRunOnUI(() =>
        {
            ConfirmDialog.Show(content, title, rightBtnName, string.Empty,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true);
        });
    }

    public static bool ShowSyncIntDialog(string content, string title, string rightBtnName, MessageKind img, int sec)
    {
        bool result = false;
        DispatcherHelper.SyncRunOnUI(() =>
        {
            result = ConfirmDialog.Show(content, title, rightBtnName, string.Empty,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true, sec);
        });
        return result;
    }

    public static void StartAsyncIntDialog(string content, string title, string rightBtnName, MessageKind img, int sec)
    {
        DispatcherHelper.SyncRunOnUI(() =>
        {
            ConfirmDialog.Show(content, title, rightBtnName, string.Empty,
                Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource, false, true, sec);
        });
    }

    public static bool ShowFullDialog(string content, string title, string rightBtnName, string leftBtnName, MessageKind img, bool IsShow_CloseBtn, bool IsShow_DialogTitle, double TitleOpacity, double ContentOpacity)
    {
        bool result = false;
        DispatcherHelper.SyncRunOnUI(() =>
        {
            result = ConfirmDialog.Show(content, title, rightBtnName, leftBtnName, Application.Current.Resources[ExecutionGuard.aup(249300017) + img.ToString()] as ImageSource,
                IsShow_CloseBtn, IsShow_DialogTitle, TitleOpacity, ContentOpacity);
        });
        return result;
    }

    /// <summary>
    /// Never returns null. If the window leaves no CustomDialogResult in Tag, or showing it throws,
    /// a new empty result comes back.
    /// </summary>
    public static CustomDialogResult ShowCustomDialog(string ex, bool IsExceptionFeedBack)
    {
        CustomDialogResult result = null;
        CustomDialogResult re = new CustomDialogResult();
        try
        {
            // The finally block clears the flag and the dimming even when the window throws.
            BackGrayActive = true;
            Messenger.Default.Send(true, MsgType.BackGray);
            var win = new MessageWindow(ex, false)
            {
                Owner = Application.Current.MainWindow,
            };
            win.ShowDialog();
            result = win.Tag as CustomDialogResult;
            if (result != null)
            {
                re = result;
            }
        }
        catch
        {
        }
        finally
        {
            BackGrayActive = false;
            Messenger.Default.Send(false, MsgType.BackGray);
        }
        return re;
    }

    public static bool ShowSingleInstanceDialog(string text)
    {
        bool result = false;
        if (DialogIsShowLoad)
        {
            return true;
        }
        DialogIsShowLoad = true;
        Messenger.Default.Send(true, MsgType.BackGray);

        var win = new RegisterPromptWindow(text)
        {
            Owner = Application.Current.MainWindow,
        };
        _promptWindow = win;
        _promptWindow.ShowDialog();
        Messenger.Default.Send(false, MsgType.BackGray);
        DialogIsShowLoad = false;

        // DialogResult is a nullable bool. Closing the prompt without setting it gives null, which
        // counts as false.
        var resultc = _promptWindow.DialogResult;
        if ((resultc == true))
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Returns dialog.msg only when the user confirmed the import. Cancelling or an exception
    /// returns an empty string.
    /// </summary>
    public static string ShowImportDialog(string url, bool IsQuene)
    {
        string result = string.Empty;
        try
        {
            Messenger.Default.Send(true, MsgType.BackGray);

            // The view model is kept in a local so IsImport and msg can be read back after the
            // modal MainWindow2 closes.
            var dialog = new ImportOptions(url, IsQuene);
            new MainWindow2()
            {
                Owner = Application.Current.MainWindow,
                DataContext = dialog,
            }.ShowDialog();
            if (dialog.IsImport)
            {
                result = dialog.msg;
            }
        }
        catch
        {
        }
        finally
        {
            Messenger.Default.Send(false, MsgType.BackGray);
        }
        return result;
    }

    public static void ShowScheduleDialog()
    {
        Messenger.Default.Send(true, MsgType.BackGray);
        // The flag is cleared before the window opens, and LastReportTime is set only after it
        // closes. The stored time is therefore when the user dismissed the report.
        BackupReports.RecentlyReported = false;
        new SystemUsageWindow()
        {
            Owner = Application.Current.MainWindow,
        }.ShowDialog();
        BackupReports.LastReportTime = DateTime.Now;
        Messenger.Default.Send(false, MsgType.BackGray);
    }

    /// <summary>
    /// Never returns null. If the window's Tag holds no CommonDialogResult, or showing it throws, a
    /// new empty result comes back.
    /// </summary>
    public static CommonDialogResult ShowCommonDialog(long id, bool IsAddUser)
    {
        CommonDialogResult dialogcontext = null;
        CommonDialogResult result = new CommonDialogResult();
        try
        {
            Messenger.Default.Send(true, MsgType.BackGray);

            var dialog = new DetailsWindow(id, IsAddUser)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            var dialogco = dialog.Tag as CommonDialogResult;
            dialogcontext = dialogco;
            {
                if ((dialogcontext != null))
                {
                    CommonDialogResult rer = dialogcontext;
                    result = rer;
                }
            }
        }
        catch
        {
        }
        finally
        {
            Messenger.Default.Send(false, MsgType.BackGray);

        }
        return result;

    }

    public static void ShowNotifyDialog()
    {
        try
        {
            Messenger.Default.Send(true, MsgType.BackGray);
            var dialog = new InfoWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            var dialogResult = dialog.ShowDialog();

        }
        catch
        {
        }
        finally
        {
            Messenger.Default.Send(false, MsgType.BackGray);
        }
    }

    /// <summary>
    /// True only when ChoiceDialog closes with DialogResult true. Cancel, close or an exception
    /// give false.
    /// </summary>
    public static bool ShowSettingsDialog()
    {
        bool IsShowUpdateDialog = false;
        try
        {
            Messenger.Default.Send(true, MsgType.BackGray);
            var dialog = new ChoiceDialog()
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            var dialogResult = dialog.DialogResult;
            if (dialogResult == true)
            {
                IsShowUpdateDialog = true;
            }
        }
        catch
        {
        }
        finally
        {
            Messenger.Default.Send(false, MsgType.BackGray);
        }
        return IsShowUpdateDialog;
    }

    public static void ShowTaskTip(string s, TaskTipEnum orange)
    {
        DispatcherHelper.AsyncRunOnUI(() =>
        {
            switch (orange)
            {
                case TaskTipEnum.success:
                    break;
                case TaskTipEnum.unsuccessful:
                    break;
                case TaskTipEnum.orange:
                    break;
                default:
                    break;
            }
        });
    }
}
