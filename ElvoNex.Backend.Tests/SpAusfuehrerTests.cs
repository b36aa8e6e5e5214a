/*
 * Tests the stored-procedure runners through small subclasses that name a procedure and build its
 * parameters. The constructor empties refk and recreates two MySQL procedures. One inserts a refk
 * row for the given table name; the other selects its code as ErrorCode together with a text.
 * SpAusfuehrer reports a database exception as the result's Buchungsfehler.
 * SpAusfuehrerMitErgebnisErrorCode turns the ErrorCode it reads into a message through the
 * IErrorCodeUebersetzer it is given.
 */
using System.Data;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    /// <summary>
    /// The stored-procedure templates are abstract; these subclasses stand for their callers.
    /// </summary>
    public class SpAusfuehrerTests
    {
        /// <summary>
        /// Tabelle feeds the insert procedure and Code feeds the error-code procedure. Each
        /// subclass reads only its own field.
        /// </summary>
        public class Buchung : IBuchungsparameter
        {
            public string Tabelle;
            public byte Code;
        }

        private class TestBuchung : SpAusfuehrer<Buchung, Buchungsergebnis>
        {
            protected override void _SetzeSpAufruf()
            {
                _SpAufruf = "dbo.sp_Test_Buchung";
            }

            protected override IDataParameter[] _ErzeugeParameter(ServerParameter serverParameter, Buchung buchung)
            {
                // The parameter name matches the procedure's IN parameter, Tabelle.
                return new[] { _Abfrage.ErzeugeParameter("@Tabelle", buchung.Tabelle) };
            }
        }

        private class TestErrorCode : SpAusfuehrerMitErgebnisErrorCode<Buchung, Buchungsergebnis>
        {
            public TestErrorCode(IErrorCodeUebersetzer uebersetzer) : base(new DbZugriffMySql(), uebersetzer)
            {
            }

            protected override void _SetzeSpAufruf()
            {
                _SpAufruf = "dbo.sp_Test_ErrorCode";
            }

            protected override IDataParameter[] _ErzeugeParameter(ServerParameter serverParameter, Buchung buchung)
            {
                return new[] { _Abfrage.ErzeugeParameter("@Code", buchung.Code) };
            }
        }

        public SpAusfuehrerTests()
        {
            Datenbank.Leere("refk");
            // The procedure inserts a row with a fixed 1 in the first and third columns, so
            // calling it twice with the same table name makes MySQL reject the second insert.
            Datenbank.Fuehre("CREATE OR REPLACE PROCEDURE sp_Test_Buchung (IN Tabelle VARCHAR(50)) INSERT INTO refk VALUES (1, Tabelle, 1)");
            // The ErrorText is "Fehler " followed by the code, so code 7 yields "Fehler 7".
            Datenbank.Fuehre("CREATE OR REPLACE PROCEDURE sp_Test_ErrorCode (IN Code TINYINT UNSIGNED) SELECT Code AS ErrorCode, CONCAT('Fehler ', Code) AS ErrorText");
        }

        [Fact]
        public void SpAusfuehrerBuchtOderMeldetDieAusnahme()
        {
            var ausfuehrer = new TestBuchung();

            Assert.False(ausfuehrer.Execute(Datenbank.Parameter, new Buchung { Tabelle = "x" }).Buchungsfehler.HatFehler());
            Assert.Equal(1L, Datenbank.Wert("SELECT COUNT(*) FROM refk WHERE refk_tabelle = 'x'"));
            // The second booking for "x" is not thrown. Its "Duplicate entry" error comes back as
            // the Buchungsfehler.
            Assert.Contains("Duplicate entry", ausfuehrer.Execute(Datenbank.Parameter, new Buchung { Tabelle = "x" }).Buchungsfehler.ToString());
        }

        [Fact]
        public void ErrorCodeWirdZurFehlermeldung()
        {
            // Code 0 counts as success. Code 7 uses the procedure's ErrorText as the message.
            Assert.False(new TestErrorCode(new ErrorCodeUebersetzer()).Execute(Datenbank.Parameter, new Buchung { Code = 0 }).Buchungsfehler.HatFehler());
            Assert.Equal("Fehler 7", new TestErrorCode(new ErrorCodeUebersetzer()).Execute(Datenbank.Parameter, new Buchung { Code = 7 }).Buchungsfehler.ToString());
            // The Filialverschiebung translator replaces the procedure text with its own message
            // that includes the code.
            Assert.Equal("Die Filialverschiebung ist nicht möglich (Fehlercode 12).",
                new TestErrorCode(new ErrorCodeUebersetzerFilialverschiebung()).Execute(Datenbank.Parameter, new Buchung { Code = 12 }).Buchungsfehler.ToString());

            // A row that cannot be read leaves the connection free for the next call.
            var ausfuehrer = new TestErrorCode(new ErrorCodeUebersetzer());
            Datenbank.Fuehre("CREATE OR REPLACE PROCEDURE sp_Test_ErrorCode (IN Code TINYINT UNSIGNED) SELECT 'kein Code' AS ErrorCode, '' AS ErrorText");
            // A non-numeric ErrorCode is reported as an error, not thrown.
            Assert.True(ausfuehrer.Execute(Datenbank.Parameter, new Buchung { Code = 1 }).Buchungsfehler.HatFehler());
            // The procedure is restored, so the same runner can prove it still works.
            Datenbank.Fuehre("CREATE OR REPLACE PROCEDURE sp_Test_ErrorCode (IN Code TINYINT UNSIGNED) SELECT Code AS ErrorCode, CONCAT('Fehler ', Code) AS ErrorText");
            Assert.Equal("Fehler 3", ausfuehrer.Execute(Datenbank.Parameter, new Buchung { Code = 3 }).Buchungsfehler.ToString());
        }
    }
}
