// Stand-in for the maker's TS.Base library: the logger interface that the client's loggers
// implement and hand to the other stand-ins, its log levels, and the marker interface of the
// client's usage-report class.
using System;

namespace TS.Base
{
    public interface ILogBase
    {
        void Log(object message, LogLevel level = LogLevel.事件);

        void Info(string format, params object[] args);

        void Error(string message, Exception ex);
    }

    /// <summary>The client names the levels both ways (Logger2.cs and AppLogger.cs); each pair is one level.</summary>
    public enum LogLevel
    {
        事件,
        调试,
        警告,
        错误,
        致命,
        Info = 事件,
        Debug = 调试,
        Warn = 警告,
        Error = 错误,
        Fatal = 致命
    }

    public interface IGABase
    {
    }
}
