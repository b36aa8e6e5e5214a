/*
 * Exercises the abstract base classes through small subclasses. These cover a DbContext built by
 * DbKontextFabrik and a list processor that sends key statements along with its batch. They also
 * cover a DTO mapper whose SQL texts come from overridden hooks, exception handling that turns
 * exceptions into Ergebnis values, a translating validator, a sort-column lookup and an adapter
 * with empty answers. The constructor resets refk to four rows: alpha, beta and gamma with 1 to 3
 * for mandant 1, and delta for mandant 2. The expected texts assume the German resources.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using ElvoNex.Datenzugriff;
using ElvoNex.GlobaleDefinitionen;
using ElvoNex.Resourcen;
using GlobaleDefinitionen;
using Implementationen;
using MySql.Data.MySqlClient;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    /// <summary>
    /// The abstract base classes are made for the product's other services; the subclasses here
    /// stand for those callers.
    /// </summary>
    public class BasisklassenTests
    {
        public class Kontext : DbContext
        {
            public Kontext(DbConnection verbindung, bool besitztVerbindung) : base(verbindung, besitztVerbindung)
            {
            }
        }

        public class SchluesselZeile
        {
            public string refk_tabelle { get; set; }
            public int refk_schluessel { get; set; }
        }

        /// <summary>
        /// Only the SQL texts matter for these tests, so key checks and additional statements are
        /// left empty.
        /// </summary>
        private class SchluesselDtoMapper : DatenMapperDto<SchluesselZeile>
        {
            protected override void _PruefeSchluesselFelder(SchluesselZeile element)
            {
            }

            protected override void _DefiniereGenerierteSqlStatements()
            {
                _SqlSelectAlle = "SELECT refk_tabelle, refk_schluessel FROM dbo.refk WHERE refk_mandant = @Mandant";
                _SqlSelectKurzliste = "SELECT refk_tabelle FROM dbo.refk WHERE refk_mandant = @Mandant";
                // The base class fills the two format placeholders. The calls below pass a row
                // limit and an optional extra condition.
                _SqlSelectSuchergebnis = "SELECT TOP {0} refk_tabelle, refk_schluessel FROM dbo.refk WHERE refk_mandant = @Mandant AND refk_tabelle LIKE @SuchText{1} ORDER BY refk_tabelle";
            }

            protected override void _DefiniereZusaetzlicheSqlStatements()
            {
            }
        }

        private class Behandlung : BehandleErgebnisExceptionBasis
        {
            /// <summary>
            /// Calls the protected handler with the shared test parameter so the test can inspect
            /// the resulting Ergebnis.
            /// </summary>
            public Ergebnis<int> Behandle(Exception ausnahme) => _BehandleTypedException<int>(Datenbank.Parameter, ausnahme);
        }

        private class Validator : ModelStateValidator<string>
        {
            public Validator() : base(new WinWaResourcenManager())
            {
            }

            protected override bool _IsModelStateValid(ServerParameter parameter, string item)
            {
                // Records one error as a resource key with two arguments and always rejects. The
                // test expects the key translated with both arguments inserted.
                _AddFehler(parameter, "FehlerBeimDateiuploadVonXNachY", item, "ziel");
                return false;
            }
        }

        private class Auswertung : InventurAuswertungenAbfragenBase
        {
            /// <summary>
            /// Makes the protected column lookup reachable from the test.
            /// </summary>
            public string Spalte(string schluessel) => _ErmittleSortierungSpalteAnhandEnum(schluessel);
        }

        /// <summary>
        /// Overrides nothing, so every call reaches the adapter's default answers.
        /// </summary>
        private class LeererService : ImplementationBasisAdapter<Opti>
        {
        }

        public BasisklassenTests()
        {
            Datenbank.Leere("refk");
            Datenbank.Fuehre("INSERT refk VALUES (1, 'alpha', 1), (1, 'beta', 2), (1, 'gamma', 3), (2, 'delta', 4)");
        }

        [Fact]
        public void KontextFabrikBautDenKontextAufDerVerbindung()
        {
            var verbindung = new MySqlConnection(ConfigurationManager.AppSettings["MySqlConnection"]);
            // The context is expected to hold the very connection object that was passed in.
            using (var kontext = new DbKontextFabrik().Erstelle<Kontext>(verbindung))
            {
                Assert.Same(verbindung, kontext.Database.Connection);
                Assert.Null(kontext.Database.Log);
                // Database.Log is null on a new context and is set by ZeigeSql.
                kontext.ZeigeSql();
                Assert.NotNull(kontext.Database.Log);
            }
        }

        [Fact]
        public void VerschluesselteListenverarbeitungSchicktSchluesselMit()
        {
            // Here the key texts only create and drop a temporary table. The test checks that the
            // batch still succeeds with them.
            var verarbeitung = new DatenEncMapperListenVerarbeitung<Reql>
            {
                Abfrage = new AbfragenAusfuehrer(new DbZugriffMySql()),
                SqlKeyOpen = "CREATE TEMPORARY TABLE schluessel (wert INT);",
                SqlKeyClose = "DROP TEMPORARY TABLE schluessel",
            };
            // The last argument is the statement that each Verarbeite call fills with its
            // parameters.
            verarbeitung.Initialisiere(Datenbank.Parameter, 40, 100, 1, "INSERT dbo.refk (refk_mandant, refk_tabelle, refk_schluessel) VALUES (@Mandant, @Tabelle, 9)");
            foreach (var tabelle in new[] { "x", "y" })
            {
                verarbeitung.Verarbeite(new[] { verarbeitung.Abfrage.ErzeugeParameter("@Mandant", 3), verarbeitung.Abfrage.ErzeugeParameter("@Tabelle", tabelle) });
            }

            // After this call both rows for mandant 3 must be in the table.
            verarbeitung.FuehreAusstehendeAenderungenDurch();

            // Passes the error text as the failure message, so a failing run shows its cause.
            Assert.False(verarbeitung.AktuelleFehlermeldungen.HatFehler(), verarbeitung.AktuelleFehlermeldungen.ToString());
            Assert.Equal("x,y", Datenbank.Wert("SELECT GROUP_CONCAT(refk_tabelle ORDER BY refk_tabelle) FROM refk WHERE refk_mandant = 3"));
        }

        [Fact]
        public void DtoMapperGibtListenZurueck()
        {
            var mapper = new SchluesselDtoMapper();

            Assert.Equal(new[] { "alpha1", "beta2", "gamma3" }, mapper.HoleAlle(Datenbank.Parameter).Select(z => z.refk_tabelle + z.refk_schluessel).OrderBy(x => x));
            // Kurzliste selects only refk_tabelle, so refk_schluessel keeps its default of 0.
            Assert.Equal(new[] { "alpha0", "beta0", "gamma0" }, mapper.HoleKurzliste(Datenbank.Parameter).Select(z => z.refk_tabelle + z.refk_schluessel).OrderBy(x => x));
            // The filter is built from an expression. Requiring refk_schluessel to equal 2 leaves
            // only beta.
            Assert.Equal(new[] { "beta" }, mapper.HoleAlleFuerFilter(Datenbank.Parameter, Filterkriterium.FilterkriterienFuer<SchluesselZeile>(Filtertyp.UND, Operator.Gleich, z => z.refk_schluessel, 2)).Select(z => z.refk_tabelle));
            // Alpha, beta and gamma all end in a. The extra condition refk_schluessel <> 2 removes
            // beta, leaving alpha and gamma.
            Assert.Equal(new[] { "alpha", "gamma" }, mapper.HoleSuchergebnis(Datenbank.Parameter, "*a", 5, "refk_schluessel <> 2").Select(z => z.refk_tabelle));
            // With a limit of 1 and ordering by refk_tabelle, only alpha remains.
            Assert.Equal(new[] { "alpha" }, mapper.HoleSuchergebnis(Datenbank.Parameter, "*a", 1).Select(z => z.refk_tabelle));
        }

        [Fact]
        public void ErgebnisExceptionsWerdenZuFehlschlaegen()
        {
            // An ErgebnisFehler counts as an expected failure: the Ergebnis is faulty but not
            // fatal, and it carries the exception's message.
            var erwartet = new Behandlung().Behandle(new ErgebnisFehler("Sortierung fehlt"));
            Assert.True(erwartet.Fehlerhaft());
            Assert.False(erwartet.FatalFehlerhaft());
            Assert.Equal("Sortierung fehlt", erwartet.Fehler);

            // ilog is emptied so that the single row read below is the one written by this call.
            Datenbank.Leere("ilog");
            // Any other exception counts as fatal. Its message is kept out of Fehler and is
            // written to ilog instead.
            var unerwartet = new Behandlung().Behandle(new InvalidOperationException("intern"));
            Assert.True(unerwartet.FatalFehlerhaft());
            Assert.Equal("", unerwartet.Fehler);
            Assert.Equal("intern", Datenbank.Wert("SELECT ilog_exception FROM ilog"));
        }

        [Fact]
        public void ValidatorUebersetztSeineFehler()
        {
            var validator = new Validator();

            // With a null parameter the message is the one about missing server parameters, not
            // the one the override adds.
            Assert.False(validator.IsValid(null, "x"));
            Assert.Equal("Die Serverparameter sind nicht gesetzt.", validator.Fehler.ToString());
            Assert.False(validator.IsValid(Datenbank.Parameter, "quelle"));
            Assert.Equal("Fehler beim Dateiupload von quelle nach ziel.", validator.Fehler.ToString());
        }

        [Fact]
        public void AuswertungKenntNurIhreSortierungen()
        {
            // Known keys map to column names, and an unknown key throws ErgebnisFehler.
            Assert.Equal("agru_anr", new Auswertung().Spalte("Artikelnr"));
            Assert.Equal("wgru_bez", new Auswertung().Spalte("Warengruppe"));
            Assert.Throws<ErgebnisFehler>(() => new Auswertung().Spalte("Preis"));
        }

        [Fact]
        public void AdapterAntwortetLeer()
        {
            IImplementation<Opti> service = new LeererService();
            // The adapter accepts initialisation with null.
            service.InitialisiereImplementation(null);

            // Every read returns an empty list and every write reports no error.
            Assert.Empty(service.HoleAlle(Datenbank.Parameter));
            Assert.Empty(service.HoleKurzliste(Datenbank.Parameter));
            Assert.Empty(service.HoleAlleFuerFilter(Datenbank.Parameter, null));
            Assert.Empty(service.HoleSuchergebnis(Datenbank.Parameter, "", 1));
            Assert.Empty(service.HoleSuchergebnisMitFilter(Datenbank.Parameter, "", 1, ""));
            Assert.False(service.Speichere(Datenbank.Parameter, new Opti()).HatFehler());
            Assert.False(service.SpeichereOderAktualisiere(Datenbank.Parameter, new Opti(), null).HatFehler());
            Assert.False(service.SpeichereListe(Datenbank.Parameter, new List<Opti>()).HatFehler());
            Assert.False(service.Loesche(Datenbank.Parameter, new Opti()).HatFehler());
            Assert.False(service.LoescheFuerFilter(Datenbank.Parameter, null).HatFehler());
        }
    }
}
