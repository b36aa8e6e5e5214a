/*
 * Writes log entries as rows to the default database. Every public method funnels into _Schreibe,
 * which builds a Log from the level, text, user and exception and saves it through the base class
 * and ILogMapper. The database named by Settings.DefaultDb is used whatever the caller's
 * ServerParameter says; the parameter supplies only the user id. Failures while saving are
 * swallowed. The same store can be read back for a user's most recent exception text.
 */
using System;
using System.Globalization;
using System.Threading;
using Implementationen;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Logging
{
    public class LogImplementation : ImplementationenBasis<Log, ILogMapper>, ILogService
    {
        public LogImplementation()
            : this(new LogMapper())
        {
        }

        public LogImplementation(ILogMapper mapper)
            : base(mapper)
        {
        }

        public LogImplementation(ILogMapper mapper, IDbSessionFactory sessionFactory)
            : base(mapper, sessionFactory)
        {
        }

        public void SchreibeLogEintrag(ServerParameter parameter, LogLevel level, string eintrag, string logger = "IPOS")
        {
            // Only the user id is taken from the parameter.
            SchreibeLogEintrag(level, eintrag, parameter.UserId, logger);
        }

        public void SchreibeLogEintrag(LogLevel level, string eintrag, string userId, string logger = "IPOS", Exception exception = null)
        {
            _Schreibe(level, eintrag, userId, logger, exception);
        }

        public void SchreibeException(Exception exception, string userId, string logger = "IPOS")
        {
            SchreibeException(LogLevel.Error, exception, userId, logger);
        }

        public void SchreibeException(LogLevel level, Exception exception, string userId, string logger = "IPOS")
        {
            // The exception's message becomes the entry text. The same message is also stored in
            // the Exception column, cut to 2000 characters.
            _Schreibe(level, exception.Message, userId, logger, exception);
        }

        public FehlerObjekt SchreibeLogEintragUndGebeFehlerObjektZurueck(ServerParameter parameter, FehlerObjekt fehler, string logger = "IPOS")
        {
            // Always logs at Error level with the FehlerObjekt's ToString, whether or not it holds
            // errors.
            SchreibeLogEintrag(LogLevel.Error, fehler.ToString(), parameter.UserId, logger);
            return fehler;
        }

        public string HoleAktuellenFehlerFuerBenutzer(string userId)
        {
            return Mapper.HoleAktuellenFehlerFuerBenutzer(new ServerParameter { DbServer = Settings.DefaultDb }, userId);
        }

        private void _Schreibe(LogLevel level, string eintrag, string userId, string logger, Exception exception)
        {
            try
            {
                // Same filter as in LogSchreiber: text containing "ILOG " in any letter case is
                // not stored.
                if (!string.IsNullOrWhiteSpace(eintrag) && eintrag.ToUpper().Contains("ILOG "))
                    return;
                var log = _ErstelleLogFuer(logger, level, userId, eintrag, exception);
                Speichere(new ServerParameter { DbServer = Settings.DefaultDb }, log);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private Log _ErstelleLogFuer(string logger, LogLevel level, string userId, string eintrag, Exception exception)
        {
            // The thread id is formatted with the invariant culture, e.g. "7". The entry is capped
            // at 4000 characters and the exception message at 2000; without an exception an empty
            // string is stored, not null.
            return new Log
            {
                Datum = DateTime.Now,
                Thread = Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture),
                Logger = logger,
                Level = _ErmittleLogLevelFuer(level),
                User = userId,
                Eintrag = _Kuerze(eintrag, 4000),
                Exception = _Kuerze(exception?.Message ?? string.Empty, 2000)
            };
        }

        private string _Kuerze(string eintrag, int laenge)
        {
            // Null, empty or short enough strings are returned unchanged; only longer ones are cut
            // with Left.
            return string.IsNullOrEmpty(eintrag) || eintrag.Length <= laenge ? eintrag : eintrag.Left(laenge);
        }

        private string _ErmittleLogLevelFuer(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    return "DEBUG";
                case LogLevel.Info:
                    return "INFO";
                case LogLevel.Warning:
                    return "WARN";
                case LogLevel.Error:
                    return "ERROR";
                case LogLevel.FatalError:
                // FatalError and Immer are both stored as FATAL.
                case LogLevel.Immer:
                    return "FATAL";
                default:
                    // Thrown inside the try of _Schreibe, so an unknown level means no row is
                    // written.
                    throw new ArgumentOutOfRangeException(nameof(level));
            }
        }
    }
}
