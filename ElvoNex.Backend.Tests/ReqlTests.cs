/*
 * Tests ReqlImplementation and ReqlMapper on the reql request log, which is emptied before each
 * test. _Reql builds an entry with a new id, a method, an action and a timestamp set the given
 * number of minutes after a fixed start, so the minutes argument controls the time order. The
 * tests cover marking a request as accepted and search results newest first without GET requests.
 * They also cover the inherited list save, filtered read, save-or-update and delete operations,
 * driven by each entry's ElementStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class ReqlTests
    {
        public ReqlTests()
        {
            Datenbank.Leere("reql");
        }

        private static Reql _Reql(string methode, int minuten, string aktion = "a")
        {
            return new Reql { reql_id = Guid.NewGuid(), reql_method = methode, reql_datum = new DateTime(2026, 1, 1).AddMinutes(minuten), reql_action = aktion };
        }

        private static List<string> _Aktionen(IEnumerable<Reql> liste)
        {
            // The actions are sorted so that comparisons do not depend on the order the database
            // returns.
            return liste.Select(r => r.reql_action).OrderBy(a => a).ToList();
        }

        [Fact]
        public void AcceptedResponseSetztStatusUndException()
        {
            var service = new ReqlImplementation();
            var reql = _Reql("POST", 0);
            service.Speichere(Datenbank.Parameter, reql);
            service.Speichere(Datenbank.Parameter, _Reql("POST", 1));

            service.UpdateRequestLogForAcceptedResponse(Datenbank.Parameter, reql.reql_id, "Zeitüberschreitung");

            var gelesen = service.HoleAlle(Datenbank.Parameter).Single(r => r.reql_id == reql.reql_id);
            // Only the row with the given id gets status 202 and the text; the other row keeps a
            // NULL status code.
            Assert.Equal((short)202, gelesen.reql_statuscode);
            Assert.Equal("Zeitüberschreitung", gelesen.reql_exception);
            Assert.Equal(1L, Datenbank.Wert("SELECT COUNT(*) FROM reql WHERE reql_statuscode IS NULL"));

            Datenbank.Leere("ilog");
            // A 70,000-character text is too long for the column. The call does not throw; the
            // database error is written to ilog, and the test expects it there as the only
            // distinct exception message.
            new ReqlImplementation().UpdateRequestLogForAcceptedResponse(Datenbank.Parameter, reql.reql_id, new string('x', 70000));
            Assert.Equal("Data too long for column 'reql_exception' at row 1", Datenbank.Wert("SELECT GROUP_CONCAT(DISTINCT ilog_exception) FROM ilog"));
        }

        [Fact]
        public void SuchergebnisGibtDieNeuestenOhneGetZurueck()
        {
            var service = new ReqlImplementation();
            service.SpeichereListe(Datenbank.Parameter, new[] { _Reql("POST", 1, "alt"), _Reql("GET", 5, "get"), _Reql("PUT", 3, "neu"), _Reql("POST", 2, "mitte") });

            // Traced: without the GET entry the times are alt 1, mitte 2 and neu 3, so the newest
            // two are neu and mitte. The GET entry at minute 5 is left out even though it is the
            // newest.
            Assert.Equal(new[] { "neu", "mitte" }, service.HoleSuchergebnis(Datenbank.Parameter, "", 2).Select(r => r.reql_action));
            // With the POST filter and a limit of 5, the two POST entries come newest first.
            Assert.Equal(new[] { "mitte", "alt" }, service.HoleSuchergebnisMitFilter(Datenbank.Parameter, "", 5, "reql_method = 'POST'").Select(r => r.reql_action));
        }

        [Fact]
        public void GeerbteOperationenLesenSchreibenUndLoeschen()
        {
            var service = new ReqlImplementation();
            var erster = _Reql("POST", 1, "erster");
            var zweiter = _Reql("PUT", 2, "zweiter");
            Assert.False(service.SpeichereListe(Datenbank.Parameter, new[] { erster, zweiter, _Reql("GET", 3, "dritter") }).HatFehler());
            // After a successful save, the entry's status is set to Unveraendert.
            Assert.Equal(ElementStatus.Unveraendert, erster.Status);
            Assert.Equal(3, service.HoleKurzliste(Datenbank.Parameter).Count);

            erster.reql_action = "geaendert";
            erster.Status = ElementStatus.Geaendert;
            zweiter.Status = ElementStatus.Geloescht;
            // Geaendert updates erster, Geloescht deletes zweiter, and the new entry with its
            // default status is inserted.
            service.SpeichereListe(Datenbank.Parameter, new[] { erster, zweiter, _Reql("POST", 4, "vierter") });
            // An empty filter list returns all rows.
            Assert.Equal(new[] { "dritter", "geaendert", "vierter" }, _Aktionen(service.HoleAlleFuerFilter(Datenbank.Parameter, new List<Filterkriterium>())));

            var nachMethode = Filterkriterium.FilterkriterienFuer<Reql>(Filtertyp.UND, Operator.Gleich, r => r.reql_method, "POST");
            Assert.Equal(new[] { "geaendert", "vierter" }, _Aktionen(service.HoleAlleFuerFilter(Datenbank.Parameter, nachMethode)));
            // The mapper's list-processing read gives the same rows as the service.
            Assert.Equal(new[] { "geaendert", "vierter" }, _Aktionen(new ReqlMapper().HoleAlleFuerFilterListenVerarbeitung(Datenbank.Parameter, nachMethode)));

            erster.reql_action = "ersetzt";
            erster.Status = ElementStatus.Geaendert;
            service.SpeichereOderAktualisiere(Datenbank.Parameter, erster, nachMethode);
            erster.reql_action = "wieder ersetzt";
            // vierter also matches the POST filter but keeps its action, so only the entry that is
            // passed in is changed.
            service.SpeichereOderAktualisiere(Datenbank.Parameter, erster, nachMethode);
            var neu = _Reql("PATCH", 5, "neu");
            neu.Status = ElementStatus.Unveraendert;
            // No row matches the PATCH filter, so the entry is inserted even though its status is
            // Unveraendert.
            service.SpeichereOderAktualisiere(Datenbank.Parameter, neu, Filterkriterium.FilterkriterienFuer<Reql>(Filtertyp.UND, Operator.Gleich, r => r.reql_method, "PATCH"));
            Assert.Equal(new[] { "dritter", "neu", "vierter", "wieder ersetzt" }, _Aktionen(service.HoleAlle(Datenbank.Parameter)));

            service.Loesche(Datenbank.Parameter, neu);
            // LoescheFuerFilter refuses an empty filter list with an ArgumentException instead of
            // deleting every row.
            Assert.Throws<ArgumentException>(() => service.LoescheFuerFilter(Datenbank.Parameter, new List<Filterkriterium>()));
            // This deletes both POST entries, leaving only dritter.
            service.LoescheFuerFilter(Datenbank.Parameter, nachMethode);
            Assert.Equal(new[] { "dritter" }, _Aktionen(service.HoleAlle(Datenbank.Parameter)));
        }
    }
}
