/*
 * Supplies the FTP and SFTP classes with settings taken from the test configuration. Fuer reads a
 * base URI by key and builds a Manager whose upload and image directories hang off that base. The
 * Manager keeps its answers in public fields that tests change. Each ReadConfiguration overload
 * records in Gelesen which overload ran and with what argument, so a test can check it afterwards.
 * The extension check looks the name up in the endings set in the constructor.
 */
using System.Configuration;
using System.Linq;
using ElvoNex.FTP;
using GlobaleDefinitionen;

namespace ElvoNex.Backend.Tests
{
    /// <summary>
    /// The configuration that the callers of the FTP classes hand in, here pointing at the local
    /// servers of .ci/server.sh (user ftptest).
    /// </summary>
    public class FtpKonfiguration : FtpKonfigurationBasis
    {
        public FtpKonfiguration(Manager manager) : base(manager)
        {
            SetzeDateiEndungen(new[] { ".csv" });
        }

        public static FtpKonfiguration Fuer(string schluessel, string verzeichnis, string bilder = "bilder")
        {
            var basis = ConfigurationManager.AppSettings[schluessel];
            // Base and directory are joined without a separator, so the configured base needs its
            // trailing slash.
            return new FtpKonfiguration(new Manager { Basis = basis + verzeichnis, Bilder = basis + bilder });
        }

        public Manager Einstellungen => (Manager)_KonfigurationsManager;

        public override bool PasstDieDateiEndung(string dateiEndung)
        {
            // Replaces the base check with a plain lookup in the configured endings.
            return _DateiEndungen.Contains(dateiEndung);
        }

        public class Manager : IFtpConfigurationManager
        {
            public string Basis;
            public string Bilder;
            /// <summary>
            /// Passive mode is on unless a test turns it off.
            /// </summary>
            public bool Passiv = true;
            public bool Loeschen;
            public bool Doppelte;
            public string Gelesen;

            public string UploadBaseUri() => Basis;
            public string UploadBaseUriBilder() => Bilder;
            public string UserName() => "ftptest";
            public string Password() => "ftptest";
            public bool UsePassive() => Passiv;
            public byte FtpTyp() => 0;
            public bool FtpFileDelete() => Loeschen;
            public bool DoppelteDateienErlaubt() => Doppelte;
            public bool KeineKonfigurationVorhanden { get; set; }
            public void ReadConfiguration(ServerParameter serverParamter, decimal id) => Gelesen = "id " + id;
            public void ReadConfiguration(ServerParameter serverParamter, decimal id, string ersteller) => Gelesen = "ersteller " + ersteller;
            public void ReadConfiguration(ServerParameter serverParamter, decimal id, Tasks task) => Gelesen = "task " + task;
        }
    }
}
