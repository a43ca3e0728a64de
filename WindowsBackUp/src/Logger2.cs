using NLog;
using TS.Base;
using LogLevel = TS.Base.LogLevel;

public sealed class Logger2 : ILogBase
{
    private static readonly Logger s_Logger = LogManager.GetCurrentClassLogger();
    private static readonly object syncRoot = new object();
    private static Logger2 _instance = null;

    /// <summary>
    /// Lazily creates one shared instance. The second check under the lock stops two threads from
    /// each creating one.
    /// </summary>
    public static Logger2 GetInstance()
    {
        if (_instance == null)
        {
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new Logger2();
            }
        }
        return _instance;
    }

    public void Log(object message, LogLevel logLevel = LogLevel.事件)
    {
        // Logging failures are swallowed so that logging never throws into the caller.
        try
        {
            switch (logLevel)
            {
                case LogLevel.事件:
                    s_Logger.Info(message);
                    break;
                case LogLevel.调试:
                    s_Logger.Debug(message);
                    break;
                case LogLevel.警告:
                    s_Logger.Warn(message);
                    break;
                case LogLevel.错误:
                    s_Logger.Error(message);
                    break;
                case LogLevel.致命:
                    s_Logger.Fatal(message);
                    break;
                // Levels not listed here are dropped silently.
                default:
                    break;
            }
        }
        catch { }
    }

    public void Info(string format, params object[] args)
    {
        try
        {
            s_Logger.Info(format, args);
        }
        catch { }
    }

    public void Error(string message, System.Exception ex)
    {
        try
        {
            // With the exception passed first, NLog records it together with its stack trace.
            s_Logger.Error(ex, message);
        }
        catch { }
    }
}
