/*
 * Exercises MakroImplementation on the makro table, which is emptied before each test. Macro
 * entries are saved, read, updated, listed and deleted by form name and entry name, scoped by the
 * ServerParameter passed in. A second parameter with another user and editor shows which entries a
 * caller can see and change. LadeOhneXML is checked for the NET.Filter form, listing filters of
 * the caller's Mandant with their controls left empty.
 */
using System.Linq;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class MakroTests
    {
        public MakroTests()
        {
            Datenbank.Leere("makro");
        }

        private static object _EditDat(string bezeichnung)
        {
            return Datenbank.Wert("SELECT makro_EditDat FROM makro WHERE makro_Bezeichnung = @p0", bezeichnung);
        }

        [Fact]
        public void MakroEintraegeWerdenAngelegtGeaendertGelesenUndGeloescht()
        {
            var service = new MakroImplementation();
            var anderer = new ServerParameter { UserId = "anderer", Editor = 8, Mandant = 1 };

            service.AktualisiereMakroEintrag(Datenbank.Parameter, "Kunden", "Suche", "<a/>");
            service.AktualisiereMakroEintrag(anderer, "Kunden", "Fremd", "<f/>");
            Assert.Equal("<a/>", service.LadeMakroEintrag(Datenbank.Parameter, "Kunden", "Suche"));
            // A name with no stored entry reads as an empty string, not null.
            Assert.Equal("", service.LadeMakroEintrag(Datenbank.Parameter, "Kunden", "Fehlt"));

            // The old EditDat makes a later change of the row visible.
            Datenbank.Fuehre("UPDATE makro SET makro_EditDat = '2001-01-01'");
            // Saving the same XML again leaves EditDat at 2001, so unchanged content does not
            // touch the row. Saving "<b/>" does update it.
            service.AktualisiereMakroEintrag(Datenbank.Parameter, "Kunden", "Suche", "<a/>");
            Assert.Equal(2001, ((System.DateTime)_EditDat("Suche")).Year);
            service.AktualisiereMakroEintrag(Datenbank.Parameter, "Kunden", "Suche", "<b/>");
            Assert.Equal("<b/>", service.LadeMakroEintrag(Datenbank.Parameter, "Kunden", "Suche"));
            Assert.NotEqual(2001, ((System.DateTime)_EditDat("Suche")).Year);

            // Only "Suche" is listed for this caller; "Fremd" was saved with the other parameter.
            Assert.Equal(new[] { "Suche" }, service.HoleBezeichungenFuerEinFormular(Datenbank.Parameter, "Kunden").Select(m => m.makro_bezeichnung));

            // Deleting "Fremd" through Datenbank.Parameter leaves it in place, as the final assert
            // shows, while "Suche" is removed.
            service.LoescheMakroEintrag(Datenbank.Parameter, "Kunden", "Fremd");
            service.LoescheMakroEintrag(Datenbank.Parameter, "Kunden", "Suche");
            Assert.Equal("Fremd", Datenbank.Wert("SELECT makro_Bezeichnung FROM makro"));
        }

        [Fact]
        public void LadeOhneXmlListetDatenfilterDesMandantenOhneControls()
        {
            var service = new MakroImplementation();
            service.AktualisiereMakroEintrag(Datenbank.Parameter, "NET.Filter", "Filter1", "<f/>");
            service.AktualisiereMakroEintrag(new ServerParameter { Editor = 8, Mandant = 1 }, "NET.Filter", "Filter2", "<g/>");
            service.AktualisiereMakroEintrag(new ServerParameter { Editor = 7, Mandant = 2 }, "NET.Filter", "Filter3", "<h/>");
            service.AktualisiereMakroEintrag(Datenbank.Parameter, "Kunden", "Suche", "<a/>");

            var filter = service.LadeOhneXML(Datenbank.Parameter);

            // Filter1 and Filter2 are both in Mandant 1 with different editors, and both are
            // listed. Filter3 in Mandant 2 and the Kunden entry are not.
            Assert.Equal(new[] { "Filter1", "Filter2" }, filter.Select(m => m.makro_bezeichnung).OrderBy(b => b));
            Assert.All(filter, m => Assert.Equal("", m.makro_controls));
            // HoleEinenFilter finds a filter by name even when another editor saved it.
            Assert.Equal("Filter2", new ElvoNex.Datenzugriff.MakroMapper().HoleEinenFilter(Datenbank.Parameter, "Filter2").makro_bezeichnung);
        }
    }
}
