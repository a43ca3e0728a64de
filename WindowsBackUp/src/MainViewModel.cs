using CommonRegister.Helpers;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using DllWrapper.Register;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TS.Common.Helper;
using TS.Language;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using TSCommon;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Views;

public sealed partial class MainViewModel : ViewModelBase
{
	/// <summary>
	/// Static, so it is shared by all instances. It holds the page that can veto hiding to the tray
	/// (CanUpdateDisk) and that OpenDetail checks for a running restore. Null means there is no
	/// page to consult.
	/// </summary>
	private static DiskViewModel currentPage;

	private bool isMinToTray;

	private bool isHomePage = true;

	private bool isEnabledCloseBtn = true;

	private MainWindowViewType viewType;

	private TopTipsType topTipsType = TopTipsType.Start;

	private object topTipsObject;

	private List<LanguageItem> languageItems;

	private bool isRegistered;

	private bool isMenuChecked;

	private bool isBackGray;

	private object tipObject;

	private string feedbackFormat = string.Empty;

	private bool isMouseEnter;

	private bool isEnableTab = true;

	private long refreshing;

	private bool isNotLocalPeEnv = true;

	private bool isShowLanMenuBtn = true;

	private bool isNotifyBlink;

	public MainViewModel()
	{
	}

	static MainViewModel()
	{
	}

	/// <summary>
	/// Each get returns a new command instance.
	/// </summary>
	public DelegateCommand ExecuteWindowLoaded {  get {   return new DelegateCommand(this.OnWindowLoaded, this.CanLoadWindow);  }   }

	public DelegateCommand<CancelEventArgs> ExecuteWindowClosing {  get {   return new DelegateCommand<CancelEventArgs>(this.OnWindowClosing);  }   }

	public DelegateCommand<object> ExecuteLanguageChanged {  get {   return new DelegateCommand<object>(this.ChangeLanguage, this.CanExecuteMenuWithParameter);  }   }

	public DelegateCommand<object> ExecuteBuy {  get {   return new DelegateCommand<object>(this.Buy, this.CanExecuteMenuWithParameter);  }   }

	public DelegateCommand<object> ExecuteRegister {  get {   return new DelegateCommand<object>(this.ShowRegister, this.CanExecuteMenuWithParameter);  }   }

	public DelegateCommand ExecuteHelp {  get {   return new DelegateCommand(this.OpenHelp, this.CanExecuteMenu);  }   }

	public DelegateCommand ExecuteHelpCenter {  get {   return new DelegateCommand(this.OpenHelpCenter, this.CanExecuteMenu);  }   }

	public DelegateCommand ExecuteFaceback {  get {   return new DelegateCommand(this.OpenFeedback, this.CanExecuteMenu);  }   }

	public DelegateCommand ExecuteLookLog {  get {   return new DelegateCommand(this.OpenLog, this.CanExecuteMenu);  }   }

	public DelegateCommand ExecuteCheckUpdate {  get {   return new DelegateCommand(this.CheckUpdate, this.CanExecuteMenu);  }   }

	public DelegateCommand ExecuteAbout {  get {   return new DelegateCommand(this.ShowAbout, this.CanExecuteMenu);  }   }

	public RelayCommand<MouseEventArgs> ExecuteMouseEnter {  get {   return new RelayCommand<MouseEventArgs>(this.OnMouseEnter, false);  }   }

	public RelayCommand<MouseEventArgs> ExecuteMouseLeave {  get {   return new RelayCommand<MouseEventArgs>(this.OnMouseLeave, false);  }   }

	public DelegateCommand ExcuteFreeTrialShow {  get {   return new DelegateCommand(this.ShowFreeTrial);  }   }

	public DelegateCommand ExcuteAppSettingCommand {  get {   return new DelegateCommand(this.ShowAppSetting);  }   }

	public DelegateCommand ExecuteOpenProgram {  get {   return new DelegateCommand(this.OpenProgram);  }   }

	public DelegateCommand ExecuteClose {  get {   return new DelegateCommand(this.CloseApplication);  }   }

	public DelegateCommand ExecuteClickClsoeBtnOparetionCommand {  get {   return new DelegateCommand(this.MinimizeToTray);  }   }

	/// <summary>
	/// Plain property with no change notification. It is true while the window is hidden in the
	/// tray and false after a restore.
	/// </summary>
	public bool IsMinToSalverState {  get {   return this.isMinToTray;  } set {   this.isMinToTray = value;  }   }

	public bool IsHomePage {  get {   return this.isHomePage;  } set {   if(this.isHomePage != value)
					{
						this.isHomePage = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384564));
					};  }   }

	public bool IsEnabledCloseBtn {  get {   return this.isEnabledCloseBtn;  } set {   if(this.isEnabledCloseBtn != value)
					{
						this.isEnabledCloseBtn = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384547));
					};  }   }

	public MainWindowViewType ViewType {  get {   return this.viewType;  } set {   if(this.viewType != value)
					{
						this.viewType = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249361352));
					};  }   }

	public TopTipsType TopTipsType {  get {   return this.topTipsType;  } set {   if(this.topTipsType != value)
					{
						this.topTipsType = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384523));
					};  }   }

	public object TopTipsObject {  get {   return this.topTipsObject;  } set {   if(this.topTipsObject != value)
					{
						this.topTipsObject = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384505));
					};  }   }

	public List<LanguageItem> LanguageItems {  get {   return this.languageItems;  } set {   if(this.languageItems != value)
					{
						this.languageItems = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249325755));
					};  }   }

	public bool IsRegistered {  get {   return this.isRegistered;  } set {   if(this.isRegistered != value)
					{
						this.isRegistered = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384485));
					};  }   }

	public bool IsMenuChecked {  get {   return this.isMenuChecked;  } set {   if(this.isMenuChecked != value)
					{
						this.isMenuChecked = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384466));
					};  }   }

	public bool IsBackGray {  get {   return this.isBackGray;  } set {   if(this.isBackGray != value)
					{
						this.isBackGray = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384702));
					};  }   }

	public object TipObject {  get {   return this.tipObject;  } set {   if(this.tipObject != value)
					{
						this.tipObject = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384685));
					};  }   }

	public string FeedbackFormat {  get {   return this.feedbackFormat;  } set {   if(this.feedbackFormat != value)
					{
						this.feedbackFormat = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384669));
					};  }   }

	/// <summary>
	/// Unlike the other properties, this one raises a change notification even when the value is
	/// unchanged.
	/// </summary>
	public bool IsMouseEnter {  get {   return this.isMouseEnter;  } set {   this.isMouseEnter = value;
				base.RaisePropertyChanged(ExecutionGuard.GetString(249384648));  }   }

	public bool IsEnableTab {  get {   return this.isEnableTab;  } set {   if(this.isEnableTab != value)
					{
						this.isEnableTab = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384629));
					};  }   }

	/// <summary>
	/// Stored as a long and accessed through Interlocked because the flag is cleared from the scan
	/// completion callback, which need not run on the UI thread. 1 means a refresh is in progress
	/// and 0 means idle. No change notification is raised.
	/// </summary>
	public bool IsRefreshing
	{
		get
		{
			return Interlocked.Read(ref this.refreshing) == 1;
		}
		set
		{
			Interlocked.Exchange(ref this.refreshing, value ? 1 : 0);
		}
	}

	public bool IsNotLocalPEEnv {  get {   return this.isNotLocalPeEnv;  } set {   if(this.isNotLocalPeEnv != value)
					{
						this.isNotLocalPeEnv = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384611));
					};  }   }

	public bool IsShowLanMenuBtn {  get {   return this.isShowLanMenuBtn;  } set {   if(this.isShowLanMenuBtn != value)
					{
						this.isShowLanMenuBtn = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384589));
					};  }   }

	public bool IsNotifyBlink {  get {   return this.isNotifyBlink;  } set {   if(this.isNotifyBlink != value)
					{
						this.isNotifyBlink = value;
						base.RaisePropertyChanged(ExecutionGuard.GetString(249384822));
					};  }   }

	/// <summary>
	/// Languages are set first; once LanguageItems is non-null, CanLoadWindow disables this
	/// command. The disk scan starts asynchronously, and the rest of the setup waits for it in
	/// InitAfterDiskScan.
	/// </summary>
	private void OnWindowLoaded()
	{
		AppLogger3.LogInfo(ExecutionGuard.GetString(249384802));
		TaskbarProgress.DispatchBlinkAction();
		this.InitLanguageItems();
		this.InitRegister();
		this.RegisterFeedback();
		this.CheckStartupUrl();
		this.StartDiskScan();
		CommandPipeHost.GetInstance().StartCommandListener();
		CommandPipeHost.GetInstance().StartActivationListener();
		// When FirstFlag is set, the window is hidden right after loading and the automatic update
		// check is deferred (see InitAfterDiskScan).
		if (FeatureFlags.FirstFlag())
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249384777));
			this.HideToTray();
		}
		AutoClearHelper.NotifyAutoClearErrors();
	}

	private void InitLanguageItems()
	{
		List<LanguageItemInfo> languageItemInfos = LanguageService.Instance.Languages;
		// A null language list leaves LanguageItems null.
		LanguageItems = languageItemInfos?.Select(new Func<LanguageItemInfo, LanguageItem>(DelegateCache.Instance.CreateLanguageItem)).ToList();
		List<LanguageItem> languageItems = LanguageItems;
		LanguageItem selectItem = languageItems?.FirstOrDefault(new Func<LanguageItem, bool>(DelegateCache.Instance.IsSelectedLanguage));
		if (selectItem != null)
		{
			selectItem.IsSelected = true;
		}
	}

	private void SelectLanguageItem(LanguageItem lauSelectedItem)
	{
		LanguageItem lauSelect = default;
		LanguageItemHolder holder = new LanguageItemHolder();
		holder.languageItem = lauSelectedItem;
		try
		{
			List<LanguageItem> languageItems = LanguageItems;
			// Matched through holder.Matches. When nothing matches, no item changes. Errors are
			// logged and not rethrown.
			lauSelect = languageItems?.FirstOrDefault(new Func<LanguageItem, bool>(holder.Matches));
			if (lauSelect != null)
			{
				lauSelect.IsSelected = true;
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249384740) + ex.Message);
		}
	}

	private void InitRegister()
	{
		NewRegisterBuyHelper.AccountDomain = WindowsBackUp.Views.AppInfo.IsTestBuild ? NewRegisterBuyHelper.CnDomain : NewRegisterBuyHelper.OutsideDomain;
		ResourceDictionaryHelper.InitProductInfo(ObjSerializer.JsonFileToObject<ProductInfo>(ExecutionGuard.GetString(249384706)));
		this.IsRegistered = DllWrapper.Weblog.WeblogManager.Instance().IsRegsitered();
		// Logger and styling setup share one empty catch. If a step fails (FindResource throws for
		// a missing key), the remaining steps of this block are skipped silently and startup
		// continues.
		try
		{
			AppLogger lauLogService = AppLogger.GetInstance();
			bool debug = false;
			ResourceDictionaryHelper.InitLogger(lauLogService, debug);
			AppLogger3.LogInfo(ExecutionGuard.GetString(249384942) + AppInfo.GetUserEmail());
			string sitEnv = ExecutionGuard.GetString(249384920);
			ResourceDictionaryHelper.SetSuccessImagePath(sitEnv);
			ResourceDictionaryHelper.SetErrorImagePath(ExecutionGuard.GetString(249384850));
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382990));
			ResourceDictionaryHelper.SetFocusBorderBrush((Brush) Application.Current.FindResource(ExecutionGuard.GetString(249382964)));
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382938));
			ResourceDictionaryHelper.SetLinkBrush((Brush) Application.Current.FindResource(ExecutionGuard.GetString(249382964)));
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382919));
			ResourceDictionaryHelper.SetErrorBrush((Brush) Application.Current.FindResource(ExecutionGuard.GetString(249383155)));
			AppLogger3.LogInfo(ExecutionGuard.GetString(249383133));
			ResourceDictionaryHelper.SetTextBrush((Brush) Application.Current.FindResource(ExecutionGuard.GetString(249383114)));
			AppLogger3.LogInfo(ExecutionGuard.GetString(249383084));
			ResourceDictionaryHelper.SetBuyButtonBrush((Brush) Application.Current.FindResource(ExecutionGuard.GetString(249383155)));
			string bannerImagePath = ExecutionGuard.GetString(249383060);
			ResourceDictionaryHelper.SetLogonBanner(new Grid() { SnapsToDevicePixels = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Children = { new Image() { Stretch = Stretch.UniformToFill, Height = 570, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Source = new BitmapImage(new Uri(bannerImagePath, UriKind.RelativeOrAbsolute)) } } });
		}
		catch
		{
		}
		// These handlers are attached with += on every call. OnWindowLoaded is the only caller
		// shown, and CanLoadWindow gates it.
		CommonUrlAction.BuyProductAction += new Action<EnumBuyType>(DelegateCache.Instance.BuyProduct);
		CommonUrlAction.CustomerCenterAction += new Action(DelegateCache.Instance.OpenCustomerCenter);
		CommonUrlAction.SupportAction += new Action(DelegateCache.Instance.OpenSupport);
		CommonUrlAction.OrderFAQAction += new Action(DelegateCache.Instance.OpenOrderFaq);
		CommonUrlAction.RegisterQueryAction += new Action(DelegateCache.Instance.OpenRegisterQuery);
		CommonUrlAction.ThanksRegisterAction += new Action(DelegateCache.Instance.OpenThanksRegister);
		CommonUrlAction.UnRegisterSuccessAction += new Action(this.OnUnregisterSuccess);
		CommonUrlAction.OpenBrowserAction += new Action<string>(DelegateCache.Instance.OpenBrowser);
		CommonUrlAction.GACollectAction += new Action<string, string, string>(this.OnGaCollect);
		CommonUrlAction.RegisterStateChangedAction += new Action<RegisterResult, RegisterInfoModel>(this.OnRegisterStateChanged);
		// Auto logon and the state check run after the handlers are attached, so any state change
		// they raise reaches OnRegisterStateChanged.
		NewRegisterBuyHelper.AutoLogon();
		RegisterFacade.CheckRegisterState();
	}

	private void RegisterFeedback()
	{
		FeedbackRegistration.RegisterHandlers();
	}

	private void CheckStartupUrl()
	{
		StartupUrl startupUrl = default;
		try
		{
			// Failures are logged and startup continues.
			StartupUrl startupUrlResult = StartupUrlHelper.CheckOnStart(PidProvider.Instance().GetMainPID(), string.Empty, string.Empty, string.Empty);
			startupUrl = startupUrlResult;
			if (startupUrl == StartupUrl.Download)
			{
				PidProvider.Instance().JumpLink(ProductLinkType.WebSiteDownload, string.Empty);
			}
			else if (startupUrl == StartupUrl.Coupon)
			{
				PidProvider.Instance().JumpLink(ProductLinkType.WebSiteCoupon, string.Empty);
			}
		}
		catch (Exception ex)
		{
			string error = ex.Message;
			AppLogger3.LogError(ex, error);
		}
	}

	private void StartDiskScan()
	{
		if (AppConfig.GetInstance().IsFirstLaunch())
		{
			// First launch only: stores the current local time as text in the configured format.
			string nowDateTime = DateTime.Now.ToString(ExecutionGuard.GetString(249327056));
			AppConfig.GetInstance().SaveTextAlt(nowDateTime);
		}
		AppLogger3.LogInfo(ExecutionGuard.GetString(249383243));
		// The continuation is attached to the awaiter instead of being awaited, so this method
		// returns at once and OnWindowLoaded goes on while disks are scanned.
		PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(new Action(this.OnDiskScanCompleted));
	}

	private void RegisterMessages()
	{
		// Drops any earlier subscriptions of this instance first, so calling this again does not
		// deliver each message twice.
		Messenger.Default.Unregister(this);
		Messenger.Default.Register<bool>(this, MsgType.BackGray, this.SetBackGray, true);
		Messenger.Default.Register<MsgType>(this, MsgType.RefreshDisk, this.OnRefreshDiskMessage, true);
		Messenger.Default.Register<bool>(this, MsgType.Load, this.OnLoadMessage, true);
		Messenger.Default.Register<DeviceStatus>(this, MsgType.DeviceChanged, this.OnDeviceChangedMessage, true);
		Messenger.Default.Register<BackupSystemParamer>(this, MsgType.BackupTaskList, this.OnBackupTaskListMessage, true);
		Messenger.Default.Register<string>(this, MsgType.CreateBackup, this.OnCreateBackupMessage, true);
		Messenger.Default.Register<string>(this, MsgType.BackMainPage, this.OnBackMainPageMessage, true);
		Messenger.Default.Register<RestorePageParameter>(this, MsgType.BackupRestoreAllType, this.OnRestoreMessage, true);
		Messenger.Default.Register<ArchiveManageInovkeParameter>(this, MsgType.BackupArchiveManage, this.OnArchiveManageMessage, true);
		Messenger.Default.Register<string>(this, MsgType.MakeRescueUSBPage, this.OnMakeRescueUsbMessage, true);
		Messenger.Default.Register<bool>(this, MsgType.IsEnabledWinCloseBtn, this.OnCloseButtonEnabledMessage, true);
		Messenger.Default.Register<MsgType>(this, MsgType.CheckDetail, this.OnCheckDetailMessage, true);
		Messenger.Default.Register<bool>(this, MsgType.BlinkNotifyIcon, this.OnBlinkNotifyIconMessage, true);
		Messenger.Default.Register<MsgType>(this, MsgType.OnOpenThisApp, this.OnOpenThisAppMessage, true);
		Messenger.Default.Register<MsgType>(this, MsgType.UnRegisterActive, this.OnUnregisterActiveMessage, true);
		Messenger.Default.Register<LanguageItem>(this, MsgType.ChangeMenuLan, this.OnChangeMenuLanguageMessage, true);
	}

	private void ShowCreateBackup(string pageParam)
	{
		WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
		pageLocator?.CreateBackup.OnLoaded(pageParam);
		ViewType = MainWindowViewType.CreateBackup;
		currentPage = pageLocator == null ? null : pageLocator.CreateBackup;
	}

	private void ShowBackupTaskList(BackupSystemParamer parameter)
	{
		WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
		pageLocator?.BackupTaskList.OnLoaded(parameter);
		ViewType = MainWindowViewType.BackupTaskList;
		currentPage = pageLocator == null ? null : pageLocator.BackupTaskList;
	}

	private void ShowMainPage(string pageParam)
	{
		// Waits synchronously for the count. With at least one task, the task list is shown in
		// NormalBackupList mode; with none, the empty main page is shown. currentPage is left as
		// it was.
		bool haveBackupTasks = BackupDataAccessHelper.Instance.GetAllBackupTasksCountAsync().GetAwaiter().GetResult() > 0;
		if (haveBackupTasks)
		{
			BackupSystemParamer parameter = new BackupSystemParamer()
			{
				InvokeType = BackupSystemInvokeType.NormalBackupList,
			};
			WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
			pageLocator?.BackupTaskList.OnLoaded(parameter);
			ViewType = MainWindowViewType.BackupTaskList;
		}
		else
		{
			WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
			pageLocator?.BackupMainNull.OnLoaded(pageParam);
			ViewType = MainWindowViewType.MainWindow;
		}
	}

	private void ShowRestore(RestorePageParameter pagePara)
	{
		ViewType = MainWindowViewType.BackupRestoreAllType;
		WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
		pageLocator?.BackupRestoreAllType.OnLoaded(pagePara);
		currentPage = pageLocator == null ? null : pageLocator.BackupRestoreAllType;
	}

	private void ShowArchiveManage(ArchiveManageInovkeParameter parameter)
	{
		ViewType = MainWindowViewType.BackupArchiveManage;
		WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
		pageLocator?.BackupArchiveManage.OnLoaded(parameter);
		// Archive management has no veto page, so MinimizeToTray and OpenDetail do not consult it.
		currentPage = null;
	}

	private void ShowMakeRescueUsb(string param)
	{
		ViewType = MainWindowViewType.MakeRescueUSBPage;
		WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
		pageLocator?.MakeRescueUSB.OnLoaded(param);
		currentPage = null;
	}

	private void SetCloseButtonEnabled(bool val)
	{
		this.IsEnabledCloseBtn = val;
	}

	private void OpenDetail()
	{
		RestoreViewModel restoreImp = default;
		RestoreViewModel restoreViewModel = currentPage as RestoreViewModel;
		restoreImp = restoreViewModel;
		// While a disk-part or system restore is running, or a gray-backdrop dialog is active, the
		// window is only brought forward. Navigating away here would leave the running restore
		// page.
		if (restoreImp != null && (restoreImp.RestoreViewProcessStateType == RestoreViewProcessType.DiskPartRestoreProcessRestoring
			|| restoreImp.RestoreViewProcessStateType == RestoreViewProcessType.SystemRestoreProcessRestoring || DialogService.BackGrayActive))
		{
			this.ActivateWindow();
			return;
		}
		// BackMainPage is sent only when the task list is not already showing, so the task list
		// keeps its state.
		if (ViewType != MainWindowViewType.BackupTaskList)
		{
			Messenger.Default.Send<string>(string.Empty, MsgType.BackMainPage);
		}
		this.ActivateWindow();
	}

	private void BlinkNotifyIcon(bool val)
	{
		// The owner and requested value are captured in a RefreshState so the callback can apply
		// them later on the UI thread.
		RefreshState blinkState = new RefreshState();
		blinkState.owner = this;
		blinkState.refreshing = val;
		DispatcherHelper.AsyncRunOnUI(new Action(blinkState.Run));
	}

	private void RefreshDisks(bool isRefresh)
	{
		// Re-entrancy guard. A device event that arrives while a scan is running, or while the
		// refresh tip is already shown, is dropped rather than queued, so a burst of arrival and
		// removal events yields one rescan.
		if (this.IsRefreshing || PipeClient.GetInstance().IsExcuting || this.TopTipsType == TopTipsType.RefreshDisk)
		{
			return;
		}
		this.IsRefreshing = true;
		_ = Application.Current.Resources[ExecutionGuard.GetString(249312118)];
		// Only device-triggered refreshes (isRefresh true) ask for confirmation, and not while the
		// window is hidden in the tray. The RefreshDisk message passes false and rescans without
		// asking.
		if (isRefresh && !this.IsMinToSalverState && !DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383364)), LanguageManager.Translate(ExecutionGuard.GetString(249383337)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Error))
		{
			// Must be reset here because the flag was set before the dialog. Leaving it at 1 would
			// make every later refresh return early at the guard above.
			this.IsRefreshing = false;
			return;
		}
		this.TopTipsType = TopTipsType.RefreshDisk;
		PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(new Action(this.OnRefreshCompleted));
	}

	private void OnDeviceStatusChanged(DeviceStatus status)
	{
		// Only change, arrival and remove-complete trigger a rescan; other statuses are ignored.
		switch (status)
		{
			case DeviceStatus.DeviceChange:
			case DeviceStatus.DeviceArrival:
			case DeviceStatus.DeviceRemoveComplete:
				{
					this.RefreshDisks(true);
					break;
				}
		}
	}

	/// <summary>
	/// True shows the loading tip with the gray backdrop; false clears both.
	/// </summary>
	private void SetLoading(bool val)
	{
		if (val)
		{
			this.TopTipsType = TopTipsType.BackupOpraLoad;
			this.IsBackGray = true;
		}
		else
		{
			this.ClearTopTips();
			this.IsBackGray = false;
		}
	}

	private void ClearTopTips()
	{
		this.TopTipsType = TopTipsType.None;
		this.TopTipsObject = null;
	}

	private void OnUpdaterWillRelaunch(object sender, EventArgs e)
	{
		AppInfo.SendReportSync(TrackingEvent.AppWindow, PageEvent.WindowX, ExecutionGuard.GetString(249323360));
	}

	private void OnGaCollect(string eventName, string lableName, string lableValue)
	{
		// For one specific event name, registration state is reset on the UI thread,
		// synchronously, before the report is sent.
		if (eventName == ExecutionGuard.GetString(249383305))
		{
			DispatcherHelper.SyncRunOnUI(new Action(this.OnUnregisterCollected));
		}
		AppInfo.GetInstance().SendGAReport(eventName, lableName, lableValue, true);
	}

	private void OnRegisterStateChanged(RegisterResult registerResult, RegisterInfoModel registerInfoModel)
	{
		// Exceptions from logging, reporting or the INI read are swallowed, so this callback never
		// passes an error back to its caller.
		try
		{
			string registerState = string.Format(ExecutionGuard.GetString(249383534), registerResult);
			AppLogger3.LogInfo(registerState);
			// Any result other than Success clears IsRegistered.
			this.IsRegistered = registerResult == RegisterResult.Success;
			AppInfo.InitializeGaState();
			AppInfo.RefreshRegistration();
			// The INI value is lower-cased before the comparison, so its letter case does not
			// change which unregistered-state label is reported.
			if (!NewRegisterBuyHelper.IsRegisted)
			{
				IniFile iniFile = new IniFile(string.Empty);
				string downloadSoftware = iniFile.GetKeyValue(ExecutionGuard.GetString(249325605), ExecutionGuard.GetString(249325590), ExecutionGuard.GetString(249325574));
				if (ExecutionGuard.GetString(249325818) == downloadSoftware.ToLower())
				{
					AppInfo.SendReport(TrackingEvent.RegisterState, PageEvent.RegisterState, ExecutionGuard.GetString(249318594));
				}
				else
				{
					AppInfo.SendReport(TrackingEvent.RegisterState, PageEvent.RegisterState, ExecutionGuard.GetString(249325932));
				}
			}
			switch (registerResult)
			{
				case RegisterResult.Success:
					{
						// On success, navigation entries recorded earlier are reported, but only
						// when the list has at least one item.
						List<string> navigationHistory = BackupReports.NavigationHistory;
						if (navigationHistory != null && CollectionHelpers.HasItems(navigationHistory))
						{
							AppLogger3.LogInfo(ExecutionGuard.GetString(249383509));
							BackupReports.ReportNavigation();
						}
						break;
					}
			}
			AppInfo.InitializeGaState();
		}
		catch
		{
		}
	}

	private void ChangeLanguage(object param)
	{
		LanguageItem lauItem = null;
		LanguageItem languageItem = param as LanguageItem;
		lauItem = languageItem;
		if (lauItem == null)
		{
			return;
		}
		LanguageManager.Instance.ChangeLanguage(lauItem.Info);
	}

	private void Buy(object parameter)
	{
		// A null parameter uses the default buy link.
		string buyLink = parameter != null ? parameter.ToString() : ExecutionGuard.GetString(249384575);
		RegisterFacade.RecordPurchaseAndJump(ExecutionGuard.GetString(249384342), ExecutionGuard.GetString(249384330), buyLink, EnumBuyType.ThirdParty);
	}

	private void ShowRegister(object parameter)
	{
		// Banner clicks are recorded in history, status text and a report before the register
		// dialog opens.
		if (parameter is NavigationTarget)
		{
			NavigationTarget bannerl = (NavigationTarget) parameter; 
			BackupReports.NavigationHistory.Add(string.Format(ExecutionGuard.GetString(249320048), bannerl));
			BackupReports.ReportStatusText(string.Format(ExecutionGuard.GetString(249320048), bannerl));
			AppInfo.SendReport(TrackingEvent.RecordCode, PageEvent.ReportUserLog, string.Format(ExecutionGuard.GetString(249320048), bannerl));
		}
		NewRegisterBuyHelper.ShowRegister();
	}

	private void OpenHelp()
	{
		PidProvider.Instance().JumpLink(ProductLinkType.WebSiteHelp, string.Empty);
	}

	private void OpenHelpCenter()
	{
		PidProvider.Instance().JumpLink(ProductLinkType.WebSiteOnlineSupport, string.Empty);
	}

	private void OpenFeedback()
	{
		RegisterFacade.RunStartupTask();
	}

	private void OpenLog()
	{
		try
		{
			// A failure to start the viewer is ignored.
			Process checkProcess = Process.Start(ExecutionGuard.GetString(249310965), ExecutionGuard.GetString(249328023) + Path.Combine(AppConfig.GetInstance().GetAppDirectory(), ExecutionGuard.GetString(249321520)) + ExecutionGuard.GetString(249328023));
		}
		catch
		{
		}
	}

	private void CheckUpdate()
	{
		UpdateHelper.CheckUpdateFromMenu();
	}

	private void ShowAbout()
	{
		DialogService.ShowMainDialog();
	}

	private bool CanExecuteMenu()
	{
		// WPF queries CanExecute whenever it re-evaluates commands, so this side effect sets
		// IsMenuChecked to false at those times, not only on click. It always allows execution.
		this.IsMenuChecked = false;
		return true;
	}

	private bool CanExecuteMenuWithParameter(object parameter)
	{
		// Same side effect as CanExecuteMenu, for the commands that take a parameter.
		this.IsMenuChecked = false;
		return true;
	}

	private void OnWindowClosing(CancelEventArgs parameter)
	{
		// The Sync report variants are used because Shutdown follows immediately. The event is
		// never cancelled, so closing always ends in Shutdown(0).
		BackupReports.ReportRecentActivity();
		AppInfo.SendReportSync(TrackingEvent.AppWindow, PageEvent.BeforeClose, ExecutionGuard.GetString(249323360));
		// Skipped when hidden in the tray because MinimizeToTray already sent this report.
		if (!this.IsMinToSalverState)
		{
			AppInfo.SendReportSync(TrackingEvent.AppWindow, PageEvent.WindowX, ExecutionGuard.GetString(249323360));
		}
		Application.Current.Shutdown(0);
	}

	private void OnMouseEnter(MouseEventArgs parameter)
	{
		this.IsMouseEnter = true;
	}

	private void OnMouseLeave(MouseEventArgs parameter)
	{
		this.IsMouseEnter = false;
	}

	private void ShowFreeTrial()
	{
		BackupReports.NavigationHistory.Add(string.Format(ExecutionGuard.GetString(249320048), NavigationTarget.FreeTrail));
		BackupReports.ReportStatusText(string.Format(ExecutionGuard.GetString(249320048), NavigationTarget.FreeTrail));
		DialogService.ShowSingleInstanceDialog(string.Format(ExecutionGuard.GetString(249320048), NavigationTarget.FreeTrail));
	}

	private void ActivateWindow()
	{
		DispatcherOperation op = DispatcherHelper.AsyncRunOnUI(this.RestoreMainWindow);
	}

	private void ActivateWindowOnOpen()
	{
		DispatcherOperation op = DispatcherHelper.AsyncRunOnUI(this.RestoreMainWindowOnOpen);
	}

	private void OpenProgram()
	{
		DispatcherOperation op = DispatcherHelper.AsyncRunOnUI(this.RestoreMainWindowFromProgram);
	}

	private void ActivateWindowOnUnregister()
	{
		DispatcherOperation op = DispatcherHelper.AsyncRunOnUI(this.RestoreMainWindowOnUnregister);
	}

	private void CloseApplication()
	{
		// Any exception ends the close attempt without exiting.
		try
		{
			// Restored first so the confirmation dialog appears over a visible, active window.
			if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
			{
				SystemCommands.RestoreWindow(Application.Current.MainWindow);
			}
			Application.Current.MainWindow.Activate();
			if (NewRegisterBuyHelper.IsRegisted)
			{
				WindowsBackUp.Views.MainViewModel pageLocator = Application.Current.Resources[ExecutionGuard.GetString(249312118)] as WindowsBackUp.Views.MainViewModel;
				// Registered users see a different confirmation text when any backup task matches
				// IsPendingBackupTask. Declining either dialog returns without exiting.
				if (pageLocator?.BackupTaskList?.BackupTasks?.Any(new Func<BackupTaskModel, bool>(DelegateCache.Instance.IsPendingBackupTask)) == true)
				{
					if (!DialogService.ShowFullDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383481)), LanguageManager.Translate(ExecutionGuard.GetString(249383454)), LanguageManager.Translate(ExecutionGuard.GetString(249383679)), LanguageManager.Translate(ExecutionGuard.GetString(249383652)), MessageLevel.Error, true, false, 600, 468))
					{
						return;
					}
				}
				else if (!DialogService.ShowFullDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383481)), LanguageManager.Translate(ExecutionGuard.GetString(249383623)), LanguageManager.Translate(ExecutionGuard.GetString(249383679)), LanguageManager.Translate(ExecutionGuard.GetString(249383652)), MessageLevel.Error, true, false, 600, 468))
				{
					return;
				}
			}
			else if (DialogService.ShowSettingsDialog())
			{
				// For unregistered users, a true result from the settings dialog opens the
				// unregister page and keeps the application running. A false result falls through
				// to shutdown.
				PidProvider.Instance().JumpLink(ProductLinkType.WebSiteUnRegister, ExecutionGuard.GetString(249327224));
				return;
			}
			Application.Current.Shutdown(0);
		}
		catch
		{
		}
	}

	private void ShowAppSetting()
	{
		DialogService.ShowNotifyDialog();
	}

	private void MinimizeToTray()
	{
		try
		{
			// The current page can veto hiding. Archive management and rescue USB set currentPage
			// to null, so they never veto.
			if (currentPage != null && !currentPage.CanUpdateDisk())
			{
				return;
			}
			// Registered users must confirm hiding. For others, a true result from the
			// single-instance dialog cancels hiding.
			if (NewRegisterBuyHelper.IsRegisted)
			{
				if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383592)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), LanguageManager.Translate(ExecutionGuard.GetString(249326176)), MessageLevel.Error))
				{
					return;
				}
			}
			else if (DialogService.ShowSingleInstanceDialog(string.Format(ExecutionGuard.GetString(249320048), NavigationTarget.APPClose)))
			{
				return;
			}
			// WindowX is reported here when hiding, which is why OnWindowClosing reports it only
			// when the window is not already in the tray.
			AppInfo.SendReport(TrackingEvent.AppWindow, PageEvent.WindowX, ExecutionGuard.GetString(249323360));
			Application.Current.MainWindow.Hide();
			// Set after Hide so the restore paths Show the window instead of only un-minimizing
			// it.
			this.IsMinToSalverState = true;
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249383571) + ex.Message);
		}
	}

	private void HideToTray()
	{
		try
		{
			Application.Current.MainWindow.Hide();
			this.IsMinToSalverState = true;
		}
		catch (Exception ex)
		{
			string error = ExecutionGuard.GetString(249383571) + ex.Message;
			AppLogger3.LogInfo(error);
		}
	}

	private bool CanLoadWindow()
	{
		// Returns true only while LanguageItems is null. Once InitLanguageItems has produced a
		// list, the loaded command disables itself and the startup sequence runs once. If the
		// language service returns null, the list stays null and the command stays enabled.
		return this.LanguageItems == null;
	}

	private void OnUnregisterSuccess()
	{
		this.IsRegistered = false;
	}

	private void OnDiskScanCompleted()
	{
		// The scan continuation may run off the UI thread. SyncRunOnUI runs the post-scan setup on
		// it and waits for it to finish.
		DispatcherHelper.SyncRunOnUI(new Action(this.InitAfterDiskScan));
	}

	private void InitAfterDiskScan()
	{
		AppLogger3.LogInfo(ExecutionGuard.GetString(249383798));
		AppLogger3.LogInfo(ExecutionGuard.GetString(249383772));
		// Messages are subscribed only after the first disk scan. Page-switch and device messages
		// sent before then have no handler here.
		this.RegisterMessages();
		AppLogger3.LogInfo(ExecutionGuard.GetString(249383752));
		// Waits synchronously for the count. A count above zero opens the task list in
		// ExcuteBackupList mode; zero leaves the current view.
		int backupTasksCount = BackupDataAccessHelper.Instance.GetAllBackupTasksCountAsync().GetAwaiter().GetResult();
		AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249383718), backupTasksCount));
		if (backupTasksCount > 0)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249383929));
			BackupSystemParamer parameter = new BackupSystemParamer()
			{
				InvokeType = BackupSystemInvokeType.ExcuteBackupList,
			};
			AppLogger3.LogInfo(ExecutionGuard.GetString(249383898));
			Messenger.Default.Send<BackupSystemParamer>(parameter, MsgType.BackupTaskList);
		}
		// The service's due task ids are received only from here on, once the page messages
		// (BackMainPage) and the task list (AddScheduledTask) that ScheduledTaskRunner sends to exist.
		PipeServer.GetInstance().StartDataListener();
		AppLogger3.LogInfo(ExecutionGuard.GetString(249383867));
		this.ClearTopTips();
		// With no disks, or (below) no system partition on the system disk, an error dialog is
		// shown and the application is shut down.
		if (!PipeClient.GetInstance().HasDisks())
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383845)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Error);
			Application.Current.Shutdown(0);
		}
		List<DiskInfo> disks = PipeClient.GetInstance().CloneDisks();
		// Null-conditional chain: a missing system disk, a null Partitions list or no matching
		// partition all give null.
		var mainDiskPart = disks?.FirstOrDefault(new Func<DiskInfo, bool>(DelegateCache.Instance.IsSystemDisk))?.Partitions?.FirstOrDefault(new Func<PartitionInfo, bool>(DelegateCache.Instance.IsSystemPartition));
		if (mainDiskPart == null)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.GetString(249383818)), LanguageManager.Translate(ExecutionGuard.GetString(249312246)), null, MessageLevel.Error);
			Application.Current.Shutdown(0);
		}
		// FirstFlag is the same condition that hid the window at load in OnWindowLoaded. When it
		// is set, the automatic update check is skipped here and runs instead when the window is
		// first restored on open or from the program, while IsUpdateChecked is still false.
		if (!FeatureFlags.FirstFlag())
		{
			try
			{
				// Removing before adding keeps a single subscription, since the same hookup is
				// repeated in the window-restore paths.
				CEventManager.Instance().UpdaterInstallWillRelanchHandler -= this.OnUpdaterWillRelaunch;
				CEventManager.Instance().UpdaterInstallWillRelanchHandler += this.OnUpdaterWillRelaunch;
				UpdateHelper.CheckUpdateAutomatically();
				// Marks the automatic check as done so the restore paths skip it.
				FeatureFlags.SetUpdateChecked(true);
			}
			catch
			{
			}
		}
		BackupReports.ReportPrimaryDisk();
		// Shown only to unregistered users with a pending reminder, and only when the window was
		// not started hidden in the tray.
		if (!NewRegisterBuyHelper.IsRegisted && AppConfig.GetInstance().HasPendingReminder() && !FeatureFlags.FirstFlag())
		{
			AppInfo.SendReport(TrackingEvent.OnNotifyRenewLicense, PageEvent.ShowDialog, ExecutionGuard.GetString(249323360));
			DialogService.ShowScheduleDialog();
			// The dialog result is inferred by checking the reminder again after the dialog
			// closes: still pending picks the first label, otherwise the second.
			AppInfo.SendReport(TrackingEvent.OnNotifyRenewLicense, PageEvent.DialogResult, AppConfig.GetInstance().HasPendingReminder() ? ExecutionGuard.GetString(249305174) : ExecutionGuard.GetString(249305184));
		}
	}

	private void SetBackGray(bool isBackGray)
	{
		this.IsBackGray = isBackGray;
	}

	private void OnRefreshDiskMessage(MsgType e)
	{
		this.RefreshDisks(false);
	}

	private void OnLoadMessage(bool e)
	{
		this.SetLoading(e);
	}

	private void OnDeviceChangedMessage(DeviceStatus e)
	{
		this.OnDeviceStatusChanged(e);
	}

	private void OnBackupTaskListMessage(BackupSystemParamer parameter)
	{
		this.ShowBackupTaskList(parameter);
	}

	private void OnCreateBackupMessage(string e)
	{
		this.ShowCreateBackup(e);
	}

	private void OnBackMainPageMessage(string e)
	{
		this.ShowMainPage(e);
	}

	private void OnRestoreMessage(RestorePageParameter e)
	{
		this.ShowRestore(e);
	}

	private void OnArchiveManageMessage(ArchiveManageInovkeParameter e)
	{
		this.ShowArchiveManage(e);
	}

	private void OnMakeRescueUsbMessage(string obj)
	{
		this.ShowMakeRescueUsb(obj);
	}

	private void OnCloseButtonEnabledMessage(bool val)
	{
		this.SetCloseButtonEnabled(val);
	}

	private void OnCheckDetailMessage(MsgType type)
	{
		this.OpenDetail();
	}

	private void OnBlinkNotifyIconMessage(bool obj)
	{
		this.BlinkNotifyIcon(obj);
	}

	private void OnOpenThisAppMessage(MsgType obj)
	{
		this.ActivateWindowOnOpen();
	}

	private void OnUnregisterActiveMessage(MsgType obj)
	{
		this.ActivateWindowOnUnregister();
	}

	private void OnChangeMenuLanguageMessage(LanguageItem obj)
	{
		this.SelectLanguageItem(obj);
	}

	private void OnRefreshCompleted()
	{
		// Cleared before the UI work. The top tip stays RefreshDisk until FinishRefresh clears it,
		// so the guard in RefreshDisks keeps rejecting refreshes until then.
		this.IsRefreshing = false;
		DispatcherHelper.SyncRunOnUI(new Action(this.FinishRefresh));
	}

	private void FinishRefresh()
	{
		this.ClearTopTips();
		Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
	}

	private void OnUnregisterCollected()
	{
		this.IsRegistered = false;
		AppInfo.InitializeGaState();
	}

	private void RestoreMainWindow()
	{
		try
		{
			if (Application.Current.MainWindow != null)
			{
				string minStatus = string.Format(ExecutionGuard.GetString(249382001), this.IsMinToSalverState);
				AppLogger3.LogInfo(minStatus);
				// From the tray, Show must come before Activate because a hidden window cannot be
				// activated. The tray flag is cleared last. Otherwise the window is only
				// un-minimized.
				if (this.IsMinToSalverState)
				{
					AppInfo.SendReport(TrackingEvent.AppWindow, PageEvent.MinToTray, ExecutionGuard.GetString(249323360));
					Application.Current.MainWindow.Show();
					Application.Current.MainWindow.Activate();
					Application.Current.MainWindow.WindowState = WindowState.Normal;
					this.IsNotifyBlink = false;
					TaskbarProgress.DispatchOverlayAction();
					this.IsMinToSalverState = false;
				}
				else
				{
					SystemCommands.RestoreWindow(Application.Current.MainWindow);
				}
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249381959) + ex.Message);
		}
	}

	private void RestoreMainWindowOnOpen()
	{
		try
		{
			if (Application.Current.MainWindow != null)
			{
				string minStatus = string.Format(ExecutionGuard.GetString(249381933), this.IsMinToSalverState);
				AppLogger3.LogInfo(minStatus);
				// Same restore sequence as RestoreMainWindow; this path also runs the deferred
				// update check afterwards.
				if (this.IsMinToSalverState)
				{
					AppInfo.SendReport(TrackingEvent.AppWindow, PageEvent.MinToTray, ExecutionGuard.GetString(249323360));
					Application.Current.MainWindow.Show();
					Application.Current.MainWindow.Activate();
					Application.Current.MainWindow.WindowState = WindowState.Normal;
					this.IsNotifyBlink = false;
					TaskbarProgress.DispatchOverlayAction();
					this.IsMinToSalverState = false;
				}
				else
				{
					SystemCommands.RestoreWindow(Application.Current.MainWindow);
				}
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382128) + ex.Message);
		}
		// Runs the automatic update check that startup deferred. SetUpdateChecked(true) below stops the
		// next restore from repeating it.
		if (!FeatureFlags.IsUpdateChecked())
		{
			try
			{
				CEventManager.Instance().UpdaterInstallWillRelanchHandler -= this.OnUpdaterWillRelaunch;
				CEventManager.Instance().UpdaterInstallWillRelanchHandler += this.OnUpdaterWillRelaunch;
				UpdateHelper.CheckUpdateAutomatically();
				FeatureFlags.SetUpdateChecked(true);
			}
			catch
			{
			}
		}
	}

	private void RestoreMainWindowFromProgram()
	{
		try
		{
			if (Application.Current.MainWindow != null)
			{
				string minStatus = string.Format(ExecutionGuard.GetString(249382089), this.IsMinToSalverState);
				AppLogger3.LogInfo(minStatus);
				// Same restore sequence, followed by the deferred update check.
				if (this.IsMinToSalverState)
				{
					AppInfo.SendReport(TrackingEvent.AppWindow, PageEvent.MinToTray, ExecutionGuard.GetString(249323360));
					Application.Current.MainWindow.Show();
					Application.Current.MainWindow.Activate();
					Application.Current.MainWindow.WindowState = WindowState.Normal;
					this.IsNotifyBlink = false;
					TaskbarProgress.DispatchOverlayAction();
					this.IsMinToSalverState = false;
				}
				else
				{
					SystemCommands.RestoreWindow(Application.Current.MainWindow);
				}
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382030) + ex.Message);
		}
		if (!FeatureFlags.IsUpdateChecked())
		{
			try
			{
				CEventManager.Instance().UpdaterInstallWillRelanchHandler -= this.OnUpdaterWillRelaunch;
				CEventManager.Instance().UpdaterInstallWillRelanchHandler += this.OnUpdaterWillRelaunch;
				UpdateHelper.CheckUpdateAutomatically();
				FeatureFlags.SetUpdateChecked(true);
			}
			catch
			{
			}
		}
	}

	private void RestoreMainWindowOnUnregister()
	{
		try
		{
			if (Application.Current.MainWindow != null)
			{
				string minStatus = string.Format(ExecutionGuard.GetString(249382249), this.IsMinToSalverState);
				AppLogger3.LogInfo(minStatus);
				// Same restore sequence, without the update check.
				if (this.IsMinToSalverState)
				{
					AppInfo.SendReport(TrackingEvent.AppWindow, PageEvent.MinToTray, ExecutionGuard.GetString(249323360));
					Application.Current.MainWindow.Show();
					Application.Current.MainWindow.Activate();
					Application.Current.MainWindow.WindowState = WindowState.Normal;
					this.IsNotifyBlink = false;
					TaskbarProgress.DispatchOverlayAction();
					this.IsMinToSalverState = false;
				}
				else
				{
					SystemCommands.RestoreWindow(Application.Current.MainWindow);
				}
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogInfo(ExecutionGuard.GetString(249382185) + ex.Message);
		}
	}

	[Serializable]
	private sealed partial class DelegateCache
	{
		/// <summary>
		/// Single shared instance whose methods supply the predicates and callbacks passed above.
		/// </summary>
		public static readonly DelegateCache Instance = new DelegateCache();

		internal LanguageItem CreateLanguageItem(LanguageItemInfo info) => new LanguageItem { Info = info };

		internal bool IsSelectedLanguage(LanguageItem item) => item.Info?.Name == LanguageService.Instance.CurrentLanguage?.Name;

		internal bool IsPendingBackupTask(BackupTaskModel task) => task.BackupTaskExcuteType == TaskStatus2.Running || task.BackupTaskExcuteType == TaskStatus2.Paused;

		internal bool IsSystemDisk(DiskInfo disk) => disk.Is_system_disk;

		internal bool IsSystemPartition(PartitionInfo partition) => partition.Is_system_partition;

		// The purchase and web-site links go through the link provider; the buy link does not
		// touch the registration state.
		internal void BuyProduct(EnumBuyType buyType) => RegisterFacade.RecordPurchaseAndJump(string.Empty, string.Empty, string.Empty, buyType);

		internal void OpenCustomerCenter() => PidProvider.Instance().JumpLink(ProductLinkType.WebSiteOnlineSupport, string.Empty);

		internal void OpenSupport() => PidProvider.Instance().JumpLink(ProductLinkType.WebSiteOnlineSupport, string.Empty);

		internal void OpenOrderFaq() => PidProvider.Instance().JumpLink(ProductLinkType.WebSiteHelp, string.Empty);

		internal void OpenRegisterQuery() => PidProvider.Instance().JumpLink(ProductLinkType.WebSiteUnRegister, string.Empty);

		internal void OpenThanksRegister() => PidProvider.Instance().JumpLink(ProductLinkType.官网, string.Empty);

		internal void OpenBrowser(string url) => Process.Start(url);
	}

	private sealed partial class RefreshState
	{
		/// <summary>
		/// Carries the owner and the requested blink state into the UI-thread callback.
		/// </summary>
		public MainViewModel owner;

		public bool refreshing;

		internal void Run()
		{
			owner.IsNotifyBlink = refreshing;
		}
	}

	private sealed partial class LanguageItemHolder
	{
		/// <summary>
		/// The item that Matches compares against.
		/// </summary>
		public LanguageItem languageItem;

		internal bool Matches(LanguageItem item) => item.Info?.Name == languageItem?.Info?.Name;
	}
}
