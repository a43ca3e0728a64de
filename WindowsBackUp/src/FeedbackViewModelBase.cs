using TS.MvvmLight;
using WindowsBackUp.Views;

public abstract class FeedbackViewModelBase : ViewModelBase
{
    public System.Timers.Timer Timer;
    protected NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    protected FeedbackViewModelBase()
    {
    }

    /// <summary>
    /// Exposes the language singleton so that views can bind to it.
    /// </summary>
    public LanguageManager Language => LanguageManager.Instance;
}
