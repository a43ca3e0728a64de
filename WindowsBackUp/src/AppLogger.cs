/*
 * A process-wide logger that wraps one NLog logger and implements ILogBase. GetInstance creates
 * the single instance lazily using double-checked locking. Every method swallows its own
 * exceptions, so a logging failure never reaches callers.
 */
using System;
using NLog;
using TS.Base;
using LogLevel = TS.Base.LogLevel;

/// <summary>
/// 日志
/// </summary>
public sealed class AppLogger : ILogBase
{
    private static AppLogger _instance;

    /// <summary>
    /// GetCurrentClassLogger names the logger after this class, so every message from every caller
    /// carries that one logger name.
    /// </summary>
    private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

    private static readonly object _syncRoot = new object();

    public static AppLogger GetInstance()
    {
        if (_instance == null)
        {
            lock (_syncRoot)
            {
                // This second check inside the lock stops two threads that both saw null from
                // creating two instances.
                if (_instance == null)
                {
                    _instance = new AppLogger();
                }
            }
        }
        return _instance;
    }

    public void Error(string message, Exception exception)
    {
        try
        {
            _logger.Error(exception, message);
        }
        catch
        {
        }
    }

    public void Info(string message, params object[] args)
    {
        try
        {
            // args are handed to NLog as the message's format arguments.
            _logger.Info(message, args);
        }
        catch
        {
        }
    }

    public void Log(object message, LogLevel level = LogLevel.Info)
    {
        try
        {
            // A level with no matching case writes nothing.
            switch (level)
            {
                case LogLevel.Info:
                    _logger.Info(message);
                    break;
                case LogLevel.Debug:
                    _logger.Debug(message);
                    break;
                case LogLevel.Warn:
                    _logger.Warn(message);
                    break;
                case LogLevel.Error:
                    _logger.Error(message);
                    break;
                case LogLevel.Fatal:
                    _logger.Fatal(message);
                    break;
            }
        }
        catch
        {
        }
    }
}
