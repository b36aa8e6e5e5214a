/*
 * Checks the login services and mappers against a test database: each test inserts its rows with
 * plain SQL, calls the code under test and asserts what it reads or writes. The cases cover
 * finding a login's server and database by the dealer id at the front of the login, counting,
 * storing and filtering app licenses, and handing out running keys per table and mandant.
 */
using System;
using System.Linq;
using ElvoNex.Datenzugriff;
using ElvoNex.UserLogin;
using GlobaleDefinitionen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class UserLoginTests
    {
        public UserLoginTests()
        {
            // xUnit builds a new instance for every test, so these tables are emptied before each
            // one and rows from one test never reach another.
            Datenbank.Leere("isvr", "benu", "lize", "licl", "refk");
        }

        [Fact]
        public void ErmitteltDatenbankUndUserZumDomainlogin()
        {
            Datenbank.Fuehre("INSERT isvr VALUES ('AB1', 'server1', 'db1'), ('XY', 'server2', 'db2')");
            Datenbank.Fuehre("INSERT benu VALUES (12, 'AB1meier', 'de')");
            var service = new UserImplementation();

            // AB1meier starts with the stored id AB1 and gets server1 and db1; CDmeier matches no
            // row and gives null.
            var isvr = service.ErmittleDatenbank("AB1meier");
            Assert.Equal("server1/db1/AB1", isvr.isvr_servername + "/" + isvr.isvr_datenbankname + "/" + isvr.isvr_haendlerid);
            Assert.Null(service.ErmittleDatenbank("CDmeier"));

            var user = service.ErmittleUserFuerDomainlogin("AB1meier");
            Assert.Equal("Server server1, Datenbank db1, HändlerId AB1, Domainlogin AB1meier, UserId 12, Sprache de", user.ToString());
            // A passed Isvr replaces the lookup, so the database name comes from it.
            Assert.Equal("db9", service.ErmittleUserFuerDomainlogin("AB1meier", new Isvr { isvr_datenbankname = "db9" }).Datenbankname);
            // XY has a server row but there is no benu row for XYmueller, and that alone gives
            // null.
            Assert.Null(service.ErmittleUserFuerDomainlogin("XYmueller"));
            Assert.Null(service.ErmittleUserFuerDomainlogin("CDmeier"));
        }

        [Fact]
        public void LiestUndSpeichertLizenzen()
        {
            var mapper = new AppLizenzMapper();
            Assert.Equal(0, mapper.ErmittleAnzahlAppLizenzen(Datenbank.Parameter));
            Datenbank.Fuehre("INSERT lize VALUES (3)");
            Assert.Equal(3, mapper.ErmittleAnzahlAppLizenzen(Datenbank.Parameter));

            mapper.Speichere(Datenbank.Parameter, new AppLizenz { Mandant = 1, Modulname = "Umsatz", Uuid = "geraet-1" });
            mapper.Speichere(Datenbank.Parameter, new AppLizenz { Mandant = 2, Modulname = "Kasse", Uuid = "geraet-2" });
            Assert.False(mapper.AktuelleFehlermeldungen.HatFehler());
            // Mandant 0 is reported as an error, and the list read below shows the row was not
            // stored.
            mapper.Speichere(Datenbank.Parameter, new AppLizenz { Mandant = 0, Modulname = "Umsatz", Uuid = "geraet-3" });
            Assert.True(mapper.AktuelleFehlermeldungen.HatFehler());

            Assert.Equal(new[] { "1 Umsatz geraet-1", "2 Kasse geraet-2" }, mapper.ErmittleAppLizenzen(Datenbank.Parameter).Select(l => l.Mandant + " " + l.Modulname + " " + l.Uuid).OrderBy(x => x));
            Assert.Equal(new[] { "geraet-1" }, mapper.ErmittleAktivierteLizenzen(Datenbank.Parameter, "Umsatz").Select(l => l.Uuid));
        }

        [Fact]
        public void SchluesselGeneratorGibtFortlaufendeSchluessel()
        {
            var generator = new SchluesselGenerator("kund");

            // Keys count up per table and mandant: a second call gives 2, another mandant or
            // another table starts again at 1, and an empty table name throws ArgumentException.
            Assert.Equal(1, generator.HoleSchluesselFuer(Datenbank.Parameter));
            Assert.Equal(2, generator.HoleSchluesselFuer(Datenbank.Parameter));
            Assert.Equal(1, generator.HoleSchluesselFuer(new ServerParameter { Mandant = 2 }));
            Assert.Equal(1, new SchluesselGeneratorBasis(new DbZugriffMySql()).HoleSchluesselFuer(Datenbank.Parameter, "auft"));
            Assert.Throws<ArgumentException>(() => new SchluesselGenerator("").HoleSchluesselFuer(Datenbank.Parameter));
        }
    }
}
