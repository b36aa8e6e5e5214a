/*
 * Runs FtpClient, InvoicFtpClient, the upload classes and FtpUeberWebClient against local FTP and
 * SFTP servers. The servers' directories ein, aus and bilder are also reachable as the local
 * folder named by FtpTestVerzeichnis. The constructor clears those server folders and creates a
 * private local target folder with an OLD subfolder, and Dispose deletes the local folder. Results
 * are checked by looking at the files on both sides and at the error objects the calls return.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using ElvoNex.FTP;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class FtpTests : IDisposable
    {
        /// <summary>
        /// The server side is read directly through the file system, both to arrange files and to
        /// inspect results.
        /// </summary>
        private static readonly string _Server = ConfigurationManager.AppSettings["FtpTestVerzeichnis"];
        private readonly string _Lokal = Path.Combine(Path.GetTempPath(), "ftptest-" + Guid.NewGuid().ToString("N"));

        public FtpTests()
        {
            Datenbank.Leere();
            foreach (var verzeichnis in new[] { "ein", "aus", "bilder" })
            {
                foreach (var datei in Directory.GetFiles(Path.Combine(_Server, verzeichnis)))
                {
                    File.Delete(datei);
                }
            }

            // In the first test, a file whose name already lies in OLD is not downloaded again.
            Directory.CreateDirectory(Path.Combine(_Lokal, "OLD"));
        }

        public void Dispose()
        {
            Directory.Delete(_Lokal, true);
        }

        private static void _AufServer(string datei, string inhalt = "1;2")
        {
            File.WriteAllText(Path.Combine(_Server, datei), inhalt);
        }

        private static string[] _DateienAufServer(string verzeichnis)
        {
            return Directory.GetFiles(Path.Combine(_Server, verzeichnis)).Select(Path.GetFileName).OrderBy(d => d).ToArray();
        }

        private string[] _DateienLokal()
        {
            return Directory.GetFiles(_Lokal).Select(Path.GetFileName).OrderBy(d => d).ToArray();
        }

        private string _LokaleDatei(string name, string inhalt = "x")
        {
            var datei = Path.Combine(_Lokal, name);
            File.WriteAllText(datei, inhalt);
            return datei;
        }

        [Theory]
        [InlineData("FtpTestUri", "ein/")]
        [InlineData("SftpTestUri", "ein/")]
        public void DownloadSpeichertUndLoeschtAufDemServer(string server, string verzeichnis)
        {
            var konfiguration = FtpKonfiguration.Fuer(server, verzeichnis);
            // Loeschen lets the download remove files on the server.
            konfiguration.Einstellungen.Loeschen = true;
            _AufServer("ein/neu.csv", "a;b");
            _AufServer("ein/alt.csv");
            _LokaleDatei("OLD/alt.csv");
            // The user ftptest cannot read this file: its download fails and leaves nothing behind.
            _AufServer("ein/gesperrt.csv");
            // WaitForExit ensures the permissions have changed before the download starts.
            System.Diagnostics.Process.Start("chmod", "000 " + Path.Combine(_Server, "ein/gesperrt.csv")).WaitForExit();
            var client = new FtpClient(konfiguration);
            var gemeldet = new List<string>();
            client.SchreibeDenDateinamen += gemeldet.Add;

            // Expected: only neu.csv arrives locally and is reported. Both neu.csv and alt.csv,
            // whose copy sits in OLD, disappear from the server, while the unreadable file stays
            // there without producing an error.
            var fehler = client.Download(5, _Lokal, Datenbank.Parameter, "InletBildDownload");

            Assert.False(fehler.HatFehler(), fehler.ToString());
            Assert.Equal(new[] { "neu.csv" }, _DateienLokal());
            Assert.Equal("a;b", File.ReadAllText(Path.Combine(_Lokal, "neu.csv")));
            Assert.Equal(new[] { "neu.csv" }, gemeldet);
            Assert.Equal(new[] { "gesperrt.csv" }, _DateienAufServer("ein"));
            Assert.Equal("task WebCamPrinterDownload", konfiguration.Einstellungen.Gelesen);
        }

        [Fact]
        public void FtpDownloadFiltertEndungenUndVergibtZeitstempel()
        {
            var konfiguration = FtpKonfiguration.Fuer("FtpTestUri", "ein/");
            // Doppelte allows a second copy, and passive mode is switched off.
            konfiguration.Einstellungen.Doppelte = true;
            konfiguration.Einstellungen.Passiv = false;
            _AufServer("ein/auftrag.csv");
            _AufServer("ein/liesmich.txt");
            var client = new InvoicFtpClient(konfiguration);

            Assert.False(client.Download(6, _Lokal, Datenbank.Parameter, "WebCamPrinterDownload").HatFehler());

            // Only the .csv file arrives, its name extended by an eight-digit and a six-digit
            // stamp. Loeschen is off, so both files stay on the server.
            Assert.Matches(@"^auftrag_\d{8}_\d{6}\.csv$", _DateienLokal().Single());
            Assert.Equal(new[] { "auftrag.csv", "liesmich.txt" }, _DateienAufServer("ein"));
            // InvoicFtpClient is expected to use the id overload of ReadConfiguration.
            Assert.Equal("id 6", konfiguration.Einstellungen.Gelesen);

            // SFTP lists names without an extension too.
            _AufServer("ein/ohnepunkt");
            var sftp = FtpKonfiguration.Fuer("SftpTestUri", "ein/");
            sftp.Einstellungen.Doppelte = true;
            Assert.False(new FtpClient(sftp).Download(6, _Lokal, Datenbank.Parameter).HatFehler());
            // For a name without an extension, the stamp is expected at the end of the name.
            Assert.Contains(_DateienLokal(), d => System.Text.RegularExpressions.Regex.IsMatch(d, @"^ohnepunkt_\d{8}_\d{6}$"));
        }

        [Theory]
        [InlineData("FtpTestUri")]
        [InlineData("SftpTestUri")]
        public void UploadSchicktDateiUndBild(string server)
        {
            var client = new FtpClient(FtpKonfiguration.Fuer(server, "aus"));
            // 2000 characters for the document and 12 for the image, so the content check covers
            // the whole file.
            _LokaleDatei("beleg.xml", new string('b', 2000));
            _LokaleDatei("foto.jpg", new string('f', 12));

            Assert.False(client.Upload("A1", "beleg.xml", _Lokal, 1, Datenbank.Parameter).HatFehler());
            // The trailing true sends the file to the image directory instead of aus.
            Assert.False(client.Upload("A1", "foto.jpg", _Lokal, 1, Datenbank.Parameter, true).HatFehler());

            Assert.Equal(new[] { "beleg.xml" }, _DateienAufServer("aus"));
            Assert.Equal(new[] { "foto.jpg" }, _DateienAufServer("bilder"));
            Assert.Equal(new string('f', 12), File.ReadAllText(Path.Combine(_Server, "bilder", "foto.jpg")));
            var fehler = client.Upload("A2", "fehlt.xml", _Lokal, 1, Datenbank.Parameter).ToString();
            // A missing local file yields an error naming the order number and the full local
            // path.
            Assert.StartsWith("Der Auftrag für Auftragsnummer A2 kann nicht durchgeführt werden." + Environment.NewLine + "Fehler beim Dateiupload von " + Path.Combine(_Lokal, "fehlt.xml"), fehler);
        }

        [Fact]
        public void DateiUploadPrueftVerzeichnisUndDatei()
        {
            var konfiguration = FtpKonfiguration.Fuer("FtpTestUri", "aus");
            _LokaleDatei("liste.csv");
            _LokaleDatei("bild.png");

            Assert.False(new FtpDateiUpload(konfiguration).Upload("liste.csv", _Lokal, 1, Datenbank.Parameter).HatFehler());
            Assert.False(new FtpSchaufensterDateiUpload(konfiguration).UploadBild("bild.png", _Lokal, 1, Datenbank.Parameter).HatFehler());
            Assert.Equal(new[] { "liste.csv" }, _DateienAufServer("aus"));
            Assert.Equal(new[] { "bild.png" }, _DateienAufServer("bilder"));

            var upload = new FtpDateiUpload(konfiguration);
            // An invalid local folder and a missing file are each reported with their own message
            // instead of an exception.
            Assert.Equal("Das Verzeichnis /gibt/es/nicht ist ungültig.", upload.Upload("liste.csv", "/gibt/es/nicht", 1, Datenbank.Parameter).ToString());
            Assert.Equal("Die Datei " + Path.Combine(_Lokal, "fehlt.csv") + " ist nicht vorhanden.", upload.UploadBild("fehlt.csv", _Lokal, 1, Datenbank.Parameter).ToString());
        }

        [Fact]
        public void WebClientLaedtUeberTemporaereDatei()
        {
            _AufServer("ein/bild.jpg", "bild");
            var client = new FtpUeberWebClient();
            var ziel = _LokaleDatei("ziel.jpg", "alt");
            var temp = Path.Combine(_Lokal, "temp.jpg");
            var quelle = ConfigurationManager.AppSettings["FtpTestUri"] + "ein/bild.jpg";

            // Without Initialisiere the download returns false.
            Assert.False(client.DownloadFile(Datenbank.Parameter, quelle, ziel, temp));
            client.Initialisiere(FtpKonfiguration.Fuer("FtpTestUri", "ein/"));

            // After success, the target holds the downloaded content and the temporary file is
            // gone.
            Assert.True(client.DownloadFile(Datenbank.Parameter, quelle, ziel, temp));
            Assert.Equal("bild", File.ReadAllText(ziel));
            Assert.False(File.Exists(temp));
            // A source that does not exist on the server returns false.
            Assert.False(client.DownloadFile(Datenbank.Parameter, quelle + ".fehlt", ziel, temp));
        }
    }
}
