/*
 * Tests OptiImplementation against rows that are inserted straight into the opti table, which is
 * emptied before each test. _Option writes a row for Mandant 1 with an option number, user id, PC
 * name, value and an optional system-wide flag; the other columns are fixed. The tests cover which
 * row wins when an option has several rows, typed reads with their fallbacks, and saving for the
 * user, system-wide or as default. They also cover key-list queries and the domain login settings.
 */
using System;
using System.Linq;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class OptiTests
    {
        public OptiTests()
        {
            Datenbank.Leere("opti");
        }

        private static void _Option(short option, short userid, string pcname, string wert, bool? systemweit = null)
        {
            // The values follow the table's column order, and @p0 to @p4 bind the arguments in
            // order. A null systemweit becomes NULL.
            Datenbank.Fuehre("INSERT opti VALUES (1, @p0, @p1, @p2, 'Test', 'I', @p3, 0, NOW(), @p4)", option, userid, pcname, wert, systemweit);
        }

        [Fact]
        public void LiestOptionNachVorrang()
        {
            _Option(100, 0, "", "1");
            _Option(100, 3, "IPOS_RZ", "3");
            var service = new OptiImplementation();

            // Only the default row (user 0) and a row of user 3 exist, so the result is 1. Another
            // user's row is ignored even on the same PC name.
            Assert.Equal(1, service.HoleIntWert(Datenbank.Parameter, 100));

            _Option(100, 7, "IPOS_RZ", "7");
            // The caller's own row, user 7 on IPOS_RZ, now wins over the default and gives 7.
            Assert.Equal(7, service.HoleIntWert(Datenbank.Parameter, 100));

            _Option(100, 0, "SERVER", "9", true);
            // A system-wide row wins over both and gives 9. The missing option 101 reads as 0, or
            // as the default that is passed in.
            Assert.Equal(9, service.HoleIntWert(Datenbank.Parameter, 100));
            Assert.Equal(0, service.HoleIntWert(Datenbank.Parameter, 101));
            Assert.Equal(42, service.HoleIntWertMitDefault(Datenbank.Parameter, 101, 42));
        }

        [Fact]
        public void LiestOptionenAlsTypenOderStandardwert()
        {
            _Option(110, 0, "", "Text");
            _Option(111, 0, "", "1");
            _Option(112, 0, "", "31.01.2026");
            _Option(113, 0, "", "abc");
            var service = new OptiImplementation();

            Assert.Equal("Text", service.HoleStringWert(Datenbank.Parameter, 110));
            Assert.True(service.HoleBoolWert(Datenbank.Parameter, 111));
            // The stored text "31.01.2026" is read as day.month.year.
            Assert.Equal(new DateTime(2026, 1, 31), service.HoleDateTimeWert(Datenbank.Parameter, 112));
            // A value that is not a number reads as 0 instead of throwing.
            Assert.Equal(0, service.HoleIntWert(Datenbank.Parameter, 113));
            Assert.Equal("", service.HoleStringWert(Datenbank.Parameter, 119));
            // A missing date option falls back to 1900-01-01.
            Assert.Equal(new DateTime(1900, 1, 1), service.HoleDateTimeWert(Datenbank.Parameter, 119));
            Assert.Equal("d", service.HoleStringWertMitDefault(Datenbank.Parameter, 119, "d"));
            Assert.True(service.HoleBoolWertMitDefault(Datenbank.Parameter, 119, true));
            Assert.Equal(new DateTime(2000, 1, 1), service.HoleDateTimeWertMitDefault(Datenbank.Parameter, 119, new DateTime(2000, 1, 1)));
        }

        private static string _Wert(short option, short userid)
        {
            return (string)Datenbank.Wert("SELECT opti_wert FROM opti WHERE opti_option = @p0 AND opti_userid = @p1", option, userid);
        }

        [Fact]
        public void SpeichertOptionFuerDenUser()
        {
            _Option(200, 0, "", "alt");
            var service = new OptiImplementation();

            // Only a default row exists for option 200. Saving creates a row for the caller, user
            // 7 with PC name IPOS_RZ, and leaves the default row as it was.
            Assert.False(service.Speichere(Datenbank.Parameter, new Opti { opti_option = 200, opti_wert = "neu" }).HatFehler());
            Assert.Equal("neu", _Wert(200, 7));
            Assert.Equal("IPOS_RZ", Datenbank.Wert("SELECT opti_pcname FROM opti WHERE opti_option = 200 AND opti_userid = 7"));

            // A second save updates the caller's row in place.
            Assert.False(service.Speichere(Datenbank.Parameter, new Opti { opti_option = 200, opti_wert = "zwei" }).HatFehler());
            Assert.Equal("zwei", _Wert(200, 7));
            Assert.Equal("alt", _Wert(200, 0));

            // An option with no row at all is refused with an error; no new row is inserted.
            var fehler = service.Speichere(Datenbank.Parameter, new Opti { opti_option = 201, opti_wert = "x" });
            Assert.Equal("Option 201 nicht gefunden.", fehler.ToString());
        }

        [Fact]
        public void SpeichertSystemweiteNeueUndDefaultOptionen()
        {
            _Option(300, 0, "SERVER", "alt", true);
            var service = new OptiImplementation();

            // A system-wide option is overwritten in place. The count of 1 shows that no user row
            // was added.
            service.Speichere(Datenbank.Parameter, new Opti { opti_option = 300, opti_wert = "neu" });
            Assert.Equal("neu", _Wert(300, 0));
            Assert.Equal(1L, Datenbank.Wert("SELECT COUNT(*) FROM opti"));

            var neu = new Opti { opti_mandant = 1, opti_option = 301, opti_pcname = "", opti_typ = "S", opti_wert = "a" };
            Assert.False(service.SpeichereNeueOption(Datenbank.Parameter, neu).HatFehler());
            Assert.Equal("a", _Wert(301, 0));
            var ungueltig = new Opti { opti_mandant = 1, opti_option = 302, opti_wert = "a" };
            // Without a PC name and type, the new option is rejected as invalid.
            Assert.StartsWith("Die Option 302 ist ungültig", service.SpeichereNeueOption(Datenbank.Parameter, ungueltig).ToString());

            neu.opti_wert = "b";
            // SpeichereFuerDefault writes the user-0 row.
            Assert.False(service.SpeichereFuerDefault(Datenbank.Parameter, neu).HatFehler());
            Assert.Equal("b", _Wert(301, 0));

            service.SpeichereListe(Datenbank.Parameter, new[] { new Opti { opti_option = 301, opti_wert = "c" } });
            // SpeichereListe saves for the caller, like Speichere, so user 7 gets the value.
            Assert.Equal("c", _Wert(301, 7));
        }

        [Fact]
        public void ListetOptionenFuerKeyListe()
        {
            _Option(400, 0, "", "0");
            _Option(400, 7, "IPOS_RZ", "7");
            _Option(401, 0, "", "0");
            _Option(402, 7, "ANDERER", "x");
            var service = new OptiImplementation();

            var optionen = service.HoleOptionenMitKeyListeFuer(Datenbank.Parameter, "400,401,402");
            // For 400 the caller's row replaces the default. 401 has only a default. 402 exists
            // only for user 7 on another PC and is left out.
            Assert.Equal(new[] { "400:7", "401:0" }, optionen.Select(o => o.opti_option + ":" + o.opti_userid));

            var standard = service.HoleDefaultOptionenMitKeyListeFuer(Datenbank.Parameter, "400,401");
            // Default rows are those of user 0. They are sorted here, so the test does not depend
            // on database order.
            Assert.Equal(new[] { "400:0", "401:0" }, standard.Select(o => o.opti_option + ":" + o.opti_userid).OrderBy(x => x));
        }

        [Fact]
        public void LiestEinstellungenFuerDomainlogin()
        {
            _Option(5004, 0, "", "1");
            var service = new OptiImplementation();

            // The Isvr supplies the server and database to read from. Option 5004 stored as "1"
            // reads true, and option 5008, which has no row, reads false.
            var einstellungen = service.HoleEinstellungenFuerDomainlogin("AB1meier", new Isvr { isvr_servername = "127.0.0.1", isvr_datenbankname = "dbo" });

            Assert.True(einstellungen[5004]);
            Assert.False(einstellungen[5008]);
            // Without an Isvr the call returns null.
            Assert.Null(service.HoleEinstellungenFuerDomainlogin("AB1meier"));
        }
    }
}
