/*
 * Logging service over Log entries whose overloads write either a message or an exception, at a
 * LogLevel where one is given, and are tied either to a ServerParameter or to a userId.
 */
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using System;

namespace ElvoNex.Logging
{
    public interface ILogService : IImplementation<Log>
    {        
        /// <summary>
        /// Every overload defaults logger to "IPOS", so callers pass it only to tag a different
        /// source.
        /// </summary>
        void SchreibeLogEintrag(ServerParameter parameter, LogLevel level, string eintrag, string logger = "IPOS");

        void SchreibeLogEintrag(LogLevel level, string eintrag, string userId, string logger = "IPOS", Exception exception = null);
        
        void SchreibeException(Exception exception, string userId, string logger = "IPOS");

        void SchreibeException(LogLevel level, Exception exception, string userId, string logger = "IPOS");

        /// <summary>
        /// Takes a FehlerObjekt and returns one, so a caller can log an error and pass it on in a
        /// single expression.
        /// </summary>
        FehlerObjekt SchreibeLogEintragUndGebeFehlerObjektZurueck(ServerParameter parameter, FehlerObjekt fehler, string logger = "IPOS");

        /// <summary>
        /// Unlike the ILogMapper method of the same name, this takes no ServerParameter, only the
        /// userId.
        /// </summary>
        string HoleAktuellenFehlerFuerBenutzer(string userId);
    }
}
