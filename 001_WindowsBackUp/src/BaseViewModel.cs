/// <summary>
/// Base of the settings and file-restore view models: FeedbackViewModelBase (property change
/// notification, Logger, Language) plus the lower-case logger name those classes use.
/// </summary>
public abstract class BaseViewModel : FeedbackViewModelBase
{
    /// <summary>
    /// The same NLog logger as Logger.
    /// </summary>
    protected NLog.ILogger logger => Logger;

    protected BaseViewModel()
    {
    }
}
