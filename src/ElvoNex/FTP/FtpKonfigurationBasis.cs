using System;
using System.Net;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    /// <summary>
    /// Dient als Interface für die Konfiguration des Ftp Uploads.
    /// </summary>
    public abstract class FtpKonfigurationBasis : IFtpKonfiguration
    {
        protected readonly IFtpConfigurationManager _KonfigurationsManager;
        protected string[] _DateiEndungen;

        protected FtpKonfigurationBasis(IFtpConfigurationManager konfigurationsManager)
        {
            _KonfigurationsManager = konfigurationsManager;
        }

        /// <summary>
        /// Gibt die Uri welche für einen Upload/Download genutzt werden.
        /// </summary>
        /// <returns></returns>
        public Uri BaseUri()
        {
            var baseUri = _KonfigurationsManager.UploadBaseUri();
            var uri =  baseUri.EndsWith("/") ? baseUri : string.Format("{0}/", baseUri);
            return new Uri(uri);
        }

        public Uri BaseUriBilder()
        {
            var baseUri = _KonfigurationsManager.UploadBaseUriBilder();
            var uri =  baseUri.EndsWith("/") ? baseUri : string.Format("{0}/", baseUri);
            return new Uri(uri);
        }

        /// <summary>
        /// Gibt den FtpTransferModus, z. B Sftp, Active..., anhand der in der FtpConfigurationManager stattgefundenen ConfigReadings der FtpConfiguration Table.
        /// </summary>
        /// <returns></returns>
        public FtpTransferMode TransferMode()
        {
            // The mode is derived only from the main URI, so a URI containing "sftp" anywhere, in
            // any case, selects SFTP even when the picture URI differs. The passive flag is then
            // ignored.
            if (_KonfigurationsManager.UploadBaseUri().ToUpper().Contains("SFTP"))
            {
                // Sftp überschreibt alle anderen Modi.
                return FtpTransferMode.Sftp;
            }

            return _KonfigurationsManager.UsePassive() ? FtpTransferMode.Passive : FtpTransferMode.Active;
        }

        /// <summary>
        /// Gibt die Zugangsdaten des Ftp Accounts anhand von der in der FtpConfigurationManager stattgefundenen ConfigReadings der FtpConfiguration Table 
        /// </summary>
        /// <returns></returns>
        public NetworkCredential Credential()
        {
            // A new credential is built on every call from the currently loaded configuration.
            return new NetworkCredential(_KonfigurationsManager.UserName(), _KonfigurationsManager.Password());
        }

        /// <summary>
        /// Ruft da FtpKonfigurationsManager auf.
        /// </summary>
        /// <returns></returns>
        public bool DoppelteDateienErlauben()
        {
            return _KonfigurationsManager.DoppelteDateienErlaubt();
        }

        public void ReadConfiguration(ServerParameter serverParamter, decimal id)
        {
            _KonfigurationsManager.ReadConfiguration(serverParamter, id);
        }

        public void ReadConfiguration(ServerParameter serverParamter, decimal id, string ersteller)
        {
            _KonfigurationsManager.ReadConfiguration(serverParamter, id, ersteller);
        }

        public void ReadConfiguration(ServerParameter serverParamter, decimal id, Tasks task)
        {
            _KonfigurationsManager.ReadConfiguration(serverParamter, id, task);
        }

        public void SetzeDateiEndungen(string[] dateiEndungen)
        {
            _DateiEndungen = dateiEndungen;
        }

        public bool DateiLoeschen()
        {
            return _KonfigurationsManager.FtpFileDelete();
        }

        public bool KeineKonfigurationVorhanden
        {
            get { return _KonfigurationsManager.KeineKonfigurationVorhanden; }
        }


        /// <summary>
        /// Decides which extensions the plain FTP listing accepts. The value passed in comes from
        /// Path.GetExtension and so includes the dot, or is empty when the name has no extension.
        /// </summary>
        public abstract bool PasstDieDateiEndung(string dateiEndung);

    }
}
