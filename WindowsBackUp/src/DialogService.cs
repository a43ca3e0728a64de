/*
 * Shows dialogs owned by the application's main window. The blocking helpers copy their arguments
 * into a small private state object and run that object's method on the UI thread through
 * SyncRunOnUI. They then return the result field the method filled. The Async helpers and
 * ShowTaskTip queue the same kind of call and return at once. Window-based helpers bracket
 * ShowDialog with a BackGray message of true, then false, and most of them swallow exceptions and
 * fall back to a default result.
 */
using System;
using System.Collections.Generic;
using WindowsBackUp.Views;

public static partial class DialogService
{
	/// <summary>
	/// Set to true only while ShowCustomDialog's window is open, and reset in its finally block.
	/// </summary>
	public static bool BackGrayActive;

	/// <summary>
	/// Keeps the last prompt window so its DialogResult can be read after ShowDialog returns.
	/// </summary>
	private static RegisterPromptWindow promptWindow;

	/// <summary>
	/// Stops ShowPromptDialog from opening a second prompt while one is already open.
	/// </summary>
	private static bool isPromptOpen;

	private static TaskTipWindow taskTipWindow;

	private static bool isTaskTipOpen;

	/// <summary>
	/// Shows AboutWindow modally without dimming the main window; any exception from building
	/// or showing it is ignored.
	/// </summary>
	public static void ShowMainDialog()
	{
		try
		{
			new AboutWindow
			{
				Owner = System.Windows.Application.Current.MainWindow
			}.ShowDialog();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Blocks until the UI-thread call returns. The result starts as false and is whatever
	/// InvokeConfirm left in the state.
	/// </summary>
	public static bool ShowConfirmDialog(string title, string message, string detail, MessageLevel iconType)
	{
		ConfirmState state = new ConfirmState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.iconType = iconType;
		state.isConfirmed = false;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeConfirm));
		return state.isConfirmed;
	}

	/// <summary>
	/// Works like ShowConfirmDialog; Cancel is the starting result, returned unless InvokeChoice
	/// overwrites it.
	/// </summary>
	public static DialogChoice ShowChoiceDialog(string title, string message, string detail, MessageLevel iconType)
	{
		ChoiceState state = new ChoiceState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.iconType = iconType;
		state.result = DialogChoice.Cancel;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeChoice));
		return state.result;
	}

	/// <summary>
	/// Returns false unless InvokeYesNo sets the result to true.
	/// </summary>
	public static bool ShowYesNoDialog(string message)
	{
		ToggleState state = new ToggleState();
		state.message = message;
		state.result = false;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeYesNo));
		return state.result;
	}

	/// <summary>
	/// Asks about the named option through ConfirmationDialog with two localized strings; Cancel is
	/// returned unless the dialog sets a choice.
	/// </summary>
	public static DialogChoice ShowOptionDialog(string optionName)
	{
		OptionLoadState state = new OptionLoadState();
		state.optionName = optionName;
		state.result = DialogChoice.Cancel;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.LoadOption));
		return state.result;
	}

	/// <summary>
	/// This overload and the string overload show their items in ItemListDialog under the same
	/// localized caption and differ only in element type.
	/// </summary>
	public static void ShowItemList(IEnumerable<BackupCreationViewModel.FileBackupSource> items)
	{
		ItemListState state = new ItemListState();
		state.items = items;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.ProcessItems));
	}

	public static void ShowItemList(IEnumerable<string> items)
	{
		StringListState state = new StringListState();
		state.items = items;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeStringList));
	}

	/// <summary>
	/// The level is passed through to CountdownDialog.ShowConfirm as its countdown, and the result
	/// defaults to false.
	/// </summary>
	public static bool ShowConfirmWithCode(string title, string message, string subtitle, MessageLevel iconType, int level)
	{
		IconDialogState state = new IconDialogState();
		state.title = title;
		state.message = message;
		state.subtitle = subtitle;
		state.iconType = iconType;
		state.level = level;
		state.isSuccess = false;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeIconDialog));
		return state.isSuccess;
	}

	/// <summary>
	/// Works like ShowConfirmWithCode but calls ShowModeless, so nothing is returned.
	/// </summary>
	public static void ShowIconAlert(string title, string message, string detail, MessageLevel iconType, int level)
	{
		IconAlertState state = new IconAlertState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.iconType = iconType;
		state.level = level;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeIconAlert));
	}

	/// <summary>
	/// The extra caption string is handed to ConfirmDialog along with the icon.
	/// </summary>
	public static bool ShowImageConfirm(string title, string message, string detail, string caption, MessageLevel iconType)
	{
		ImageConfirmState state = new ImageConfirmState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.caption = caption;
		state.iconType = iconType;
		state.isConfirmed = false;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeImageConfirm));
		return state.isConfirmed;
	}

	/// <summary>
	/// Queued with AsyncRunOnUI, so it returns at once and the caller never learns when or whether
	/// the message appeared.
	/// </summary>
	public static void ShowAsyncMessage(string title, string message, string detail, MessageLevel iconType)
	{
		AsyncMessageState state = new AsyncMessageState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.iconType = iconType;
		TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(new Action(state.InvokeAsyncMessage));
	}

	/// <summary>
	/// Uses the same queued pattern as ShowAsyncMessage, with its own state type.
	/// </summary>
	public static void ShowAsyncNotice(string title, string message, string detail, MessageLevel iconType)
	{
		AsyncNoticeState state = new AsyncNoticeState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.iconType = iconType;
		TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(new Action(state.InvokeAsyncNotice));
	}

	/// <summary>
	/// The flags, width and height travel only in the state object for InvokeSizedConfirm; the
	/// result starts as false.
	/// </summary>
	public static bool ShowSizedConfirm(string title, string message, string detail, string caption, MessageLevel iconType, bool showIcon, bool allowCancel, double width, double height)
	{
		SizedConfirmState state = new SizedConfirmState();
		state.title = title;
		state.message = message;
		state.detail = detail;
		state.caption = caption;
		state.iconType = iconType;
		state.showIcon = showIcon;
		state.allowCancel = allowCancel;
		state.width = width;
		state.height = height;
		state.isConfirmed = false;
		TS.MvvmLight.Threading.DispatcherHelper.SyncRunOnUI(new Action(state.InvokeSizedConfirm));
		return state.isConfirmed;
	}

	/// <summary>
	/// Falls back to a new CustomDialogResult when the window leaves no CustomDialogResult in Tag,
	/// or when anything throws.
	/// </summary>
	public static WindowsBackUp.Models.CustomDialogResult ShowCustomDialog(string message, bool option)
	{
		WindowsBackUp.Models.CustomDialogResult result = new WindowsBackUp.Models.CustomDialogResult();
		try
		{
			BackGrayActive = true;
			// Dims the main window; the finally block always sends false, so the dimming is lifted
			// even after an exception.
			TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
			MessageWindow dialog = new MessageWindow(message, option)
			{
				Owner = System.Windows.Application.Current.MainWindow
			};
			dialog.ShowDialog();
			WindowsBackUp.Models.CustomDialogResult customDialogResult = dialog.Tag as WindowsBackUp.Models.CustomDialogResult;
			if (customDialogResult != null)
			{
				result = customDialogResult;
			}
		}
		catch
		{
		}
		finally
		{
			BackGrayActive = false;
			TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		}
		return result;
	}

	public static bool ShowPromptDialog(string message)
	{
		bool flag = true;
		// A call made while a prompt is open returns true at once and shows nothing.
		if (isPromptOpen)
		{
			return true;
		}
		isPromptOpen = true;
		TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
		RegisterPromptWindow window = new RegisterPromptWindow(message);
		window.Owner = System.Windows.Application.Current.MainWindow;
		promptWindow = window;
		promptWindow.ShowDialog();
		// The dimming is lifted and the guard cleared before the result is read.
		TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		isPromptOpen = false;
		bool? dialogResult = promptWindow.DialogResult;
		// Gives true only for a DialogResult of true; false, or null when the window closed
		// without a result, gives false.
		return dialogResult.GetValueOrDefault() == flag && dialogResult.HasValue;
	}

	/// <summary>
	/// Returns the selected path only if the view model reports IsImport after the window closes.
	/// Otherwise, or on any exception, it returns an empty string.
	/// </summary>
	public static string PromptImportPath(string path, bool option)
	{
		FileBrowserViewModel viewModel = null;
		string result = string.Empty;
		try
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
			viewModel = new FileBrowserViewModel(path, option);
			new DialogWindow
			{
				Owner = System.Windows.Application.Current.MainWindow,
				DataContext = viewModel
			}.ShowDialog();
			if (viewModel.IsImport)
			{
				result = viewModel.selectedPath;
			}
		}
		catch
		{
		}
		finally
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		}
		return result;
	}

	public static void ShowStatusDialog()
	{
		TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
		// LastCheckResult is cleared before the window opens, and LastCheckTime is stamped only
		// after it closes.
		BackupEventLogger.LastCheckResult = false;
		new SystemUsageWindow
		{
			Owner = System.Windows.Application.Current.MainWindow
		}.ShowDialog();
		BackupEventLogger.LastCheckTime = DateTime.Now;
		TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
	}

	/// <summary>
	/// Uses the same Tag-based result as ShowCustomDialog but leaves BackGrayActive untouched.
	/// </summary>
	public static WindowsBackUp.Models.CommonDialogResult ShowCommonDialog(long value, bool option)
	{
		WindowsBackUp.Models.CommonDialogResult result = new WindowsBackUp.Models.CommonDialogResult();
		try
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
			DetailsWindow dialog = new DetailsWindow(value, option)
			{
				Owner = System.Windows.Application.Current.MainWindow
			};
			dialog.ShowDialog();
			WindowsBackUp.Models.CommonDialogResult commonDialogResult = dialog.Tag as WindowsBackUp.Models.CommonDialogResult;
			if (commonDialogResult != null)
			{
				result = commonDialogResult;
			}
		}
		catch
		{
		}
		finally
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		}
		return result;
	}

	/// <summary>
	/// Shows InfoWindow modally with dimming; exceptions are ignored, and the dimming is
	/// always lifted.
	/// </summary>
	public static void ShowSimpleDialog()
	{
		try
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
			new InfoWindow
			{
				Owner = System.Windows.Application.Current.MainWindow
			}.ShowDialog();
		}
		catch
		{
		}
		finally
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		}
	}

	/// <summary>
	/// Returns true only for a DialogResult of true; false, null or an exception all give false.
	/// </summary>
	public static bool ShowResultDialog()
	{
		bool expected = true;
		bool flag = false;
		try
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
			ChoiceDialog window = new ChoiceDialog
			{
				Owner = System.Windows.Application.Current.MainWindow
			};
			window.ShowDialog();
			bool? dialogResult = window.DialogResult;
			flag = dialogResult.GetValueOrDefault() == expected && dialogResult.HasValue;
		}
		catch
		{
		}
		finally
		{
			TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
		}
		return flag;
	}

	public static bool ShowSyncBoolDialog(string content, string title, string rightBtnName, MessageLevel img)
	{
		return ShowConfirmDialog(content, title, rightBtnName, img);
	}

	public static bool ShowStringDialog(string content, string title, string rightBtnName, string leftBtnName, MessageLevel img)
	{
		return ShowImageConfirm(content, title, rightBtnName, leftBtnName, img);
	}

	public static void StartAsyncDialog(string content, string title, string rightBtnName, MessageLevel img)
	{
		ShowAsyncMessage(content, title, rightBtnName, img);
	}

	public static void StartAsyncTextDialog(string content, string title, string rightBtnName, MessageLevel img)
	{
		ShowAsyncNotice(content, title, rightBtnName, img);
	}

	public static bool ShowSyncIntDialog(string content, string title, string rightBtnName, MessageLevel img, int sec)
	{
		return ShowConfirmWithCode(content, title, rightBtnName, img, sec);
	}

	public static void StartAsyncIntDialog(string content, string title, string rightBtnName, MessageLevel img, int sec)
	{
		ShowIconAlert(content, title, rightBtnName, img, sec);
	}

	public static bool ShowFullDialog(string content, string title, string rightBtnName, string leftBtnName, MessageLevel img, bool IsShow_CloseBtn, bool IsShow_DialogTitle, double TitleOpacity, double ContentOpacity)
	{
		return ShowSizedConfirm(content, title, rightBtnName, leftBtnName, img, IsShow_CloseBtn, IsShow_DialogTitle, TitleOpacity, ContentOpacity);
	}

	public static bool ShowSingleInstanceDialog(string text)
	{
		return ShowPromptDialog(text);
	}

	public static string ShowImportDialog(string url, bool IsQuene)
	{
		return PromptImportPath(url, IsQuene);
	}

	public static void ShowNotifyDialog()
	{
		ShowSimpleDialog();
	}

	public static bool ShowSettingsDialog()
	{
		return ShowResultDialog();
	}

	public static void ShowScheduleDialog()
	{
		TS.MvvmLight.Messaging.Messenger.Default.Send(true, WindowsBackUp.Models.Enums.MsgType.BackGray);
		// The flag is cleared before the window opens, and LastReportTime is set only after it
		// closes. The stored time is therefore when the user dismissed the report.
		BackupReports.RecentlyReported = false;
		new SystemUsageWindow
		{
			Owner = System.Windows.Application.Current.MainWindow
		}.ShowDialog();
		BackupReports.LastReportTime = DateTime.Now;
		TS.MvvmLight.Messaging.Messenger.Default.Send(false, WindowsBackUp.Models.Enums.MsgType.BackGray);
	}

	/// <summary>
	/// Queued like ShowAsyncMessage, so it returns before the tip appears.
	/// </summary>
	public static void ShowTaskTip(string title, WindowsBackUp.Models.Enums.TaskTipEnum tipType)
	{
		TaskTipState state = new TaskTipState();
		state.title = title;
		state.tipType = tipType;
		TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(new Action(state.InvokeTaskTip));
	}

	/// <summary>
	/// Each state class carries one call's arguments and result across the thread switch; the
	/// caller reads the result only after SyncRunOnUI has returned.
	/// </summary>
	private sealed class IconDialogState
	{
		public bool isSuccess;

		public string title;

		public string message;

		public string subtitle;

		public MessageLevel iconType;

		public int level;

		internal void InvokeIconDialog()
		{
			// The icon key is a resource prefix joined to the MessageLevel name. A missing or
			// non-image resource gives null as the icon.
			isSuccess = CountdownDialog.ShowConfirm(title, message, subtitle, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource, level);
		}
	}

	private sealed class ImageConfirmState
	{
		public bool isConfirmed;

		public string title;

		public string message;

		public string detail;

		public string caption;

		public MessageLevel iconType;

		internal void InvokeImageConfirm()
		{
			// Builds the icon key the same way as InvokeIconDialog.
			isConfirmed = ConfirmDialog.Show(title, message, detail, caption, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource, true, false, 0, 0);
		}
	}

	private sealed class StringListState
	{
		public IEnumerable<string> items;

		internal void InvokeStringList()
		{
			// Shares its localized caption key with ProcessItems.
			ItemListDialog.ShowItems(items, Localizer.GetString(StringResources.Get(1380018873)));
		}
	}

	private sealed class IconAlertState
	{
		public string title;

		public string message;

		public string detail;

		public MessageLevel iconType;

		public int level;

		internal void InvokeIconAlert()
		{
			// Nothing is stored from this call, since the alert returns no result.
			CountdownDialog.ShowModeless(title, message, detail, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource, level);
		}
	}

	private sealed class OptionLoadState
	{
		public DialogChoice result;

		public string optionName;

		internal void LoadOption()
		{
			// The option name is the first argument; the other two are localized resource strings.
			result = ConfirmationDialog.ShowConfirmation(optionName, Localizer.GetString(StringResources.Get(1379994538)), Localizer.GetString(StringResources.Get(1379993552)));
		}
	}

	private sealed class ItemListState
	{
		public IEnumerable<BackupCreationViewModel.FileBackupSource> items;

		internal void ProcessItems()
		{
			// Shares its caption key with InvokeStringList.
			ItemListDialog.ShowItems(items, Localizer.GetString(StringResources.Get(1380018873)));
		}
	}

	private sealed partial class ToggleState
	{
		public bool result;

		public string message;

		internal void InvokeYesNo()
		{
			// Same dialog and button strings as LoadOption; only a Yes choice gives true.
			result = ConfirmationDialog.ShowConfirmation(message, Localizer.GetString(StringResources.Get(1379994538)), Localizer.GetString(StringResources.Get(1379993552))) == DialogChoice.Yes;
		}
	}

	private sealed partial class ConfirmState
	{
		public bool isConfirmed;

		public string title;

		public string message;

		public string detail;

		public MessageLevel iconType;

		internal void InvokeConfirm()
		{
			// Builds the icon key the same way as InvokeIconDialog.
			isConfirmed = NotificationDialog.ShowConfirmDialog(title, message, detail, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource);
		}
	}

	private sealed partial class ChoiceState
	{
		public DialogChoice result;

		public string title;

		public string message;

		public string detail;

		public MessageLevel iconType;

		internal void InvokeChoice()
		{
			result = MessageDialog.ShowModalResult(title, message, detail, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource);
		}
	}

	private sealed partial class SizedConfirmState
	{
		public bool isConfirmed;

		public string title;

		public string message;

		public string detail;

		public string caption;

		public MessageLevel iconType;

		public bool showIcon;

		public bool allowCancel;

		public double width;

		public double height;

		internal void InvokeSizedConfirm()
		{
			isConfirmed = ConfirmDialog.Show(title, message, detail, caption, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource, showIcon, allowCancel, width, height);
		}
	}

	private sealed partial class TaskTipState
	{
		public string title;

		public WindowsBackUp.Models.Enums.TaskTipEnum tipType;

		internal void InvokeTaskTip()
		{
			// One tip at a time: a tip still open is closed before the new one is shown.
			if (isTaskTipOpen && taskTipWindow != null)
			{
				taskTipWindow.Close();
			}
			taskTipWindow = new TaskTipWindow
			{
				BackupName = title,
				TaskTipType = tipType
			};
			taskTipWindow.Closed += (sender, e) => isTaskTipOpen = false;
			isTaskTipOpen = true;
			taskTipWindow.Show();
		}
	}

	private sealed partial class AsyncMessageState
	{
		public string title;

		public string message;

		public string detail;

		public MessageLevel iconType;

		internal void InvokeAsyncMessage()
		{
			MessageDialog.ShowModeless(title, message, detail, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource);
		}
	}

	private sealed partial class AsyncNoticeState
	{
		public string title;

		public string message;

		public string detail;

		public MessageLevel iconType;

		internal void InvokeAsyncNotice()
		{
			NotificationDialog.ShowNotification(title, message, detail, System.Windows.Application.Current.Resources[StringResources.Get(1380018836) + iconType] as System.Windows.Media.ImageSource);
		}
	}
}
