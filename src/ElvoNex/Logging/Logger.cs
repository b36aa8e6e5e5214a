/*
 * Static front for database logging: each call creates a new LogImplementation and passes its
 * arguments on. An empty logger name is replaced by the shared Loggername, which starts out empty.
 */
using System;
using GlobaleDefinitionen;

namespace ElvoNex.Logging
{
    public static class Logger
    {
        /// <summary>
        /// Process-wide default logger name; changing it affects every later call that passes no
        /// name.
        /// </summary>
        public static string Loggername = string.Empty;

        public static void SchreibeLogEintrag(ServerParameter parameter, LogLevel level, string eintrag, string logger = "")
        {
            logger = _ErmittleLogger(logger);
            SchreibeLogEintrag(level, eintrag, parameter.UserId, logger);
        }

        public static void SchreibeLogEintrag(LogLevel level, string eintrag, string userId, string logger = "", Exception exception = null)
        {
            logger = _ErmittleLogger(logger);
            new LogImplementation().SchreibeLogEintrag(level, eintrag, userId, logger, exception);
        }

        public static void SchreibeException(Exception exception, string userId, string logger = "")
        {
            logger = _ErmittleLogger(logger);
            new LogImplementation().SchreibeException(exception, userId, logger);
        }

        public static void SchreibeException(LogLevel level, Exception exception, string userId, string logger = "")
        {
            logger = _ErmittleLogger(logger);
            new LogImplementation().SchreibeException(level, exception, userId, logger);
        }

        public static FehlerObjekt SchreibeLogEintragUndGebeFehlerObjektZurueck(ServerParameter parameter, FehlerObjekt fehler)
        {
            // Always uses Loggername, because this overload takes no logger argument.
            return new LogImplementation().SchreibeLogEintragUndGebeFehlerObjektZurueck(parameter, fehler, Loggername);
        }

        private static string _ErmittleLogger(string logger)
        {
            // Null or empty names fall back to Loggername: "" becomes Loggername, while "FTP"
            // stays "FTP".
            return string.IsNullOrEmpty(logger) ? Loggername : logger;
        }
    }
}
