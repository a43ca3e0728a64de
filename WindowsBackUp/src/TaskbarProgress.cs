using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Shell;
using WindowsBackUp.Views;

public static partial class TaskbarProgress
{
    private static TaskbarItemInfo taskbarItemInfo;
    private static SynchronizationContext syncContext;
    private static TrayIconControl shellView;
    private static TaskbarItemProgressState progressState = TaskbarItemProgressState.None;
    private static double progressValue = 0;

    /// <summary>
    /// OnBlink runs asynchronously on the UI thread; the caller does not wait for it.
    /// </summary>
    public static void DispatchBlinkAction()
    {
        TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(OnBlink);
    }

    public static void DispatchClearAction()
    {
        TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(OnClear);
    }

    /// <summary>
    /// Captures the UI context and the main window's taskbar item, then adds the shell view to
    /// the main window's root grid.
    /// </summary>
    private static void OnBlink()
    {
        var window = Application.Current?.MainWindow;
        if (window == null)
        {
            return;
        }

        syncContext = SynchronizationContext.Current;
        if (window.TaskbarItemInfo == null)
        {
            window.TaskbarItemInfo = new TaskbarItemInfo();
        }
        taskbarItemInfo = window.TaskbarItemInfo;
        if (window.Content is Grid grid)
        {
            AddShellView(grid);
        }
    }

    private static void OnClear()
    {
        OnClear(null);
    }

    private static void OnClear(object state)
    {
        if (Application.Current?.MainWindow?.Content is Grid grid)
        {
            ResetShellView(grid);
        }
    }

    public static void PostToSyncContext()
    {
        try
        {
            // Nothing is posted while no shell view exists.
            if (shellView == null)
            {
                AppLogger3.LogDebug("invoker is null");
                return;
            }

            syncContext?.Post(OnClear, null);
        }
        catch (Exception e)
        {
            AppLogger3.LogError("post to sync context failed, " + e.Message);
        }
    }

    private static void ResetShellView(Grid grid)
    {
        // shellView is read when the lambda runs on the UI thread, not when this is called.
        TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(() => RemoveShellView(shellView, grid));
    }

    private static void RemoveShellView(TrayIconControl view, Grid grid)
    {
        try
        {
            if (view == null)
            {
                AppLogger3.LogWarn("invoker is null");
                return;
            }

            AppLogger3.LogInfo("bnb disposing");
            // Blinking, menu and triggers are detached before the view leaves the grid, then its
            // DataContext is cleared.
            view.TrayIcon.IsBlink = false;

            if (view.TrayIcon.ContextMenu != null)
            {
                view.TrayIcon.ContextMenu = null;
                AppLogger3.LogDebug("bnb disposing context menu");
            }

            var triggers = Interaction.GetTriggers(view.TrayIcon);
            if (triggers != null)
            {
                triggers.Clear();
                AppLogger3.LogDebug("bnb disposing triggers");
            }

            if (grid.Children.Contains(view))
            {
                grid.Children.Remove(view);
                AppLogger3.LogDebug("bnb disposing from panel");
            }

            view.DataContext = null;
            AppLogger3.LogDebug("Invoker data context has been disposed");
            if (view.TrayIcon != null)
            {
                view.TrayIcon.Text = string.Empty;
                view.TrayIcon.Icon = null;
                AppLogger3.LogDebug("bnb disposing msg");
                Task.Delay(100).
                    ContinueWith(t => { Debug.WriteLine("bnb disposing message is cleanded"); },
                        TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        catch (Exception e)
        {
            AppLogger3.LogError("b0x exception, " + e.Message);
        }
    }

    private static void AddShellView(Grid grid)
    {
        // The shell view shares the main window's DataContext, so it is not created without one.
        if (Application.Current?.MainWindow?.DataContext == null)
        {
            AppLogger3.LogError("The main window data context is null");
            return;
        }

        shellView = new TrayIconControl();
        shellView.DataContext = Application.Current.MainWindow.DataContext;
        // Tray text and blink come from the view model only when it is a MainViewModel.
        if (Application.Current.MainWindow.DataContext is MainViewModel viewModel)
        {
            shellView.TrayIcon.Text = viewModel.IsNotifyBlink ? LanguageManager.Translate("How can I help you, sir?") : string.Empty;
            shellView.TrayIcon.IsBlink = viewModel.IsNotifyBlink;
        }

        grid.Children.Add(shellView);
        Panel.SetZIndex(shellView, 0);
    }

    public static void DispatchOverlayAction()
    {
        TS.MvvmLight.Threading.DispatcherHelper.AsyncRunOnUI(() =>
        {
            if (Application.Current.Windows.Count == 0)
            {
                Application.Current.Shutdown();
            }

            Application.Current.Shutdown();
        });
    }

    public static TaskbarItemProgressState GetProgressState() { return progressState; }
    /// <summary>
    /// Only a change is pushed. If it cannot be shown yet, the stored value still changes, so
    /// setting the same state again later does not push it.
    /// </summary>
    public static void SetProgressState(TaskbarItemProgressState state)
    {
        if (progressState != state)
        {
            progressState = state;
            ApplyProgressState(state);
        }
    }

    public static double GetProgressValue()
    {
        return progressValue;
    }

    /// <summary>
    /// Same rule as SetProgressState: equal values are not posted again.
    /// </summary>
    public static void SetProgressValue(double value)
    {
        if (progressValue != value)
        {
            progressValue = value;
            ApplyProgressValue(value);
        }
    }

    private static void ApplyProgressState(TaskbarItemProgressState state)
    {
        try
        {
            if (taskbarItemInfo == null)
                return;
            // The taskbar object is updated through the captured context instead of on the
            // caller's thread; without a context nothing is shown.
            syncContext?.Post(o => { taskbarItemInfo.ProgressState = state; }, null);
        }
        catch { }
    }

    private static void ApplyProgressValue(double value)
    {
        try
        {
            if (taskbarItemInfo == null)
                return;
            // Exceptions here are swallowed, so a failed post only leaves the taskbar showing an
            // older value.
            syncContext?.Post(o => { taskbarItemInfo.ProgressValue = value; }, null);
        }
        catch { }
    }
}
