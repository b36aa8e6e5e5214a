/*
 * Exercises the database access paths: the static Anwendungsdaten.DbVerbindung decides which
 * IDbZugriff DatenzugriffFabrik creates, and the tests check ODBC's rewriting of named parameters
 * into positional ones, SQL Server parameter types and date limits, the encryption statement
 * helpers, literal filters and the filter placeholder helpers. Anwendungsdaten values are static
 * and shared with every later test, so each test that changes them puts the MySql defaults back in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ElvoNex.Backend.Basis;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class ZugriffswegeTests
    {
        public ZugriffswegeTests()
        {
            Datenbank.Leere("opti", "refk");
        }

        [Fact]
        public void OptionWirdUeberOdbcGelesen()
        {
            // Both rows belong to option 600 and differ in a key column and in their value; the
            // read below is expected to give 7, not 6.
            Datenbank.Fuehre("INSERT opti VALUES (1, 600, 0, '', 'Test', 'I', '6', 0, NOW(), NULL), (1, 600, 7, 'IPOS_RZ', 'Test', 'I', '7', 0, NOW(), NULL)");
            Anwendungsdaten.DbVerbindung = DatenbankVerbindung.Odbc;
            // The host leaves the standard connection string empty, so DbZugriffOdbc builds it from its settings.
            Anwendungsdaten.OdbcStandardConnectionString = null;
            try
            {
                Assert.IsType<DbZugriffOdbc>(DatenzugriffFabrik.Erzeuge<IDbZugriff>());
                Assert.Equal(7, new OptiImplementation().HoleIntWert(Datenbank.Parameter, 600));
                Assert.Equal("Test", new OptiImplementation().HoleOptionenMitKeyListeFuer(Datenbank.Parameter, "600").Single().opti_bezeichnung);
            }
            finally
            {
                // Restores the defaults the other tests run with, even when an assertion failed.
                Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
                Anwendungsdaten.OdbcStandardConnectionString = "DSN=WinWa;";
            }
        }

        [Fact]
        public void OdbcOrdnetParameterNachDemStatement()
        {
            var odbc = new DbZugriffOdbc();
            var a = odbc.ErzeugeParameter("@A", 1);
            var b = odbc.ErzeugeParameter("@B", "zwei");

            // Order follows first appearance in the statement: @B, @A, @B gives b then a, without
            // a second b.
            var sortiert = odbc.SortiereParameterFuerStatement("SELECT @B, @A, @B", new[] { a, b });
            Assert.Equal(new[] { b, a }, sortiert);
            var befehl = odbc.HoleCommand(Datenbank.Parameter, "SELECT @B, @A", sortiert);
            // Each named parameter becomes ?, and the parameters are renamed p1, p2 in statement
            // order.
            Assert.Equal("SELECT ?, ?", befehl.CommandText);
            Assert.Equal(new object[] { "p1", "zwei", "p2", 1 }, befehl.Parameters.Cast<IDataParameter>().SelectMany(p => new[] { p.ParameterName, p.Value }));
            // A name in the statement with no matching parameter throws.
            Assert.Throws<InvalidDataException>(() => odbc.SortiereParameterFuerStatement("SELECT @C", new[] { a }));

            // Unsorted, with a parameter the statement does not name.
            befehl = odbc.HoleCommand(Datenbank.Parameter, "SELECT @B, @A", new[] { odbc.ErzeugeParameter("@A", 1), odbc.ErzeugeParameter("@C", 3), odbc.ErzeugeParameter("@B", "zwei") });
            // HoleCommand sorts by itself and drops @C, leaving the values zwei and 1.
            Assert.Equal(new object[] { "zwei", 1 }, befehl.Parameters.Cast<IDataParameter>().Select(p => p.Value));
            // A name used twice, and one that begins another.
            var abfragen = new AbfragenAusfuehrer(odbc);
            // The result bab shows that @FP10 binds b at both places and that @FP1 is not matched
            // inside @FP10.
            Assert.Equal("bab", abfragen.ErmittleWertAusStatement(Datenbank.Parameter, "SELECT CONCAT(@FP10, @FP1, @FP10)", new[] { odbc.ErzeugeParameter("@FP1", "a"), odbc.ErzeugeParameter("@FP10", "b") }));
        }

        [Fact]
        public void SqlServerZugriffBautParameterUndVerbindung()
        {
            Anwendungsdaten.DbVerbindung = DatenbankVerbindung.SqlServer;
            try
            {
                var sql = Assert.IsType<DbZugriffSql>(DatenzugriffFabrik.Erzeuge<IDbZugriff>());
                Assert.Equal(SqlDbType.VarChar, ((SqlParameter)sql.ErzeugeParameter("@Name", "x")).SqlDbType);
                // A late date is capped at the limit the test expects, and a very early one is
                // raised past a lower limit.
                Assert.Equal(new DateTime(2079, 6, 1), sql.ErzeugeParameter("@Datum", new DateTime(2100, 1, 1)).Value);
                Assert.True((DateTime)sql.ErzeugeParameter("@Datum", new DateTime(1800, 1, 1)).Value > new DateTime(2000, 1, 1));

                var abfragen = new AbfragenAusfuehrer(sql);
                // For this parameter name and a text with an umlaut, the test expects NVarChar
                // sized to the six characters.
                var nchar = (SqlParameter)abfragen.ErzeugeParameter("@ReqlAction", "Müller");
                Assert.Equal(SqlDbType.NVarChar, nchar.SqlDbType);
                Assert.Equal(6, nchar.Size);
                // A FilterWert entry is expected to become a VarChar parameter, like a plain
                // string.
                var filterWert = (SqlParameter)abfragen.ErzeugeParameterAus(new Dictionary<string, object> { { "@FP1", new FilterWert { Wert = "ab" } } }).Single();
                Assert.Equal(SqlDbType.VarChar, filterWert.SqlDbType);

                // Changing the server writes a log entry, which goes to MariaDB again.
                Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
                // The default server gives the configured DefaultConnection unchanged; any other
                // server gets a string built from server and database name.
                Assert.Equal(ConfigurationManager.AppSettings["DefaultConnection"], sql.HoleConnection(new ServerParameter { DbServer = Settings.DefaultDb }).ConnectionString);
                Assert.Contains("Data Source=srv1;initial catalog=db1", sql.HoleConnection(new ServerParameter { DbServer = "srv1", DbName = "db1" }).ConnectionString);
            }
            finally
            {
                Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
            }
        }

        [Fact]
        public void VerschluesselungsHelferSchreibenDasStatement()
        {
            Assert.Equal("OPEN SYMMETRIC KEY [KEY_FENNEBEX_DSGVO] DECRYPTION BY CERTIFICATE CERT_FENNEBEX_DSGVO; SELECT 1; CLOSE SYMMETRIC KEY [KEY_FENNEBEX_DSGVO];",
                EncryptionMapperHelper.PasseStatementAn("SELECT 1"));
            // Each encrypted column is wrapped in its own DECRYPTBYKEY cast; adre_firma is not
            // matched inside adre_firma2.
            Assert.Equal("CAST(DECRYPTBYKEY(adre_firma) AS varchar(60)) + CAST(DECRYPTBYKEY(adre_firma2) AS varchar(60))",
                FilterEncWandler.WandleFilter("adre_firma + adre_firma2"));
            Assert.StartsWith("(CASE WHEN ISNUMERIC(CAST(DECRYPTBYKEY(adre_plz) AS char(8)))", FilterEncWandler.WandleFilterAdrePlzKundSuch("adre_plz"));
        }

        [Fact]
        public void FilterOhneParameterSchreibtLiterale()
        {
            var kultur = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under German culture a decimal would print with a comma, so the expected 3.5
                // shows that literals are written independent of the current culture.
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                var wandler = new FilterWandlerOhneParameter();
                wandler.Wandle(new List<Filterkriterium>
                {
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.Gleich, "name", "O'Neil"),
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.Gleich, "preis", 3.5m),
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.Gleich, "aktiv", true),
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.SelectIn, "wert", new object[] { 1, "a", null }),
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.IstNull, "leer", null),
                    Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.Gleich, "datum", new DateTime(2026, 1, 31, 10, 5, 0)),
                });
                // Traced: the quote is doubled, true becomes 1, null inside IN stays null, IS NULL
                // takes no value, and the date is written as yyyy/MM/ddTHH:mm:ss.
                Assert.Equal("name = 'O''Neil' AND preis = 3.5 AND aktiv = 1 AND wert IN (1,'a',null) AND leer IS NULL AND datum = '2026/01/31T10:05:00'", wandler.WhereStatement);
                Assert.Empty(wandler.Parameterliste);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        [Fact]
        public void DbQueryExtensionsSetzenFilterEin()
        {
            var filter = new List<Filterkriterium> { Filterkriterium.FilterkriteriumFuer(Filtertyp.UND, Operator.Gleich, "a", 5) };

            // The placeholder becomes the WHERE text with @FP1; with no criteria the statement
            // keeps its placeholder.
            Assert.Equal("SELECT * FROM t WHERE a = @FP1 ORDER BY a", DbQueryExtensions.AendereSqlStatementAnhandFilterkriterien("SELECT * FROM t WHERE <<Filter>> ORDER BY a", filter, "<<Filter>>"));
            Assert.Equal("SELECT 1 <<Filter>>", DbQueryExtensions.AendereSqlStatementAnhandFilterkriterien("SELECT 1 <<Filter>>", new List<Filterkriterium>(), "<<Filter>>"));

            // Numbering starts after 10, so the single criterion becomes @FP11, listed after the
            // given @X.
            var parameter = DbQueryExtensions.ErstelleSqlParameter(DbQueryExtensions.ErstelleFilterWandler(filter, 10), new[] { new SqlParameter("@X", 1) });
            Assert.Equal(new object[] { "@X", 1, "@FP11", 5 }, parameter.SelectMany(p => new[] { p.ParameterName, p.Value }));
            Assert.Equal(new object[] { "@X", 1, "@FP11", 5 }, DbQueryExtensions.WandleIDataParameterZuObjektParameter(parameter).Cast<SqlParameter>().SelectMany(p => new[] { p.ParameterName, p.Value }));

            var woerter = new List<string> { "a", "bb", "cc", "ddd" }.AsQueryable();
            // Every expression is applied as a condition: length 2 leaves bb and cc, and the
            // second drops bb.
            Assert.Equal(new[] { "cc" }, woerter.ErstelleAbfrageFuer(new List<System.Linq.Expressions.Expression<Func<string, bool>>> { x => x.Length == 2, x => x != "bb" }));
        }
    }
}
