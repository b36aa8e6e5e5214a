/*
 * Maps Log objects to the ilog table. It inserts one row per entry and reads the newest exception
 * text a user logged within the last minute. Saving always forces new-row status, so only the
 * insert statement is defined. Deleting takes no parameters, and validation comes from
 * LogPruefung.
 */
using System;
using System.Data;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace ElvoNex.Logging
{
    public class LogMapper : DatenMapper<Log>, ILogMapper
    {
        public LogMapper()
            : this(DatenzugriffFabrik.Erzeuge<IDbZugriff>())
        {
        }

        public LogMapper(IDbZugriff dbZugriff)
            : base(dbZugriff)
        {
            // Set on the access object at construction, so every statement of this mapper runs
            // with this flag.
            dbZugriff.NichtInTransaktionEinschliessen = true;
        }

        protected override void _DefiniereGenerierteSqlStatements()
        {
            // Only an insert is defined, which matches Speichere forcing every element to be new.
            _SqlInsert = @"
INSERT ilog (ilog_datum, ilog_thread, ilog_level, ilog_logger, ilog_eintrag, ilog_exception, ilog_user)
     VALUES (@Datum, @Thread, @Level, @Logger, @Eintrag, @Exception, @User)";
        }

        protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(Log element)
        {
            return new[]
                   {
                       Abfragen.ErzeugeParameter("@Datum", element.Datum),
                       Abfragen.ErzeugeParameter("@Thread", element.Thread),
                       Abfragen.ErzeugeParameter("@Level", element.Level),
                       Abfragen.ErzeugeParameter("@Logger", element.Logger),
                       Abfragen.ErzeugeParameter("@Eintrag", element.Eintrag),
                       Abfragen.ErzeugeParameter("@Exception", element.Exception),
                       Abfragen.ErzeugeParameter("@User", element.User)
                   };
        }

        public override void Speichere(ServerParameter serverParameter, Log element)
        {
            // Every log entry is a new row, whatever status the caller set.
            element.Status = ElementStatus.Neu;
            base.Speichere(serverParameter, element);
        }

        public string HoleAktuellenFehlerFuerBenutzer(ServerParameter serverParameter, string userId)
        {
            // Newest ilog_exception for the user among rows dated within the last minute of the
            // SQL Server clock. For example, an entry from 90 seconds ago is not found.
            var statement = @"select top 1 ilog_exception from ilog
                where ilog_user = @User
                and ilog_datum > DATEADD(MINUTE, -1, GETDATE())
                order by ilog_datum desc";
            var para = new[]
                       {
                           Abfragen.ErzeugeParameter("@User", userId)
                       };
            // The as cast yields null when the result is not a string, e.g. when no value came
            // back.
            return Abfragen.ErmittleWertAusStatement(serverParameter, statement, para, CommandType.Text) as string;
        }

        /// <summary>
        /// Log entries are never deleted one by one, so no key is needed.
        /// </summary>
        protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(Log element)
        {
            return new IDataParameter[0];
        }

        protected override void _SetzeAktuelleFehlermeldungenFuer(Log element)
        {
            // LogPruefung supplies the validation errors, so an entry with an empty Eintrag is
            // reported.
            AktuelleFehlermeldungen = new LogPruefung().Pruefe(element);
        }

        /// <summary>
        /// Empty: log rows have no key fields to check.
        /// </summary>
        protected override void _PruefeSchluesselFelder(Log element)
        {
        }
    }
}
