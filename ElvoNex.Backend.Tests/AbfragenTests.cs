/*
 * Tests AbfragenAusfuehrer, its extended variant and ZweiWerteMapper against the refk table. The
 * constructor empties refk and refills it with four rows before each test, since xUnit creates a
 * new instance per test. Three rows belong to mandant 1 and one to mandant 2, and every count and
 * value in the assertions follows from that data. The tests cover mapping rows to objects by
 * column name and parameters given as a dictionary or as an IDataParameter array. They also cover
 * scalar and non-query results, and failing statements that throw to the caller while leaving the
 * connection closed.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElvoNex.Datenzugriff;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class AbfragenTests
    {
        /// <summary>
        /// The property names equal the refk column names, which is how the mapping finds them.
        /// </summary>
        public class Schluessel
        {
            public string refk_tabelle { get; set; }
            public int refk_schluessel { get; set; }
        }

        /// <summary>
        /// Declares refk_schluessel as string although the column holds numbers, so mapping into it
        /// is expected to fail.
        /// </summary>
        public class FalscherTyp
        {
            public string refk_schluessel { get; set; }
        }

        public AbfragenTests()
        {
            Datenbank.Leere("refk");
            // Values are in the order mandant, tabelle, schluessel. Mandant 1 gets a, b and c with
            // 10, 20 and 30; mandant 2 gets d with 40.
            Datenbank.Fuehre("INSERT refk VALUES (1, 'a', 10), (1, 'b', 20), (1, 'c', 30), (2, 'd', 40)");
        }

        [Fact]
        public void AbfragenAusfuehrerLiestUndSchreibt()
        {
            var abfragen = new AbfragenAusfuehrer();
            var mandant = new Dictionary<string, object> { { "@Mandant", (byte)1 } };
            const string select = "SELECT refk_tabelle, refk_schluessel FROM refk WHERE refk_mandant = @Mandant ORDER BY refk_tabelle";

            var alle = abfragen.ErmittleObjektAusStatement<Schluessel>(Datenbank.Parameter, select, mandant);
            Assert.Equal(new[] { "a10", "b20", "c30" }, alle.Select(s => s.refk_tabelle + s.refk_schluessel));
            // The trailing argument limits the rows read, so only two of the three mandant-1 rows
            // come back.
            Assert.Equal(2, abfragen.ErmittleObjektAusStatement<Schluessel>(Datenbank.Parameter, select, mandant, CommandType.Text, 2).Count);

            var parameter = new[] { abfragen.ErzeugeParameter("@Tabelle", "b") };
            // FuehreStatementAus returns the number of affected rows, and only row b matches.
            Assert.Equal(1, abfragen.FuehreStatementAus(Datenbank.Parameter, "UPDATE refk SET refk_schluessel = 21 WHERE refk_tabelle = @Tabelle", parameter));
            Assert.Equal(21, abfragen.ErmittleWertAusStatement(Datenbank.Parameter, "SELECT refk_schluessel FROM refk WHERE refk_tabelle = @Tabelle", new[] { abfragen.ErzeugeParameter("@Tabelle", "b") }));
            // An empty parameter array is allowed, and the scalar keeps its database type, here a
            // DateTime.
            Assert.IsType<System.DateTime>(abfragen.ErmittleWertAusStatement(Datenbank.Parameter, "SELECT GetDate()", new IDataParameter[0]));

            // ErmittleWert reads a named column of the current row, so Read has to come first. The
            // using block disposes the reader.
            using (var reader = abfragen.ErstelleReader(Datenbank.Parameter, select, mandant))
            {
                Assert.True(reader.Read());
                Assert.Equal("a", abfragen.ErmittleWert<string>(reader, "refk_tabelle"));
            }

            // Same select, but mandant 2 is passed as an IDataParameter array, so the only row is
            // d with 40.
            using (var reader = abfragen.ErstelleReader(Datenbank.Parameter, select, new[] { abfragen.ErzeugeParameter("@Mandant", (byte)2) }))
            {
                Assert.True(reader.Read());
                Assert.Equal(40, abfragen.ErmittleWert<int>(reader, "refk_schluessel"));
            }
        }

        [Fact]
        public void FehlerSchliessenDieVerbindungUndErreichenDenAufrufer()
        {
            // The test keeps its own DbZugriffMySql so it can ask that same object for its
            // connection state after each failure.
            var db = new DbZugriffMySql();
            var abfragen = new AbfragenAusfuehrer(db);
            var keine = new IDataParameter[0];

            // This statement is expected to fail in the database. The assertion after it requires
            // the connection to be closed again.
            Assert.ThrowsAny<System.Exception>(() => abfragen.FuehreStatementAus(Datenbank.Parameter, "INSERT refk VALUES (1, 'a', 1)", keine));
            Assert.Equal(ConnectionState.Closed, db.HoleConnection(Datenbank.Parameter).State);
            Assert.ThrowsAny<System.Exception>(() => abfragen.ErmittleWertAusStatement(Datenbank.Parameter, "SELECT fehlt FROM refk", keine));
            Assert.Equal(ConnectionState.Closed, db.HoleConnection(Datenbank.Parameter).State);
            // Mapping the numeric column into a string property is expected to throw.
            Assert.ThrowsAny<System.Exception>(() => abfragen.ErmittleObjektAusStatement<FalscherTyp>(Datenbank.Parameter, "SELECT refk_schluessel FROM refk", keine));
        }

        [Fact]
        public void ErweiterterAusfuehrerLiestNurTypisiert()
        {
            // This variant receives its data access through Initialisiere instead of the
            // constructor.
            var abfragen = new AbfragenAusfuehrerExtended();
            abfragen.Initialisiere(new DbZugriffMySql());
            var mandant = new Dictionary<string, object> { { "@Mandant", (byte)2 } };

            // The typed ErstelleReader overload is allowed, while the untyped one below must throw
            // InvalidExpressionException.
            using (var reader = abfragen.ErstelleReader<Schluessel>(Datenbank.Parameter, "SELECT * FROM refk WHERE refk_mandant = @Mandant", mandant))
            {
                Assert.True(reader.Read());
                Assert.Equal("d", abfragen.ErzeugeDatenObjektAus<Schluessel>(reader).refk_tabelle);
            }

            Assert.Throws<InvalidExpressionException>(() => abfragen.ErstelleReader(Datenbank.Parameter, "SELECT 1", mandant));
        }

        [Fact]
        public void ZweiWerteMapperLiestTextUndWert()
        {
            // ZweiWerteMapper maps the columns aliased Text and Wert. With @Ab set to 20, rows of
            // both mandants qualify, giving b, c and d in value order.
            var werte = new ZweiWerteMapper().HoleAlleFuer(Datenbank.Parameter, new[] { new AbfragenAusfuehrer().ErzeugeParameter("@Ab", 20) },
                "SELECT refk_tabelle AS Text, refk_schluessel AS Wert FROM refk WHERE refk_schluessel >= @Ab ORDER BY refk_schluessel");

            Assert.Equal(new[] { "b:20", "c:30", "d:40" }, werte.Select(w => w.Text + ":" + w.Wert));
        }
    }
}
