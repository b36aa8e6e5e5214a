/*
 * Static entry point for logging. Each public method takes a lock, joins the message with any
 * exception's message and stack trace, and passes the result to _Schreibe. _Schreibe drops
 * filtered entries, substitutes a diagnostic text when there is nothing to log, truncates, and
 * dispatches by level to the logger that the replaceable Log factory returns. By default that is a
 * LoggerAdapter, which forwards to Logger and from there to the database. Exceptions inside
 * _Schreibe are swallowed, so a failed write does not reach the caller.
 */
using System;
using System.Configuration;
using GlobaleDefinitionen;

namespace ElvoNex
{
    public static class LogSchreiber
    {
        /// <summary>
        /// Serializes all writes made through this class.
        /// </summary>
        public static object loggerLock = new object();
        public static bool MySqlLoggingAktiviert;
        internal static bool _IstInitialisiert;
        /// <summary>
        /// Can be replaced to redirect output; it is called once per written entry with the logger
        /// name.
        /// </summary>
        public static Func<string, Logging.ILogger> Log = logger => new Logging.LoggerAdapter(logger);

        private static void _Initialisiere()
        {
            if (_IstInitialisiert)
                return;
            // Set before the setting is read, so the configuration is read at most once. Setting
            // it back to false makes the next write read the setting again.
            _IstInitialisiert = true;
            var einstellung = ConfigurationManager.AppSettings["MySqlLoggingAktiviert"];
            // Enabled only for TRUE in any letter case, e.g. "true" or "True"; a missing or
            // different value disables it.
            MySqlLoggingAktiviert = !string.IsNullOrEmpty(einstellung) && einstellung.ToUpper().Equals("TRUE");
        }

        public static void SchreibeLogEintrag(LogLevel level, string eintrag, string userId, string logger = "IPOS", Exception exception = null)
        {
            lock (loggerLock)
            {
                var msgeintrag = _ErmittleExceptionMessageUndStacktrace(exception);
                // With an exception the text becomes entry # message # stack trace, e.g. "Upload #
                // Timeout # at ...".
                if (msgeintrag != null)
                    eintrag = $"{eintrag} # {msgeintrag}";
                _Schreibe(level, eintrag, userId, logger, exception);
            }
        }

        public static void SchreibeLogEintragMitStacktrace(LogLevel level, string eintrag, string userId, string logger = "IPOS", Exception exception = null)
        {
            lock (loggerLock)
            {
                var msgeintrag = _ErmittleExceptionMessageUndStacktrace(exception);
                if (msgeintrag != null)
                    eintrag = $"{eintrag} # {msgeintrag}";
                _Schreibe(level, eintrag, userId, logger, exception);
            }
        }

        public static void SchreibeException(Exception exception, string userId, string logger = "IPOS")
        {
            lock (loggerLock)
            {
                // C# locks are reentrant, so the nested overload can take the same lock again on
                // this thread.
                SchreibeException(LogLevel.Error, exception, userId, logger);
            }
        }

        public static void SchreibeException(LogLevel level, Exception exception, string userId, string logger = "IPOS")
        {
            lock (loggerLock)
            {
                _Schreibe(level, _ErmittleExceptionMessageUndStacktrace(exception), userId, logger, exception);
            }
        }

        private static string _ErmittleExceptionMessageUndStacktrace(Exception exception)
        {
            if (exception == null)
                return null;
            return _ErmittleEintragAusMessageUndStacktrace(exception.Message, exception.StackTrace);
        }

        private static string _ErmittleEintragAusMessageUndStacktrace(string message, string stacktrace)
        {
            return $"{message} # {stacktrace}";
        }

        private static bool _SindEintragOderExceptionGefuellt(string eintrag, Exception exception)
        {
            return !string.IsNullOrWhiteSpace(eintrag) || exception != null;
        }

        private static void _Schreibe(LogLevel level, string eintrag, string userId, string logger, Exception exception = null)
        {
            try
            {
                // Entries whose upper-cased text contains "ILOG " are dropped. LogMapper writes
                // into a table named ilog, so, for example, an error text quoting its insert
                // statement is not logged again.
                if (!string.IsNullOrWhiteSpace(eintrag) && eintrag.ToUpper().Contains("ILOG "))
                    return;
                if (!_SindEintragOderExceptionGefuellt(eintrag, exception))
                {
                    // An empty call becomes an Error entry describing itself, with the current
                    // call stack attached. SchreibeLogEintragUndGebeFehlerObjektZurueck reaches
                    // this for a null or error-free FehlerObjekt.
                    eintrag = _ErmittleEintragAusMessageUndStacktrace("Der LogSchreiber wurde ohne Eintrag und Exception aufgerufen.", LoggingExtensions.ErmittleStackTrace());
                    level = LogLevel.Error;
                }
                if (string.IsNullOrWhiteSpace(eintrag) && exception != null)
                    eintrag = exception.Message;
                _Initialisiere();
                // The prefix is added before truncation, so it counts toward the 4000-character
                // limit.
                if (level == LogLevel.FatalError)
                    eintrag = $"UserID: {userId}, Nachricht: {eintrag}";
                userId = _KuerzeUserId(userId);
                eintrag = _KuerzeLogEintrag(eintrag);
                var logging = Log(logger);
                logging.UserId = userId;
                switch (level)
                {
                    case LogLevel.Debug:
                        // Debug entries are written only when the setting is enabled; the other
                        // levels are not gated.
                        if (MySqlLoggingAktiviert)
                            logging.Debug(eintrag, exception);
                        break;
                    case LogLevel.Info:
                        logging.Info(eintrag, exception);
                        break;
                    case LogLevel.Warning:
                        logging.Warn(eintrag, exception);
                        break;
                    case LogLevel.Error:
                        logging.Error(eintrag, exception);
                        break;
                    case LogLevel.FatalError:
                    // Immer, above FatalError, is written at the highest level the logger has.
                    case LogLevel.Immer:
                        logging.Fatal(eintrag, exception);
                        break;
                    default:
                        // Thrown inside the try, so the catch swallows an unknown level and
                        // nothing is written.
                        throw new ArgumentOutOfRangeException(nameof(level));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private static string _KuerzeLogEintrag(string eintrag)
        {
            // Entries are capped at 4000 characters and user ids at 20 below; null passes through.
            if (eintrag != null && eintrag.Length > 4000)
                eintrag = eintrag.Substring(0, 4000);
            return eintrag;
        }

        private static string _KuerzeUserId(string userId)
        {
            if (userId != null && userId.Length > 20)
                userId = userId.Substring(0, 20);
            return userId;
        }

        public static FehlerObjekt SchreibeLogEintragUndGebeFehlerObjektZurueck(ServerParameter parameter, FehlerObjekt fehler)
        {
            // A null or error-free object is logged through SchreibeException(null), which
            // produces the diagnostic entry in _Schreibe; otherwise the error text is logged at
            // Error level.
            if (fehler == null || !fehler.HatFehler())
                SchreibeException(null, parameter.UserId);
            else
                SchreibeLogEintrag(LogLevel.Error, fehler.ToString(), parameter.UserId);
            return fehler;
        }
    }
}
