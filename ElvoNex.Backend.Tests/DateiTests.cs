/*
 * Tests the file helpers: CsvDateiZerleger for customer and purchase-set imports, encoding
 * detection, and FileHelpers converters that scale numbers. It also tests CsvDateiErsteller,
 * XmlDateiSchreiber together with XmlLeser, and the configuration readers. Each test instance gets
 * its own temporary folder, created in the constructor and deleted with its content in Dispose, so
 * tests never see each other's files. _Datei writes UTF-8 without a byte order mark unless another
 * encoding is given.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ElvoNex.Datenzugriff;
using FileHelpers;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class DateiTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid per instance keeps the folder name unique across tests.
        /// </summary>
        private readonly string _Ordner = Path.Combine(Path.GetTempPath(), "dateitest-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A caller's record that carries the original line and its error.
        /// </summary>
        [DelimitedRecord(";")]
        public class ImportZeile : IStandardImportZeile
        {
            public int Nummer;

            /// <summary>
            /// Hidden from FileHelpers so the field is not read from the line. The test expects the
            /// parser to fill Original and Fehler for each line.
            /// </summary>
            [FieldHidden]
            private string _Original;

            [FieldHidden]
            private string _Fehler;

            public string Original { get => _Original; set => _Original = value; }

            public string Fehler { get => _Fehler; set => _Fehler = value; }
        }

        [DelimitedRecord(";")]
        public class Betraege
        {
            /// <summary>
            /// Traced from the test: without an argument the converter divides by 100, so 12345
            /// becomes 123.45. With "4" it divides by 10000, so 12345 becomes 1.2345. The
            /// IntegerConverter with "4" turns 1234500 into 123 and 12 into 0, and a non-numeric
            /// text into 0.
            /// </summary>
            [FieldConverter(typeof(DecimalConverter))]
            public decimal Zwei;

            [FieldConverter(typeof(DecimalConverter), "4")]
            public decimal Vier;

            [FieldConverter(typeof(ElvoNex.Basis.FileHelper.Converter.IntegerConverter), "4")]
            public int Gekuerzt;
        }

        public DateiTests()
        {
            // Called without table names, Leere only switches the global access to MySQL.
            Datenbank.Leere();
            Directory.CreateDirectory(_Ordner);
        }

        public void Dispose()
        {
            Directory.Delete(_Ordner, true);
        }

        private string _Datei(string name, string inhalt, Encoding encoding = null)
        {
            var datei = Path.Combine(_Ordner, name);
            // By default the written file starts directly with the text, without a byte order
            // mark.
            File.WriteAllText(datei, inhalt, encoding ?? new UTF8Encoding(false));
            return datei;
        }

        /// <summary>
        /// A customer line in the column order KundenDatenImport reads, with every field quoted.
        /// The first-name field has blanks around it, which the parse is expected to trim.
        /// </summary>
        private const string _Kunde = "\"1\",\"0\",\"2\",\"Dr.\",\" Max \",\"Müller\",\"von\",\"Hauptstr.\",\"5\",\"12345\",\"Stadt\",\"DE\",\"\",\"\",\"\",\"0123\",\"0170\",\"\",\"max@x.de\",\"www.x.de\",\"19800315\"";

        [Fact]
        public void ZerlegerLiestKundenUndUeberspringtLeereZeilen()
        {
            // Between the two customers lie an empty line and a line of only separators and a
            // blank, and both are expected to be skipped. The second customer gets number 2 and an
            // empty birth date.
            var datei = _Datei("kunden.csv", _Kunde + "\r\n\r\n,,, ,\r\n" + _Kunde.Replace("\"1\"", "\"2\"").Replace("19800315", "") + "\r\n");
            var zerleger = new CsvDateiZerleger<KundenDatenImport> { Trennzeichen = ',' };
            var zeilen = new List<string>();
            // The event receives the parsed object and its raw line. The test records the number
            // plus the first three characters of the line.
            zerleger.TrageOriginalzeileEin += (kunde, zeile) => zeilen.Add(kunde.Kundennummer + zeile.Substring(0, 3));

            var kunden = zerleger.Zerlege(datei);

            Assert.Equal(new[] { 1, 2 }, kunden.Select(k => k.Kundennummer));
            Assert.Equal("Max|Müller|1980-03-15", kunden[0].Vorname + "|" + kunden[0].Nachname + "|" + kunden[0].Geburtsdatum.Value.ToString("yyyy-MM-dd"));
            Assert.Null(kunden[1].Geburtsdatum);
            Assert.Equal(new[] { "1\"1\"", "2\"2\"" }, zeilen);
            // A file that does not exist yields an empty list instead of an exception.
            Assert.Empty(zerleger.Zerlege(Path.Combine(_Ordner, "fehlt.csv")));
        }

        [Fact]
        public void ZerlegerBrichtBeiFehlerAbOderImportiertZeilenEinzeln()
        {
            var datei = _Datei("zeilen.csv", "1\nx\n3\n");
            var zerleger = new CsvDateiZerleger<ImportZeile>();

            // By default one bad line ("x" is not an int) aborts the whole file with this message.
            Assert.Equal("Csv-Datei konnte nicht eingelesen werden.", Assert.Throws<Exception>(() => zerleger.Zerlege(datei)).Message);

            // In line-by-line mode parsing continues past errors. The bad line becomes a record
            // with Nummer 0, its raw text and an error text, and TrageFehlerEin fires only for
            // that line.
            zerleger.ZeilenEinzelnImportieren = true;
            var gemeldet = new List<string>();
            zerleger.TrageFehlerEin += (zeile, original, fehler) => gemeldet.Add(original);
            var zeilen = zerleger.Zerlege(datei);

            Assert.Equal(new[] { 1, 0, 3 }, zeilen.Select(z => z.Nummer));
            Assert.Equal(new[] { "1", "x", "3" }, zeilen.Select(z => z.Original));
            Assert.Null(zeilen[0].Fehler);
            Assert.NotEmpty(zeilen[1].Fehler);
            Assert.Equal(new[] { "x" }, gemeldet);
        }

        [Fact]
        public void ZerlegerLiestEkSetDateien()
        {
            // Lines may be shorter than the record. The first one has no EkSet and yields no set
            // text.
            var kunden = new CsvDateiZerleger<EkSetKundenDatenImport> { Trennzeichen = ';' }.Zerlege(_Datei("ekset_kunden.csv", "4001;4002;77\n4001;4003;78;;S1\n"));
            Assert.Equal(new[] { "77:", "78:S1" }, kunden.Select(k => k.MitgliedsNr + ":" + k.EkSet));

            // The line of only separators is skipped, leaving one article.
            var artikel = new CsvDateiZerleger<EkSetArtikelDatenImport> { Trennzeichen = ';' }.Zerlege(_Datei("ekset_artikel.csv", "4001;K1;A1;S1\n;;;\n"));
            Assert.Equal("4001 K1 A1 S1", string.Join(" ", artikel.Select(a => a.GlnLieferant + " " + a.KatalogNr + " " + a.ArtikelNr + " " + a.EkSet)));
        }

        [Fact]
        public void EncodingDetectorErkenntKennungBomUndInhalt()
        {
            var detector = new TextFileEncodingDetector();
            Func<byte[], Encoding> erkenne = bytes =>
            {
                var datei = Path.Combine(_Ordner, "enc.txt");
                File.WriteAllBytes(datei, bytes);
                return detector.GetTextEncoding(datei);
            };

            // A path that does not exist is reported as UTF-8.
            Assert.Equal(Encoding.UTF8, detector.GetTextEncoding(Path.Combine(_Ordner, "fehlt_utf8.csv")));
            // Byte order marks decide first: EF BB BF means UTF-8, FF FE means UTF-16 little
            // endian and FE FF means UTF-16 big endian.
            Assert.Equal(Encoding.UTF8, erkenne(new byte[] { 0xef, 0xbb, 0xbf, 0x41 }));
            Assert.Equal(Encoding.Unicode, erkenne(new byte[] { 0xff, 0xfe, 0x41, 0 }));
            Assert.Equal(Encoding.BigEndianUnicode, erkenne(new byte[] { 0xfe, 0xff, 0, 0x41 }));
            // Without a byte order mark, a zero byte in every second position is taken as UTF-16
            // little endian.
            Assert.Equal(Encoding.Unicode, erkenne(new byte[] { (byte)'<', 0, (byte)'a', 0 }));
            Assert.Equal(Encoding.UTF8, erkenne(Encoding.UTF8.GetBytes("Müller")));
            // A high byte that is not valid UTF-8 falls back to Encoding.Default.
            Assert.Equal(Encoding.Default, erkenne(new byte[] { (byte)'M', 0xfc, (byte)'l' }));
            // A UTF-32 big endian byte order mark is expected to throw NotSupportedException.
            Assert.Throws<NotSupportedException>(() => erkenne(new byte[] { 0, 0, 0xfe, 0xff, 0, 0, 0, 0x41 }));

            // The second constructor argument writes a UTF-32 little endian byte order mark, and
            // the parser is expected to read this file correctly.
            var utf32 = _Datei("utf32.csv", "4001;K1;A1;S1\n4002;K2;A2;S2\n", new UTF32Encoding(false, true));
            var artikel = new CsvDateiZerleger<EkSetArtikelDatenImport> { Trennzeichen = ';' }.Zerlege(utf32);
            Assert.Equal(new[] { "4001", "4002" }, artikel.Select(a => a.GlnLieferant));
        }

        [Fact]
        public void KonverterTeilenUndKuerzen()
        {
            var engine = new FileHelperEngine<Betraege>();

            // Three records in one string; the third has letters where the integer belongs.
            var betraege = engine.ReadString("12345;12345;1234500\n100;100;12\n1;1;abcdefgh\n");

            Assert.Equal(new[] { 123.45m, 1m, 0.01m }, betraege.Select(b => b.Zwei));
            Assert.Equal(new[] { 1.2345m, 0.01m, 0.0001m }, betraege.Select(b => b.Vier));
            Assert.Equal(new[] { 123, 0, 0 }, betraege.Select(b => b.Gekuerzt));
        }

        [Fact]
        public void CsvDateiErstellerLegtVerzeichnisAnUndSchreibtKopfzeile()
        {
            // The subfolder "neu" does not exist yet, so Erstelle is expected to create it.
            var datei = Path.Combine(_Ordner, "neu", "artikel.csv");
            var ersteller = new CsvDateiErsteller<EkSetArtikelDatenImport> { HeaderText = "Gln;Katalog;Artikel;Set" };

            ersteller.Erstelle(new List<EkSetArtikelDatenImport> { new EkSetArtikelDatenImport { GlnLieferant = "4001", KatalogNr = "K", ArtikelNr = "A", EkSet = "S" } }, datei);

            Assert.Equal(new[] { "Gln;Katalog;Artikel;Set", "4001;K;A;S" }, File.ReadAllLines(datei));

            var arbeitsordner = Environment.CurrentDirectory;
            // A bare file name resolves against the current directory. The test switches that
            // directory to its own folder and restores it in finally so other tests are
            // unaffected.
            Environment.CurrentDirectory = _Ordner;
            try
            {
                // An empty list still produces the header line.
                ersteller.Erstelle(new List<EkSetArtikelDatenImport>(), "export.csv");
            }
            finally
            {
                Environment.CurrentDirectory = arbeitsordner;
            }
            Assert.Equal(new[] { "Gln;Katalog;Artikel;Set" }, File.ReadAllLines(Path.Combine(_Ordner, "export.csv")));
        }

        [Fact]
        public void XmlDateiSchreiberSchreibtUndSammeltFehler()
        {
            var datei = Path.Combine(_Ordner, "xml", "liste.xml");
            var schreiber = new XmlDateiSchreiber();
            // Calls before ErstelleDatei return an error object instead of throwing.
            Assert.Equal("Kein XmlWriter bei WriteStartElement.", schreiber.WriteStartElement("zu früh").ToString());
            // No file can be created in /proc, not even by root.
            Assert.StartsWith("Fehler beim Erstellen der Datei:", schreiber.ErstelleDatei(Datenbank.Parameter, "/proc/liste.xml").ToString());

            // The subfolder "xml" does not exist yet. The read afterwards shows that the file was
            // written anyway.
            Assert.False(schreiber.ErstelleDatei(Datenbank.Parameter, datei).HatFehler());
            schreiber.WriteDocType("liste", null, null, null);
            schreiber.WriteComment("Test");
            schreiber.WriteStartElement("liste");
            schreiber.WriteAttributeString("version", "1");
            // The control character is expected to be dropped, so the element reads "AB".
            schreiber.WriteElementString("name", "A\u0001B");
            schreiber.WriteStartElement("p", "eintrag", "urn:test");
            schreiber.WriteValue("wert");
            schreiber.WriteEndElement();
            schreiber.WriteEndElement();
            // After closing, a further WriteEndElement returns an error object rather than
            // throwing.
            Assert.False(schreiber.EndDocumentAndClose().HatFehler());

            // The file starts with a DOCTYPE, so DTD processing is set to Ignore.
            using (var leser = new XmlLeser().Create(datei, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                var dokument = new XmlDocument();
                dokument.Load(leser);
                Assert.Equal("1|AB|wert", dokument.DocumentElement.GetAttribute("version") + "|" + dokument.DocumentElement["name"].InnerText + "|" + dokument.DocumentElement.LastChild.InnerText);
            }

            Assert.StartsWith("Fehler bei WriteEndElement:", schreiber.WriteEndElement().ToString());
        }

        [Fact]
        public void EinstellungenWerdenGelesen()
        {
            // The values come from the test configuration. For the BTE FTP transfer path the test
            // expects ConfigurationErrorsException.
            var einstellungen = new ApplicationSettings();
            Assert.Equal("http://katalog|/daten/edifact|/daten/bilder|ftp://schaufenster/ein|http://schaufenster/|/daten/transfer",
                string.Join("|", einstellungen.WebCatalogUri(), einstellungen.TransferPfadFuerEdifact(), einstellungen.BildpfadBasisFuerEdifact(),
                    einstellungen.SchaufensterUploadUri(), einstellungen.SchaufensterAbrufUri(), einstellungen.TransferPfad()));
            Assert.Throws<ConfigurationErrorsException>(() => einstellungen.EintragFuerBteFtpTransferPfad());

            // Lies returns the stored number only for a numeric entry. An empty, non-numeric or
            // missing entry gives back the default of 5.
            Assert.Equal(12, KonfigurationsManager.Lies("Zahl", 5));
            Assert.Equal(5, KonfigurationsManager.Lies("Null", 5));
            Assert.Equal(5, KonfigurationsManager.Lies("Text", 5));
            Assert.Equal(5, KonfigurationsManager.Lies("Fehlt", 5));
        }
    }
}
