/*
 * Logging contract with five severities from Debug to Fatal, each taking a message object and an
 * Exception, plus a UserId that can be read and set.
 */
using System;

namespace ElvoNex.Logging
{
    /// <summary>
    /// interface ILogger
    /// </summary>
    public interface ILogger
    {
        void Debug(Object message, Exception exception);

        void Info(Object message, Exception exception);

        void Warn(Object message, Exception exception);

        void Error(Object message, Exception exception);

        void Fatal(Object message, Exception exception);

        string UserId { get; set; }
    }
}
