/// <summary>
/// Base of the settings and file-restore view models: DiskViewModel (property change
/// notification, Logger, Language, and the page hooks, so that MainViewModel can hold a page built
/// on it as its current page) plus the lower-case logger name those classes use.
/// </summary>
public abstract class BaseViewModel : DiskViewModel
{
    /// <summary>
    /// The same NLog logger as Logger.
    /// </summary>
    protected NLog.ILogger logger => Logger;

    protected BaseViewModel()
    {
    }
}
