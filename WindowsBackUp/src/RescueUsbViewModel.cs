using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using CommonRegister.Helpers;
using TS.Downloader;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Service;
using WindowsBackUp.Views;

public sealed partial class RescueUsbViewModel : DiskViewModel
{
	private bool isLeavingPage;

	private Timer Timer;

	private string PE2Backup7zFilePath;

	private bool GenerateBootableMediaSuccess;

	private MakeRescueUSBViewType pageViewType;

	private bool isCollapsedBackHomeBtn;

	private ObservableCollection<DiskInfo> diskInfoCollection;

	private DiskInfo _selectDiskInfo;

	private ObservableCollection<BiosType> biosTypeCollection;

	private BiosType bootType;

	private ErrorCode failReslut;

	private bool isBurnSuccess;

	private ProgressStep currAction;

	private bool isRescueSystemStepOne;

	private bool _isCanChangedGuidStep;

	private double executeProgressValue;

	public RescueUsbViewModel()
	{
		diskInfoCollection = new ObservableCollection<DiskInfo>();
		biosTypeCollection = new ObservableCollection<BiosType>(new List<BiosType> { BiosType.UEFI, BiosType.BIOS });
		isRescueSystemStepOne = true;
		_isCanChangedGuidStep = true;
	}

	public MakeRescueUSBViewType PageViewType
	{
		get
		{
			return pageViewType;
		}
		set
		{
			if (pageViewType != value)
			{
				// Results are reported only when the view type changes. Success also starts the
				// guide-step timer.
				if (value == MakeRescueUSBViewType.RescueUSBMakeSuccess)
				{
					IsCollapsedBackHomeBtn = true;
					OpenDataChangedWatcher();
					BackupReports.ReportResultCode(true, FailReslut);
				}
				if (value == MakeRescueUSBViewType.RescueUSBMakeFailed)
				{
					BackupReports.ReportResultCode(false, FailReslut);
				}
				pageViewType = value;
				RaisePropertyChanged(ExecutionGuard.aup(249382902));
			}
		}
	}

	public bool IsCollapsedBackHomeBtn
	{
		get
		{
			return isCollapsedBackHomeBtn;
		}
		set
		{
			if (isCollapsedBackHomeBtn != value)
			{
				isCollapsedBackHomeBtn = value;
				RaisePropertyChanged(ExecutionGuard.aup(249382883));
			}
		}
	}

	public ObservableCollection<DiskInfo> DiskInfoCollection
	{
		get
		{
			return diskInfoCollection;
		}
		set
		{
			if (diskInfoCollection != value)
			{
				diskInfoCollection = value;
				RaisePropertyChanged(ExecutionGuard.aup(249382854));
			}
		}
	}

	public DiskInfo SelectDiskInfo
	{
		get
		{
			return _selectDiskInfo;
		}
		set
		{
			if (_selectDiskInfo != value)
			{
				_selectDiskInfo = value;
				RaisePropertyChanged(ExecutionGuard.aup(249382829));
			}
		}
	}

	public ObservableCollection<BiosType> BiosTypeCollection
	{
		get
		{
			return biosTypeCollection;
		}
		set
		{
			if (biosTypeCollection != value)
			{
				biosTypeCollection = value;
				RaisePropertyChanged(ExecutionGuard.aup(249382808));
			}
		}
	}

	public BiosType BootType
	{
		get
		{
			return bootType;
		}
		set
		{
			// Raises the change even when the value is the same.
			bootType = value;
			RaisePropertyChanged(ExecutionGuard.aup(249380991));
		}
	}

	public ErrorCode FailReslut
	{
		get
		{
			return failReslut;
		}
		set
		{
			if (failReslut != value)
			{
				failReslut = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380976));
			}
		}
	}

	public bool IsBurnSuccess
	{
		get
		{
			return isBurnSuccess;
		}
		set
		{
			if (isBurnSuccess != value)
			{
				isBurnSuccess = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380959));
			}
		}
	}

	public ProgressStep CurrAction
	{
		get
		{
			return currAction;
		}
		set
		{
			if (currAction != value)
			{
				currAction = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380939));
			}
		}
	}

	public bool IsRescueSystemStepOne
	{
		get
		{
			return isRescueSystemStepOne;
		}
		set
		{
			if (isRescueSystemStepOne != value)
			{
				isRescueSystemStepOne = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380922));
			}
		}
	}

	public bool IsCanChangedGuidStep
	{
		get
		{
			return _isCanChangedGuidStep;
		}
		set
		{
			if (_isCanChangedGuidStep != value)
			{
				_isCanChangedGuidStep = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380894));
			}
		}
	}

	public double ExecuteProgressValue
	{
		get
		{
			return executeProgressValue;
		}
		set
		{
			// Zero always resets the bar. Any other value is taken only if it is higher than the
			// current one and at most 1.0, so the bar never moves back during a run. For example,
			// at 0.5 a 0.4 is dropped, and 1.2 is dropped.
			if (value == 0.0)
			{
				executeProgressValue = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380867));
				return;
			}
			if (executeProgressValue < value && value <= 1.0)
			{
				executeProgressValue = value;
				RaisePropertyChanged(ExecutionGuard.aup(249380867));
			}
		}
	}

	public DelegateCommand<object> ExecuteBackToMainCommand => new DelegateCommand<object>(GoBackToMain);

	public DelegateCommand ExcuteLookVideoTutorialCommand => new DelegateCommand(delegate
	{
		AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbVideoTutorial, LanguageManager.Instance.LanguageInfo.Culture.Name);
		TSCommon.PidProvider.Instance().JumpLink(TSCommon.ProductLinkType.RescueUSB_TutorialLink, ExecutionGuard.aup(249381079));
	});

	public DelegateCommand ExecuteGoToFeedBookCommand => new DelegateCommand(delegate
	{
		TSCommon.PidProvider.Instance().JumpLink(TSCommon.ProductLinkType.ProductFeedBack, string.Empty);
		AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbFeedback, string.Format(ExecutionGuard.aup(249320048), (int)FailReslut));
	});

	public DelegateCommand ExecuteRetryMakeRescuePECommand => new DelegateCommand(delegate
	{
		AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbAction, ExecutionGuard.aup(249381062));
		// Setting the progress to zero is the only way to lower the bar before a new run. With no
		// disk selected, the page returns to the guide.
		if (SelectDiskInfo != null)
		{
			if (!CheckPurchasePackage(string.Format(ExecutionGuard.aup(249320048), (object)NavigationTarget.PEBurp)))
			{
				return;
			}
			ExecuteProgressValue = 0.0;
			CurrAction = ProgressStep.CONFIGDOWNLOAD;
			PageViewType = MakeRescueUSBViewType.RescueUSBMaking;
			DownLoadConfig();
			return;
		}
		PageViewType = MakeRescueUSBViewType.RescueUSBMakeGuid;
	});

	public DelegateCommand ExcuteUpdateIsCanChangedGuidStep => new DelegateCommand(delegate
	{
		IsCanChangedGuidStep = true;
	});

	public DelegateCommand ExcuteUpdateIsNotCanChangedGuidStep => new DelegateCommand(delegate
	{
		IsCanChangedGuidStep = false;
	});

	public DelegateCommand ExcuteLookGuidStepOneCommand => new DelegateCommand(delegate
	{
		IsRescueSystemStepOne = true;
	});

	public DelegateCommand ExcuteLookGuidStepTwoCommand => new DelegateCommand(delegate
	{
		IsRescueSystemStepOne = false;
	});

	public DelegateCommand ExcuteStartCommand => new DelegateCommand(delegate
	{
		// Checks run in this order: disk chosen, registration, confirmation, every partition
		// mounted, not running in PE, Is_migrate set, not dynamic. Only when all pass does making
		// start.
		if (SelectDiskInfo == null)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381050)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
			return;
		}
		BackupReports.ReportDiskBios(SelectDiskInfo, BootType);
		if (!CheckPurchasePackage(string.Format(ExecutionGuard.aup(249320048), (object)NavigationTarget.PEBurp)))
		{
			return;
		}
		if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381018)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), LanguageManager.Translate(ExecutionGuard.aup(249326176)), MessageLevel.Warning))
		{
			AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbStartMake, ExecutionGuard.aup(249381334));
			return;
		}
		AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbStartMake, ExecutionGuard.aup(249381243));
		DiskInfo diskInfo = SelectDiskInfo;
		if (diskInfo?.Partitions?.Any((PartitionInfo p) => string.IsNullOrEmpty(p.Mount_point)) == true)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381228)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
			return;
		}
		if (SystemInfo.GetWindowsVersionCode() == WindowsVersion.PE)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381192)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
		}
		else if (!SelectDiskInfo.Is_migrate)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381150)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
		}
		else if (SelectDiskInfo.Is_dynamic)
		{
			DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249381370)), LanguageManager.Translate(ExecutionGuard.aup(249353370)), null, MessageLevel.Warning);
		}
		else
		{
			PageViewType = MakeRescueUSBViewType.RescueUSBMaking;
			DownLoadConfig();
		}
	});

	public DelegateCommand ToolTipOpenCommand => new DelegateCommand(delegate
	{
		// Reports only once per page load. OnLoaded clears the flag.
		if (!GenerateBootableMediaSuccess)
		{
			AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbToolTipOpened, ExecutionGuard.aup(249323360));
			GenerateBootableMediaSuccess = true;
		}
	});

	public override void OnLoaded(object para)
	{
		base.OnLoaded(para);
		isLeavingPage = false;
		GenerateBootableMediaSuccess = false;
	}

	protected override void OnPageUnloaded()
	{
		ResetState();
		base.OnPageUnloaded();
	}

	protected override void UpdateDiskAndPartAsync()
	{
		base.UpdateDiskAndPartAsync();
		// Keeps the same disk selected after a rescan by Device_id. If that disk is gone, or
		// nothing was selected, it falls back to the system disk.
		string selectDiskID = SelectDiskInfo?.Device_id ?? string.Empty;
		DiskInfoCollection = new ObservableCollection<DiskInfo>(PipeClient.GetInstance().CloneDisks() ?? new List<DiskInfo>());
		foreach (DiskInfo item in DiskInfoCollection)
		{
			DiskInfo diskInfo = item;
			diskInfo.Total_Used_Size = diskInfo.Partitions.Sum((PartitionInfo p) => p.Used_Size);
			// System disks are shown but cannot be picked.
			item.IsEnabled = !item.Is_system_disk;
		}
		DiskInfo diskInfo2;
		if (!string.IsNullOrEmpty(selectDiskID))
		{
			diskInfo2 = DiskInfoCollection.FirstOrDefault((DiskInfo di) => di.Device_id == selectDiskID) ?? DiskInfoCollection.FirstOrDefault((DiskInfo di) => di.Is_system_disk);
		}
		else
		{
			diskInfo2 = DiskInfoCollection.FirstOrDefault((DiskInfo di) => di.Is_system_disk);
		}
		SelectDiskInfo = diskInfo2;
	}

	protected override void OnRefreshDisk()
	{
		base.OnRefreshDisk();
		Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
	}

	public void GoBackToMain(object obj)
	{
		isLeavingPage = true;
		IsCollapsedBackHomeBtn = false;
		Messenger.Default.Send(string.Empty, MsgType.BackMainPage);
		// string.Format turns a null argument into an empty string, so a null obj is compared
		// safely.
		if (string.Format(ExecutionGuard.aup(249320048), obj) == ExecutionGuard.aup(249326128))
		{
			AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbAction, ExecutionGuard.aup(249381096));
		}
	}

	private bool CheckPurchasePackage(string featureName)
	{
		// Registration is checked again after the dialog, so registering inside it lets the start
		// continue.
		if (!NewRegisterBuyHelper.IsRegisted)
		{
			Logger.Info(ExecutionGuard.aup(249362460));
			string p = featureName;
			DialogService.ShowSingleInstanceDialog(p);
			if (!NewRegisterBuyHelper.IsRegisted)
			{
				return false;
			}
		}
		return true;
	}

	private void DealMakeRescuePEFaildResult(ErrorCode errorCode)
	{
		ErrorReportState state = new ErrorReportState();
		state.errorCode = errorCode;
		state.owner = this;
		// Runs synchronously on the UI thread, so callers on download or timer threads wait for
		// it.
		DispatcherHelper.SyncRunOnUI(state.ShowFailure);
	}

	private void DownLoadConfig()
	{
		try
		{
			AppInfo.SendReport(TrackingEvent.RescueUSBMakeStep, PageEvent.RescueUsbDownloadConfig, ExecutionGuard.aup(249323360));
			string fileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			string driveLetter = Path.GetPathRoot(fileName).Substring(0, 1);
			string publicDoucumentDirvers = Path.GetPathRoot(Environment.GetEnvironmentVariable(ExecutionGuard.aup(249362052))).Substring(0, 1);
			DriveInfo appDrive = new DriveInfo(driveLetter);
			DriveInfo documentDrive = new DriveInfo(publicDoucumentDirvers);
			// Both the app drive and the drive from the environment variable need more than
			// 943718400 bytes (900 MiB) free. Otherwise the run fails as out of space.
			if (appDrive.AvailableFreeSpace > 943718400 && documentDrive.AvailableFreeSpace > 943718400)
			{
				CurrAction = ProgressStep.CONFIGDOWNLOAD;
				Logger.Info(string.Format(ExecutionGuard.aup(249362290), driveLetter, appDrive.AvailableFreeSpace, publicDoucumentDirvers, documentDrive.AvailableFreeSpace));
				string text = AppConfig.GetInstance().cjx();
				string text2 = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + ExecutionGuard.aup(249381321);
				string text3 = Path.GetFileName(text);
				// Removes any copy left by an earlier run before the new download.
				ShellCommands.DeletePath(Path.Combine(fileName, ExecutionGuard.aup(249381303) + text3));
				SingleDownloadClient instance = SingleDownloadClient.Instance;
				instance.UserState = new Dictionary<string, object> { 
				{
					ExecutionGuard.aup(249381285),
					null
				} };
				// Handlers are detached before being attached so a retry does not subscribe twice.
				// The progress handler is not reattached here, so only the image download moves
				// the bar.
				instance.DownloadProgressChanged -= PEConfigDownloadProgressChanged;
				instance.DownloadFileCompleted -= PEConfigDownloadFileCompleted;
				instance.Dispose();
				instance.AutoReconnectTimes = 30;
				instance.DownloadFileCompleted += PEConfigDownloadFileCompleted;
				Logger.Info(ExecutionGuard.aup(249362357) + text + ExecutionGuard.aup(249362340) + text2 + ExecutionGuard.aup(249362323) + text3);
				instance.DownloadFileAsync(text, text2, text3);
				return;
			}
			Logger.Info(ExecutionGuard.aup(249362305));
			DealMakeRescuePEFaildResult(ErrorCode.Failed_OutofSpace);
		}
		catch (Exception ex)
		{
			DealMakeRescuePEFaildResult(ErrorCode.Failed_Unkonow);
			Logger.Info(ex, ex.Message);
		}
	}

	private void PEConfigDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
		try
		{
			// The image download fills the first 70% of the bar. For example, 50% downloaded gives
			// 0.5 * 0.7 = 0.35.
			double progressValue = Math.Round((double)e.ProgressPercentage / 100.0 * 0.7, 2);
			if (ExecuteProgressValue > 0.7)
			{
				ExecuteProgressValue = 0.7;
			}
			else
			{
				ExecuteProgressValue = progressValue;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Both downloads end here. Completions whose UserState lacks the marker key are ignored. A
	/// result whose file name has the config suffix goes on to fetch the image. Anything else is
	/// the image and goes to checksum and format.
	/// </summary>
	private void PEConfigDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
	{
		if (e.Cancelled)
		{
			return;
		}
		Dictionary<string, object> dictionary = e.UserState as Dictionary<string, object>;
		if (dictionary == null || !dictionary.Keys.Contains(ExecutionGuard.aup(249381285)))
		{
			return;
		}
		if (e.Error != null)
		{
			Logger.Error(e.Error);
			DealMakeRescuePEFaildResult(ErrorCode.Failed_NetWorkError);
			return;
		}
		if (SingleDownloadClient.Instance.FileName.EndsWith(ExecutionGuard.aup(249309245)))
		{
			Logger.Info(ExecutionGuard.aup(249360486));
			DownLoadPEFile();
			return;
		}
		Logger.Info(ExecutionGuard.aup(249360451));
		ExecuteProgressValue = 0.7;
		DownLoadPPCSitePE2Conlist();
	}

	private void DownLoadPEFile()
	{
		try
		{
			SingleDownloadClient instance = SingleDownloadClient.Instance;
			instance.DownloadFileCompleted -= PEConfigDownloadFileCompleted;
			instance.DownloadProgressChanged -= PEConfigDownloadProgressChanged;
			// The marker key maps to null for the config download. It only gets the MD5 when the
			// image download starts below.
			instance.UserState = new Dictionary<string, object> { [ExecutionGuard.aup(249381285)] = null };
			instance.Dispose();
			if (!File.Exists(instance.FilePath))
			{
				Logger.Info(instance.FilePath + ExecutionGuard.aup(249360412));
				DealMakeRescuePEFaildResult(ErrorCode.Failed_DownloadFail);
				return;
			}
			SitePEConfig sitePEConfig = null;
			PEDownLoadConfig pEDownLoadConfig = null;
			using (FileStream fileStream = new FileStream(instance.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
				{
					sitePEConfig = SerializableHelper.DerializeJson<SitePEConfig>(streamReader.ReadToEnd());
				}
			}
			pEDownLoadConfig = GetPEConfig(sitePEConfig);
			// A missing or unparsable config, or no entry for this trademark, fails the run as a
			// download failure.
			if (pEDownLoadConfig == null || sitePEConfig == null)
			{
				Logger.Info(ExecutionGuard.aup(249360392));
				DealMakeRescuePEFaildResult(ErrorCode.Failed_DownloadFail);
				return;
			}
			// The local name includes the config's version, so a new version gives a new file
			// name.
			PE2Backup7zFilePath = Path.GetFileNameWithoutExtension(pEDownLoadConfig.FileName) + ExecutionGuard.aup(249326136) + pEDownLoadConfig.Version + ExecutionGuard.aup(249381266);
			string[] array = Directory.GetFiles(instance.Folder, Path.GetFileNameWithoutExtension(pEDownLoadConfig.FileName) + ExecutionGuard.aup(249322692));
			// Every match that does not end with the current name is treated as outdated and
			// deleted.
			foreach (string PE2Path in array.Where(IsOutdatedPackage).ToList())
			{
				Logger.Info(ExecutionGuard.aup(249360602));
				ShellCommands.DeletePath(PE2Path);
			}
			instance.AutoReconnectTimes = 30;
			instance.DownloadFileCompleted += PEConfigDownloadFileCompleted;
			instance.DownloadProgressChanged += PEConfigDownloadProgressChanged;
			instance.UserState = new Dictionary<string, object> { [ExecutionGuard.aup(249381285)] = pEDownLoadConfig.FileMD5 };
			CurrAction = ProgressStep.PEDOWNLOAD;
			instance.DownloadFileAsync(pEDownLoadConfig.DownloadUrl, instance.Folder, PE2Backup7zFilePath);
		}
		catch (Exception ex)
		{
			DealMakeRescuePEFaildResult(ErrorCode.Failed_DownloadFail);
			Logger.Info(ex, ex.Message);
		}
	}

	/// <summary>
	/// Unknown trademarks fall back to FendaToDownloadConfig. Null input gives null.
	/// </summary>
	private PEDownLoadConfig GetPEConfig(SitePEConfig sitePEConfig)
	{
		if (sitePEConfig != null)
		{
			string trademark = WindowsBackUp.Views.AppInfo.Trademark;
			if (trademark == ExecutionGuard.aup(249306010))
			{
				return sitePEConfig.FendaToNetDownloadConfig;
			}
			if (trademark == ExecutionGuard.aup(249305995))
			{
				return sitePEConfig.PPCBing;
			}
			if (trademark == ExecutionGuard.aup(249304189))
			{
				return sitePEConfig.FendaToDownloadConfig;
			}
			return sitePEConfig.FendaToDownloadConfig;
		}
		return null;
	}

	private void DownLoadPPCSitePE2Conlist()
	{
		try
		{
			Logger.Info(ExecutionGuard.aup(249360581));
			SingleDownloadClient instance = SingleDownloadClient.Instance;
			string key = string.Empty;
			if (instance.UserState != null)
			{
				Dictionary<string, object> dictionary = instance.UserState as Dictionary<string, object>;
				if (dictionary != null)
				{
					// DownLoadPEFile stores the expected MD5 under this key. An empty hash, or one
					// that differs from the file's hash (ignoring case), fails the run.
					key = dictionary[ExecutionGuard.aup(249381285)].ToString();
				}
			}
			string fileMD = SystemInfo.ComputeFileMd5(instance.FilePath);
			if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(fileMD) || !fileMD.Equals(key, StringComparison.OrdinalIgnoreCase))
			{
				ShellCommands.DeletePath(instance.FilePath);
				DealMakeRescuePEFaildResult(ErrorCode.Failed_DownloadFail);
				return;
			}
			CurrAction = ProgressStep.FORMAT_PART;
			CommitFormatAsync(instance.FilePath);
		}
		catch (Exception ex)
		{
			DealMakeRescuePEFaildResult(ErrorCode.Failed_DownloadFail);
			Logger.Info(ex, ex.Message);
		}
	}

	private void ShowMakeSuccess()
	{
		DispatcherHelper.SyncRunOnUI(() =>
		{
			ExecuteProgressValue = 1.0;
			PageViewType = MakeRescueUSBViewType.RescueUSBMakeSuccess;
		});
	}

	private void CommitFormatAsync(string sitePEPath)
	{
		FormatTaskState state = new FormatTaskState();
		state.owner = this;
		state.filePath = sitePEPath;
		state.onSuccess = ShowMakeSuccess;
		state.onFailure = () => DealMakeRescuePEFaildResult(state.errorCode);
		Logger.Info(ExecutionGuard.aup(249381255));
		// Set before the format task starts, and the task's completion runs state.FinishBurn.
		PipeClient.GetInstance().IsExcuting = true;
		Task.Factory.StartNew<bool>(state.FormatAndBurn).GetAwaiter().OnCompleted(state.FinishBurn);
	}

	private void UpdateSitePEOSPathToConfigFile(DiskInfo diskInfo)
	{
		Logger.Info(ExecutionGuard.aup(249381471));
		// Only the OS partition is used. With no such partition, or no config for it, nothing is
		// written.
		PartitionInfo partitionInfo = diskInfo?.Partitions?.FirstOrDefault((PartitionInfo p) => p.Is_ospartition == true);
		if (partitionInfo != null)
		{
			Logger.Info(ExecutionGuard.aup(249381426) + partitionInfo.Mount_point);
			PEConfigInfo pEConfigInfo = RestoreConfigHelper.CreateNewConfig(partitionInfo.Mount_point);
			if (pEConfigInfo == null)
			{
				return;
			}
			SerializableHelper.ObjToJsonAndWriteJsonFile(pEConfigInfo, ExecutionGuard.aup(249360663), partitionInfo.Mount_point + ExecutionGuard.aup(249323557));
		}
		Logger.Info(ExecutionGuard.aup(249381624));
	}

	public void ResetState()
	{
		// The timer is stopped first so it cannot flip the guide step during the reset.
		Logger.Info(ExecutionGuard.aup(249381581));
		CloseDataChangedWatcher();
		isLeavingPage = true;
		IsCollapsedBackHomeBtn = false;
		IsRescueSystemStepOne = true;
		IsCanChangedGuidStep = true;
		PageViewType = MakeRescueUSBViewType.RescueUSBMakeGuid;
		ExecuteProgressValue = 0.0;
		// With no selection, UpdateDiskAndPartAsync below reselects the system disk.
		SelectDiskInfo = null;
		BootType = BiosType.UEFI;
		UpdateDiskAndPartAsync();
		Logger.Info(ExecutionGuard.aup(249381544));
	}

	private void OpenDataChangedWatcher()
	{
		if (Timer == null)
		{
			Timer = new Timer();
			Timer.AutoReset = true;
			Timer.Interval = 3000.0;
			Timer.Elapsed += OnTimedEvent;
			Timer.Enabled = true;
			Timer.Start();
			Logger.Info(ExecutionGuard.aup(249381509));
		}
	}

	private void CloseDataChangedWatcher()
	{
		if (Timer != null)
		{
			Timer.Stop();
			Timer.Elapsed -= OnTimedEvent;
			Timer.Dispose();
			Timer = null;
			Logger.Info(ExecutionGuard.aup(249381735));
		}
	}

	/// <summary>
	/// The elapsed event arrives off the UI thread, so the toggle is sent to the UI thread. While
	/// steps may change, the guide alternates between its two steps every 3 seconds.
	/// </summary>
	private void OnTimedEvent(object source, ElapsedEventArgs e)
	{
		// Set when leaving the page and cleared in OnLoaded, so a leftover tick changes nothing.
		if (isLeavingPage)
		{
			Logger.Info(ExecutionGuard.aup(249381705));
		}
		else if (IsCanChangedGuidStep)
		{
			DispatcherHelper.SyncRunOnUI(delegate
			{
				IsRescueSystemStepOne = !IsRescueSystemStepOne;
			});
		}
	}

	private bool IsOutdatedPackage(string path)
	{
		// A null path is not treated as outdated.
		if (path == null)
		{
			return false;
		}
		return !path.EndsWith(PE2Backup7zFilePath);
	}

	private sealed partial class FormatTaskState
	{
		public RescueUsbViewModel owner;

		public string filePath;

		public Action onSuccess;

		public Action onFailure;

		public ErrorCode errorCode = ErrorCode.Failed_Unkonow;

		/// <summary>
		/// Formats the selected device through the disk service, writes the PE config onto the system
		/// disk's OS partition and burns the image; a failed format stops before the config and the burn.
		/// </summary>
		internal bool FormatAndBurn()
		{
			PipeStringState format = new PipeStringState { formatState = this };
			format.pipeResult = PipeClient.GetInstance().FormatDisk(new FormatMsg { Disk_info_old = owner.SelectDiskInfo, Is_quick = true }).Result;
			if (format.pipeResult == null || format.pipeResult.Error_code != ErrorCode.None)
			{
				errorCode = ErrorCode.Failed_Format;
				owner.IsBurnSuccess = false;
				return false;
			}
			owner.UpdateSitePEOSPathToConfigFile(PipeClient.GetInstance().CloneDisks()?.FirstOrDefault((DiskInfo d) => d.Is_system_disk));
			owner.CurrAction = ProgressStep.BURNISO;
			PipeCallState burn = new PipeCallState { pipeState = format };
			burn.pipeTask = PipeClient.GetInstance().StartBurn(new StartBurnMsg { Device_num = owner.SelectDiskInfo?.Index ?? -1, Image_path = filePath });
			PipeReturnResult<bool> result = burn.pipeTask.Result;
			owner.IsBurnSuccess = result != null && result.Error_code == ErrorCode.None;
			return owner.IsBurnSuccess;
		}

		internal void FinishBurn()
		{
			PipeClient.GetInstance().IsExcuting = false;
			(owner.IsBurnSuccess ? onSuccess : onFailure)?.Invoke();
		}
	}

	private sealed class PipeCallState
	{
		public Task<PipeReturnResult<bool>> pipeTask;

		public PipeStringState pipeState;
	}

	private sealed partial class ErrorReportState
	{
		public ErrorCode errorCode;

		public RescueUsbViewModel owner;

		internal void ShowFailure()
		{
			owner.FailReslut = errorCode;
			owner.PageViewType = MakeRescueUSBViewType.RescueUSBMakeFailed;
		}
	}

	private sealed class PipeStringState
	{
		public PipeReturnResult<string> pipeResult;

		public FormatTaskState formatState;
	}
}
