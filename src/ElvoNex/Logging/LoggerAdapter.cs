/*
 * Adapts the ILogger methods to LogLevel values and forwards them to the static Logger, so
 * LogSchreiber's default output ends up in the database. Fatal maps to FatalError.
 */
using System;

namespace ElvoNex.Logging
{
    public class LoggerAdapter : ILogger
    {
        private readonly string _Logger;

        public LoggerAdapter(string logger)
        {
            _Logger = logger;
        }

        public string UserId { get; set; }

        public void Debug(object message, Exception exception)
        {
            _Log(LogLevel.Debug, message, exception);
        }

        public void Error(object message, Exception exception)
        {
            _Log(LogLevel.Error, message, exception);
        }

        public void Fatal(object message, Exception exception)
        {
            _Log(LogLevel.FatalError, message, exception);
        }

        public void Info(object message, Exception exception)
        {
            _Log(LogLevel.Info, message, exception);
        }

        public void Warn(object message, Exception exception)
        {
            _Log(LogLevel.Warning, message, exception);
        }

        private void _Log(LogLevel level, object message, Exception exception)
        {
            // A null message and a null UserId become empty strings before forwarding; any other
            // message is turned into text with ToString.
            Logger.SchreibeLogEintrag(level, message == null ? string.Empty : message.ToString(), UserId ?? string.Empty, _Logger, exception);
        }
    }
}
