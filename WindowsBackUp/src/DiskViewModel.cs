using System.Timers;
using TS.MvvmLight.Command;
using WindowsBackUp.Models.Enums;
using TS.MvvmLight.Messaging;

/// <summary>
/// 提示框基类
/// </summary>
public class DiskViewModel : FeedbackViewModelBase
{
    /// <summary>
    /// Every read of these properties builds a new command instance.
    /// </summary>
    public DelegateCommand ExecutePageUnLoaded
    {
        get
        {
            return new DelegateCommand(
               OnPageUnloaded);
        }
    }

    public DelegateCommand ExecuteRefreshDisk
    {
        get
        {
            return new DelegateCommand(
               OnRefreshDisk);
        }
    }

    public DelegateCommand<object> ExecuteDiskSelected
    {
        get
        {
            return new DelegateCommand<object>(
                OnPageUnloaded);
        }
    }

    public DelegateCommand<object> ExecutePartitionSelected
    {
        get
        {
            return new DelegateCommand<object>(
                OnRefreshDisk);
        }
    }


    public Timer RefreshTimer;

    private bool _isshowtoasttips;
    public bool IsShowToastTips
    {
        get { return _isshowtoasttips; }
        set
        {
            if (_isshowtoasttips != value)
            {
                _isshowtoasttips = value;
                RaisePropertyChanged("IsShowToastTips");
            }
        }
    }

    /// <summary>
    /// Unregistering first keeps repeated loads from stacking UpdateDisk handlers on this instance.
    /// One refresh then runs at once, without waiting for a message.
    /// </summary>
    public virtual void OnLoaded(object obj)
    {
        Messenger.Default.Unregister(this);
        Messenger.Default.Register<MsgType>(this, MsgType.UpdateDisk, UpdateDiskAndPartAsync, true);
        UpdateDiskAndPartAsync();
    }

    protected virtual void UpdateDiskAndPartAsync()
    {
    }

    protected virtual void OnPageUnloaded()
    {
    }

    protected virtual void OnRefreshDisk()
    {
    }

    protected virtual void OnPageUnloaded(object pa)
    {
    }

    protected virtual void OnRefreshDisk(object pa)
    {
    }

    public virtual bool CanUpdateDisk()
    {
        return true;
    }

    /// <summary>
    /// Interval is in milliseconds, so the value is taken as milliseconds; 3000 gives a
    /// three-second period. It must be greater than zero.
    /// </summary>
    protected virtual void StartTimer(int sec)
    {
        if (RefreshTimer == null)
        {
            RefreshTimer = new Timer();
            RefreshTimer.AutoReset = true;
            RefreshTimer.Elapsed += UpdateUI;
            RefreshTimer.Interval = sec;
            RefreshTimer.Enabled = true;
            RefreshTimer.Start();
        }
        else
        {
            // Restarts the existing timer with the new interval instead of adding a second Elapsed
            // handler.
            RefreshTimer.Stop();
            RefreshTimer.Interval = sec;
            RefreshTimer.Start();
        }
    }

    protected void StopTimer()
    {
        RefreshTimer?.Stop();
    }

    /// <summary>
    /// Called from the timer on a thread-pool thread. Polling stops, and OnDiskRefreshed runs, only
    /// once the service is not running.
    /// </summary>
    protected virtual void RefreshDiskInfo()
    {
        if (!SharedMemoryPipeClient.GetInstance().IsServiceRunning())
        {
            if (RefreshTimer != null)
            {
                RefreshTimer.Stop();
            }

            OnDiskRefreshed();
        }
    }

    protected virtual void OnDiskRefreshed()
    {
    }

    /// <summary>
    /// Each call restarts the 2000 ms one-shot timer, so the toast hides 2 seconds after the latest
    /// call.
    /// </summary>
    protected virtual void ShowToast()
    {
        IsShowToastTips = true;
        if (Timer == null)
        {
            Timer = new Timer();
            Timer.AutoReset = false;
            Timer.Elapsed += HideTips;
            Timer.Interval = 2000;
            Timer.Enabled = true;
            Timer.Start();
        }
        else
        {
            Timer.Stop();
            Timer.Start();
        }
    }

    private void UpdateDiskAndPartAsync(MsgType obj)
    {
        UpdateDiskAndPartAsync();
    }

    private void UpdateUI(object sender, ElapsedEventArgs e)
    {
        RefreshDiskInfo();
    }

    /// <summary>
    /// Runs on a timer thread, so the property change is raised off the UI thread.
    /// </summary>
    private void HideTips(object s, ElapsedEventArgs e)
    {
        IsShowToastTips = false;
    }
}
