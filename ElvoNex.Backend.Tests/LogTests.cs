/*
 * Checks that LogSchreiber writes rows to the ilog table, which is emptied before each test,
 * including how long values are cut and which entries are skipped.
 */
using System;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class LogTests
    {
        public LogTests()
        {
            Datenbank.Leere("ilog");
        }

        private static object _Anzahl()
        {
            return Datenbank.Wert("SELECT COUNT(*) FROM ilog");
        }

        [Fact]
        public void LogSchreiberSchreibtEineZeileInIlog()
        {
            LogSchreiber.SchreibeLogEintrag(LogLevel.Warning, new string('x', 4100), "ein_sehr_langer_benutzername", "Test", new InvalidOperationException("kaputt"));

            Assert.Equal(1L, _Anzahl());
            // The expected string, traced: level WARN, logger Test, user name cut to its first 20
            // characters, the 4100-character entry stored as 4000 characters, the exception
            // message, and 1 when the date is within the last minute and the thread column is not
            // empty.
            Assert.Equal("WARN|Test|ein_sehr_langer_benu|4000|kaputt|1", Datenbank.Wert(
                "SELECT CONCAT_WS('|', ilog_level, ilog_logger, ilog_user, CHAR_LENGTH(ilog_eintrag), ilog_exception, ilog_datum > NOW() - INTERVAL 1 MINUTE AND ilog_thread <> '') FROM ilog"));
        }

        [Fact]
        public void LogSchreiberLaesstDebugIlogUndFehlerAus()
        {
            // A Debug entry is skipped while MySqlLoggingAktiviert is off. An Error entry whose
            // text is "INSERT ILOG (x)" is skipped too, so neither leaves a row.
            LogSchreiber.SchreibeLogEintrag(LogLevel.Debug, "nur mit MySqlLoggingAktiviert", "tester");
            LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "INSERT ILOG (x)", "tester");
            Assert.Equal(0L, _Anzahl());
            LogSchreiber.SchreibeLogEintrag(LogLevel.Immer, "immer", "tester");
            // LogLevel.Immer is stored with the level text FATAL.
            Assert.Equal("FATAL", Datenbank.Wert("SELECT ilog_level FROM ilog WHERE ilog_eintrag = 'immer'"));

            // MySqlLoggingAktiviert is static, so the finally block sets it back and later tests
            // see it off again.
            LogSchreiber.MySqlLoggingAktiviert = true;
            try
            {
                LogSchreiber.SchreibeLogEintrag(LogLevel.Debug, "jetzt", "tester");
            }
            finally
            {
                LogSchreiber.MySqlLoggingAktiviert = false;
            }

            Assert.Equal("DEBUG", Datenbank.Wert("SELECT ilog_level FROM ilog WHERE ilog_eintrag = 'jetzt'"));
        }
    }
}
