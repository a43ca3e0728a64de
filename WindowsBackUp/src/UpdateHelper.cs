using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Security;
using TS.Language;
using UpdateCom.Helpers;

public static class UpdateHelper
{
	public static void InitializeLogging()
	{
		LogHelper.InitLogger(AppLogger.GetInstance());
	}

	/// <summary>
	/// With this attribute, the catch below also receives corrupted-state exceptions, so they are
	/// logged instead of ending the process.
	/// </summary>
	[SecurityCritical]
	[HandleProcessCorruptedStateExceptions]
	public static void CheckUpdateAutomatically()
	{
		try
		{
			CultureInfo currentCulture = LanguageService.Instance.CurrentLanguage.Culture;
			int pID = TSCommon.PidProvider.Instance().GetPID();
			// MainWindow is read on the calling thread. From a non-UI thread the access throws,
			// and the exception is only logged.
			System.Windows.Window mainWindow = System.Windows.Application.Current.MainWindow;
			UpdaterHelper.CheckUpdateWithAutoCheck(currentCulture, pID, mainWindow);
		}
		catch (Exception ex)
		{
			AppLogger3.LogError(ex);
		}
	}

	[SecurityCritical]
	[HandleProcessCorruptedStateExceptions]
	public static void CheckUpdateFromMenu()
	{
		try
		{
			CultureInfo currentCulture = LanguageService.Instance.CurrentLanguage.Culture;
			int pID = TSCommon.PidProvider.Instance().GetPID();
			System.Windows.Window mainWindow = System.Windows.Application.Current.MainWindow;
			UpdaterHelper.CheckUpdateWithMenu(currentCulture, pID, mainWindow);
		}
		catch (Exception ex)
		{
			AppLogger3.LogError(ex);
		}
	}
}
