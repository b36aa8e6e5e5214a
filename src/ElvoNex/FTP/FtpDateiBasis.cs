using System;
using System.Net;
using Implementationen;
using ElvoNex.Resourcen;
using GlobaleDefinitionen;
using System.IO;

namespace ElvoNex.FTP
{
    /// <summary>
    /// Implementiert alle den FtpTransfer betreffenden milch- und käse-unabhängigen Funktionalitäten.
    /// </summary>
    public class FtpDateiBasis : IFtpDateiBasis
    {
        protected readonly IFtpKonfiguration _Konfiguration;
        protected ServerParameter _ServerParameter;
        protected readonly IVerzeichnisBasisOperationen _VerzeichnisBasisOperationen;
        private readonly IDateiBasisOperationen _DateiBasisOperationen;
        protected FehlerObjekt _Fehler;
        protected Uri _FtpAdresse;
        protected Uri _FtpAdresseBilder;
        protected string _QuellPfad;
        protected string _DateiName;
        protected string _DateiNameMitPfad;
        protected string _Logger;
        protected IFtpClient _FtpClient;

        public FtpDateiBasis(IFtpKonfiguration konfiguration)
            : this(konfiguration,
                    new VerzeichnisBasisOperationen(),
                    new DateiBasisOperationen(),
                    new FtpClient(konfiguration))
        {
        }

        public FtpDateiBasis(IFtpKonfiguration konfiguration, IVerzeichnisBasisOperationen verzeichnisBasisOperationen, IDateiBasisOperationen dateiBasisOperationen, IFtpClient ftpClient)
        {
            _VerzeichnisBasisOperationen = verzeichnisBasisOperationen;
            _Konfiguration = konfiguration;
            _DateiBasisOperationen = dateiBasisOperationen;
            _FtpClient = ftpClient;
        }

        /// <summary>
        /// Erstellt die endgültige FtpAdresse für den Transfer auf den Server.
        /// </summary>
        protected virtual void _ErstelleFtpAdresse()
        {
            // The field is reset first, so an early return never leaves the path from an earlier
            // call.
            _DateiNameMitPfad = string.Empty;
            try
            {
                // Each check adds to _Fehler and returns early. The file check runs only if the
                // folder exists, and addresses are built only if both checks pass.
                _VerzeichnisCheck(_QuellPfad);
                if (_Fehler.HatFehler())
                    return;

                _DateiNameMitPfad = Path.Combine(_QuellPfad, _DateiName);
                _DateiCheck(_DateiNameMitPfad);
                if (_Fehler.HatFehler())
                    return;

                // Both addresses are always built, whichever one the caller later uses. The base
                // URIs end in "/", so the file name is appended and does not replace the last path
                // segment.
                _FtpAdresse = new Uri(_Konfiguration.BaseUri(), _DateiName);
                _FtpAdresseBilder = new Uri(_Konfiguration.BaseUriBilder(), _DateiName);
            }
            catch (Exception exp)
            {
                // Exceptions here, such as an invalid base URI, become entries in _Fehler, so
                // callers have to test HatFehler and must not rely on catching an exception.
                LogSchreiber.SchreibeException(exp, _ServerParameter.UserId, _Logger);
                _Fehler.Add("Fehler beim Erstellen einer FtpAdresse für Datei." + _DateiNameMitPfad);
            }
        }

        /// <summary>
        /// Checkt ob die Datei vorhanden ist.
        /// </summary>
        /// <param name="dateiName">Dateiname der zu prüfenden Datei</param>
        protected virtual void _DateiCheck(string dateiName)
        {
            var dateiVohanden = _DateiBasisOperationen.ExistiertDieDatei(dateiName);
            if (dateiVohanden)
                return;

            var fehlerText = string.Format("Die Datei {0} ist nicht vorhanden.", dateiName);
            _Fehler.Add(fehlerText);
            LogSchreiber.SchreibeLogEintrag(LogLevel.Error, fehlerText, _ServerParameter.UserId, _Logger);
        }

        /// <summary>
        /// Prüft ob die angegebene Verzeichnis (Quellpfad) existiert.
        /// </summary>
        /// <param name="dateiPfad">Verzeichnis das geprüft werden soll.</param>
        protected virtual void _VerzeichnisCheck(string dateiPfad)
        {
            var existiertDasVerzeichnis = _VerzeichnisBasisOperationen.ExistiertDasVerzeichnis(dateiPfad);
            if (existiertDasVerzeichnis)
                return;

            var fehlerText = string.Format("Das Verzeichnis {0} ist ungültig.", dateiPfad);
            _Fehler.Add(fehlerText);
            LogSchreiber.SchreibeLogEintrag(LogLevel.Error, fehlerText, _ServerParameter.UserId, _Logger);
        }

        /// <summary>
        /// Setzt die in den Protect-Methoden und Prorperties genutzen Felder.
        /// </summary>
        /// <param name="dateiName">Dateiname mit kompletter Endung (.xml, .jpg etc.)</param>
        /// <param name="dateiPfad">Pfad der Datei (bsp: "C:\Meine Dateien\MeinBild.jpg")</param>
        /// <param name="serverParamter">Enthält alle Parameter die für den Upload vom Server nötig sind.
        /// Bsp: UserId (für Logger/Exception), LocationID (für eine Konfiguration die von der Location abängig ist)</param>
        protected virtual void _SetzeEigenschaften(string dateiName, string dateiPfad, ServerParameter serverParamter)
        {
            _ServerParameter = serverParamter;
            _QuellPfad = dateiPfad;
            _DateiName = dateiName;
            _Fehler = new FehlerObjekt();
            _Logger = "FtpDateiBasis";
        }

        /// <summary>
        /// Prüft die angegebenen Parameter, wirft ggf. eine ArgumentNullException.
        /// </summary>
        /// <param name="dateiName">Dateiname mit kompletter Endung (.xml, .jpg etc.)</param>
        /// <param name="dateiPfad">Pfad der Datei (bsp: "C:\Meine Dateien\MeinBild.jpg")</param>
        /// <param name="serverParamter">Enthält alle Parameter die für den Upload vom Server nötig sind.
        /// Bsp: UserId (für Logger/Exception), LocationID (für eine Konfiguration die von der Location abängig ist)</param>
        protected virtual void _ParameterCheck(string dateiName, string dateiPfad, ServerParameter serverParamter)
        {
            if (string.IsNullOrEmpty(dateiName))
                throw new ArgumentNullException("dateiName");

            if (string.IsNullOrEmpty(dateiPfad))
                throw new ArgumentNullException("dateiPfad");

            if (serverParamter == null)
                throw new ArgumentNullException("serverParamter");
        }

        protected FtpWebRequest _CreateFtpWebRequest(Uri requestUri, string method, FtpTransferMode ftpTransferMode, NetworkCredential credential)
        {
            _EnsureUriSchemeFtp(requestUri);
            var request = (FtpWebRequest)WebRequest.Create(requestUri);
            request.Method = method;
            request.Credentials = credential;
            // Any mode other than Passive means an active connection. Unlike FtpClient, UseBinary
            // is not set here, so the request keeps the FtpWebRequest default.
            request.UsePassive = ftpTransferMode == FtpTransferMode.Passive;
            request.Proxy = null;
            return request;
        }

        private static void _EnsureUriSchemeFtp(Uri requestUri)
        {
            if (requestUri.Scheme != Uri.UriSchemeFtp)
            {
                throw new ArgumentException(string.Format("Ungültige Url: {0}.\r\nDie Uri für den Ftp-Transfer sollte mit ftp:// beginnen!", requestUri), requestUri.OriginalString);
            }
        }

        protected void _EnsureFileTransferSuccess(FtpWebRequest request)
        {
            var response = (FtpWebResponse)request.GetResponse();
            response.Close();
            // The response is closed before its status is read, which works because the status is
            // already known once the response has been received.
            if (response.StatusCode != FtpStatusCode.ClosingData)
            {
                throw new Exception(response.StatusDescription);
            }
        }
    }
}
