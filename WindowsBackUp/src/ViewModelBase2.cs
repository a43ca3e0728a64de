using System.Timers;

/// <summary>
/// 页面视图模型基类
/// Base of the page view models that are shown and left through the page lifecycle:
/// OnLoaded(object) runs the load-side hooks in order, OnUnloaded the unload-side hooks.
/// Derived pages override only the hooks they need; every hook is empty here except
/// RestoreView, which resets the form.
/// </summary>
public abstract class ViewModelBase2 : BaseViewModel
{
    /// <summary>
    /// One-shot timer armed by StartTimer; OnTimeout runs when it elapses.
    /// </summary>
    private Timer timeoutTimer;

    public ViewModelBase2()
    {
    }

    /// <summary>
    /// 页面加载: DiskViewModel's load (UpdateDisk registration and a first disk refresh), then
    /// OnLoaded(), PageLoad, PageMsgInitialize and OnPageInvoke, in that order, each with the
    /// parameter the page was opened with where it takes one.
    /// </summary>
    public override void OnLoaded(object parameter)
    {
        base.OnLoaded(parameter);
        OnLoaded();
        PageLoad();
        PageMsgInitialize(parameter);
        OnPageInvoke(parameter);
    }

    /// <summary>
    /// 页面卸载: OnPageUnloading, PageUnload and OnDeactivated, then the timer is closed and
    /// OnCleanup runs.
    /// </summary>
    public virtual void OnUnloaded()
    {
        OnPageUnloading();
        PageUnload();
        OnDeactivated();
        CloseTimer();
        OnCleanup();
    }

    protected virtual void OnLoaded()
    {
    }

    protected virtual void PageLoad()
    {
    }

    /// <summary>
    /// 接收页面切换时传入的参数
    /// </summary>
    public virtual void PageMsgInitialize(object parameter)
    {
    }

    public virtual void OnPageInvoke(object parameter)
    {
    }

    protected virtual void OnPageUnloading()
    {
    }

    protected virtual void PageUnload()
    {
    }

    protected virtual void OnDeactivated()
    {
    }

    protected virtual void OnCleanup()
    {
    }

    /// <summary>
    /// 部分界面信息重置
    /// </summary>
    protected virtual void ResetForm()
    {
    }

    /// <summary>
    /// 界面信息恢复 (returning to the main page): the form is reset.
    /// </summary>
    protected virtual void RestoreView()
    {
        ResetForm();
    }

    /// <summary>
    /// 是否需要取消跳转回主界面. The base page always lets the main page be shown.
    /// </summary>
    public virtual bool CancelSkipToMain()
    {
        return true;
    }

    /// <summary>
    /// Arms the one-shot timeout of a pending request; the value is in milliseconds. Calling it
    /// again restarts the timeout with the new interval.
    /// </summary>
    protected virtual void StartTimer(int sec)
    {
        if (timeoutTimer == null)
        {
            timeoutTimer = new Timer();
            timeoutTimer.AutoReset = false;
            timeoutTimer.Elapsed += OnTimerElapsed;
        }
        timeoutTimer.Stop();
        timeoutTimer.Interval = sec;
        timeoutTimer.Start();
    }

    /// <summary>
    /// Stops the timeout; the reply arrived or the page is left.
    /// </summary>
    protected virtual void CloseTimer()
    {
        timeoutTimer?.Stop();
    }

    /// <summary>
    /// Runs on a thread-pool thread when the timeout elapses without CloseTimer.
    /// </summary>
    protected virtual void OnTimeout()
    {
        Logger.Warn("等待回复超时");
    }

    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        OnTimeout();
    }
}
