/*
 * Moves files between a local folder and an FTP or SFTP server, with the transport picked on each
 * call from the configuration's transfer mode. Download loads the configuration and lists the
 * remote folder. For each name it either removes a file that is already stored locally from the
 * server, or downloads it, deletes it remotely when configured, and raises SchreibeDenDateinamen
 * with the local name. Upload sends one local file to the base or image address and, for SFTP,
 * confirms it by listing the target folder. Download keeps its id, target folder, server
 * parameters and error object in fields read by the helpers, so each call overwrites the previous
 * call's state. Most failures come back in a returned FehlerObjekt instead of as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Renci.SshNet;
using ElvoNex.Resourcen;
using GlobaleDefinitionen;
using Renci.SshNet.Common;

namespace ElvoNex.FTP
{
    public class FtpClient : IFtpClient, IFtpUpload
    {
        /// <summary>
        /// Raised for each file that was downloaded successfully, with the name it was saved under
        /// locally. That name differs from the server name when duplicates are allowed.
        /// </summary>
        public event DateinamenHandler SchreibeDenDateinamen;
        public delegate void DateinamenHandler(string dateiname);

        /// <summary>
        /// Used for local existence checks and for removing partial downloads; the second
        /// constructor lets callers pass their own implementation.
        /// </summary>
        protected readonly Implementationen.IDateiBasisOperationen _DateiBasisOperationen;
        /// <summary>
        /// Supplies localized error texts; its culture is set from ServerParameter.Sprache at the
        /// start of Download and Upload.
        /// </summary>
        protected readonly IWinWaResourcenManager _WinWaResourcenManager;
        /// <summary>
        /// Per-call state of Download, set by _PruefeUndLegeParameterAn and read by the helpers
        /// that follow; each Download call replaces the values of the previous one.
        /// </summary>
        protected decimal _FtpKonfigurationsId;
        protected string _SpeicherpfadFuerDownload;
        protected ServerParameter _ServerParameter;
        protected FehlerObjekt _FehlerObjekt;
        /// <summary>
        /// Download and Upload call ReadConfiguration on it before reading addresses, mode or
        /// credentials; ErstelleDateilisteFuer uses whatever entry was loaded last.
        /// </summary>
        protected IFtpKonfiguration _Konfiguration;

        public FtpClient(IFtpKonfiguration konfiguration)
            : this(konfiguration, new Implementationen.DateiBasisOperationen())
        {
        }

        public FtpClient(IFtpKonfiguration konfiguration, Implementationen.IDateiBasisOperationen dateiBasisOperationen)
        {
            _Konfiguration = konfiguration;
            _DateiBasisOperationen = dateiBasisOperationen;
            _WinWaResourcenManager = new WinWaResourcenManager();
        }

        /// <summary>
        /// Replaces the configuration for all later calls; the one given to the constructor is no
        /// longer used.
        /// </summary>
        public void Initialisiere(IFtpKonfiguration konfiguration)
        {
            _Konfiguration = konfiguration;
        }

        public FehlerObjekt Download(decimal id, string speicherPfad, ServerParameter serverParamter, string task = "")
        {
            // A fresh error object per call, so errors from an earlier Download are not returned
            // again.
            _FehlerObjekt = new FehlerObjekt();

            // A null serverParamter throws ArgumentNullException here, before the try block, so
            // that case reaches the caller instead of the returned error object.
            _PruefeUndLegeParameterAn(id, speicherPfad, serverParamter);

            try
            {
                // A failed listing, or an exception that escapes the per-file loop such as a
                // failed FTP delete, ends the whole run; files handled before it stay handled.
                var dateiNamenListe = _RufeDateiListeVomFtpServerAb(task);
                _SpeichereDateienUndLoescheVonServer(dateiNamenListe);
            }
            catch (Exception exp)
            {
                // The catch adds two entries: one with the download folder and the exception
                // message, and one naming the configuration id.
                _ErstelleDownloadFehlermeldung(exp);
                LogSchreiber.SchreibeException(exp, serverParamter.UserId, "IPOS");
                _FehlerObjekt.Add(_WinWaResourcenManager["ProblemeBeimDownloadFuer"] + " " + id.ToString());
            }

            return _FehlerObjekt;
        }

        private void _InitialisiereWinWaResourcenManager(ServerParameter serverParamter)
        {
            _WinWaResourcenManager.SetzeKulturAusSprache(serverParamter.Sprache);
        }

        public IEnumerable<string> ErstelleDateilisteFuer(string uri, string verzeichnis)
        {
            var ftpAdresse = uri;
            if (!string.IsNullOrEmpty(verzeichnis))
            {
                ftpAdresse = Path.Combine(uri, verzeichnis);
            }
            return  _DownloadDateiListe(new Uri(ftpAdresse));
        }

        private void _PruefeUndLegeParameterAn(decimal id, string speicherPfad, ServerParameter serverParamter)
        {
            if (serverParamter == null)
            {
                throw new ArgumentNullException("serverParamter");
            }

            _FtpKonfigurationsId = id;
            _SpeicherpfadFuerDownload = speicherPfad;
            _ServerParameter = serverParamter;
            _InitialisiereWinWaResourcenManager(serverParamter);
        }

        private IList<string> _RufeDateiListeVomFtpServerAb(string task)
        {
            // The configuration must be loaded first because the base address comes from the
            // loaded entry.
            _ReadConfiguration(task);
            var baseUri = new Uri(_Konfiguration.BaseUri().ToString()); // ToString hier notwendig...; 
            return _DownloadDateiListe(baseUri);
        }

        /// <summary>
        /// The task names WebCamPrinterDownload and InletBildDownload both load the
        /// WebCamPrinterDownload entry. Any other value, including the default empty string, loads
        /// with Tasks.Unknown. The method is virtual, so derived clients can choose a different
        /// entry.
        /// </summary>
        protected virtual void _ReadConfiguration(string task)
        {
            if (task == Tasks.WebCamPrinterDownload.ToString() || task == Tasks.InletBildDownload.ToString())
            {
                _Konfiguration.ReadConfiguration(_ServerParameter, _FtpKonfigurationsId, Tasks.WebCamPrinterDownload);
            }
            else
            {
                _Konfiguration.ReadConfiguration(_ServerParameter, _FtpKonfigurationsId, Tasks.Unknown);
            }
        }

        /// <summary>
        /// Files are handled one after another in the order the server listed them.
        /// </summary>
        protected virtual void _SpeichereDateienUndLoescheVonServer(IList<string> dateiNamenListe)
        {
            foreach (var dateiName in dateiNamenListe)
            {
                _SpeichereDateiUndLoescheVonServer(dateiName);
            }
        }

        protected void _SpeichereDateiUndLoescheVonServer(string dateiName)
        {
            // The local name is decided first because the already-downloaded check looks for that
            // name, not the server name. With duplicates allowed, the name carries the current
            // second, so the check only matches a file saved within that same second.
            string dateiNameFuerSpeicherung = _ErmittleDateiNamenFuerSpeicherung(dateiName);

            if (_DateiWurdeSchonRuntergeladen(dateiNameFuerSpeicherung))
            {
                // Already stored locally: the download is skipped, and the server copy is removed
                // only if deletion is configured.
                _LoescheFuer(dateiName);
            }
            else
            {
                _Ladefuer(dateiName, dateiNameFuerSpeicherung);
            }
        }

        private string _ErmittleDateiNamenFuerSpeicherung(string dateiName)
        {
            if (!_Konfiguration.DoppelteDateienErlauben())
            {
                // Without duplicates the server name is kept, so a later file with the same name
                // counts as already downloaded.
                return dateiName;
            }

            // With duplicates allowed, a timestamp is inserted so each download gets a new name,
            // for example "auftrag.xml" becomes "auftrag_20240101_120000.xml". Only the text
            // before the first dot and the part between the first and second dot are kept, so
            // "a.b.xml" becomes "a_<stamp>.b". A name without a dot gets no extension:
            // "auftrag" becomes "auftrag_<stamp>".
            const string format = "{0}_{1}.{2}";
            var ersterTeilDesDateiNamens = dateiName.Split('.')[0];
            return string.Format(format, ersterTeilDesDateiNamens, DateTime.Now.ToString("yyyyMMdd_HHmmss"), dateiName.Split('.').ElementAtOrDefault(1)).TrimEnd('.');
        }

        private void _LoescheFuer(string dateiName)
        {
            // With deletion switched off, the file stays on the server and is skipped on later
            // runs while a local copy exists.
            if (_Konfiguration.DateiLoeschen())
            {
                _LoescheDateiVonFtpServer(new Uri(_Konfiguration.BaseUri(), dateiName));
            }
        }

        private void _Ladefuer(string dateiName, string dateiNameFuerSpeicherung)
        {
            var rufeDateiAb = _RufeDateiAb(dateiName, dateiNameFuerSpeicherung);
            // A failed download has already been logged and returned false; the server file is
            // kept and no event is raised, so the next run tries again.
            if (!rufeDateiAb)
            {
                return;
            }

            // Deletion runs before the event, so handlers get the name only after the remote copy
            // has been dealt with.
            _LoescheFuer(dateiName);
            _OnSchreibeDenDateinamen(dateiNameFuerSpeicherung);
        }

        private bool _RufeDateiAb(string dateiName, string dateiNameFuerSpeicherung)
        {
            var ftpAdresse = new Uri(_Konfiguration.BaseUri(), dateiName);
            // The local target is the download folder joined with the name chosen for saving,
            // which may be the timestamped one.
            return _DownloadDatei(ftpAdresse, Path.Combine(_SpeicherpfadFuerDownload, dateiNameFuerSpeicherung));
        }

        public virtual void _OnSchreibeDenDateinamen(string dateiname)
        {
            if (SchreibeDenDateinamen != null)
            {
                SchreibeDenDateinamen(dateiname);
            }
        }

        private bool _DateiWurdeSchonRuntergeladen(string dateiName)
        {
            var dateiPfad = Path.Combine(_SpeicherpfadFuerDownload, dateiName);
            // A file counts as present if it lies in the download folder or in its OLD subfolder,
            // for example "C:\dl\a.xml" or "C:\dl\OLD\a.xml".
            var dateiPfadImOld = Path.Combine(Path.Combine(_SpeicherpfadFuerDownload, "OLD"), dateiName);
            var existiertDieDatei = _DateiBasisOperationen.ExistiertDieDatei(dateiPfad) || _DateiBasisOperationen.ExistiertDieDatei(dateiPfadImOld);
            if (existiertDieDatei)
            {
                
                LogSchreiber.SchreibeLogEintrag(LogLevel.Info, "Import-Datei Existiert schon. " + dateiName, _ServerParameter.UserId, "IPOS");
            }

            return existiertDieDatei;
        }

        private IList<string> _DownloadDateiListe(Uri ftpAdresse)
        {
            List<string> dateiNamen;
            // In FtpKonfigurationBasis, any base address containing "SFTP" in any letter case
            // selects SFTP; otherwise the passive flag picks between Passive and Active.
            if (_Konfiguration.TransferMode() == FtpTransferMode.Sftp)
            {
                dateiNamen = _HoleDateiListePerSftp(ftpAdresse);
            }
            else
            {
                dateiNamen = _HoleDateiListePerFtp(ftpAdresse);
            }
            return dateiNamen;
        }

        private List<string> _HoleDateiListePerSftp(Uri ftpAdresse)
        {
            List<string> dateiNamen = new List<string>();
            int port = ftpAdresse.Port == -1 ? 22 : ftpAdresse.Port;
            using (SftpClient client = new SftpClient(ftpAdresse.Host, port,_Konfiguration.Credential().UserName,_Konfiguration.Credential().Password))
            {
                client.Connect();
                var foundedFiles = client.ListDirectory(ftpAdresse.AbsolutePath);
                // Only regular files are returned, so directories are left out; unlike the FTP
                // path, no extension filter is applied.
                dateiNamen = foundedFiles.Where(x => x.IsRegularFile).Select(x => x.Name).ToList();
            }

            return dateiNamen;
        }

        private List<string> _HoleDateiListePerFtp(Uri ftpAdresse)
        {
            List<string> dateiNamen = new List<string>();
            // ListDirectory answers with bare names, one per line, which are read with the system
            // default encoding.
            var request = _CreateFtpWebRequest(ftpAdresse, WebRequestMethods.Ftp.ListDirectory, _Konfiguration.TransferMode(), _Konfiguration.Credential());

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                Stream responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    using (var reader = new StreamReader(responseStream, Encoding.Default))
                    {
                        while (!reader.EndOfStream)
                        {
                            var dateiName = reader.ReadLine();
                            // Path.GetExtension keeps the dot, so "a.xml" gives ".xml" and
                            // "readme" gives an empty string; the derived configuration decides
                            // whether the name is kept.
                            var extension = Path.GetExtension(dateiName);

                            if (_Konfiguration.PasstDieDateiEndung(extension))
                            {
                                dateiNamen.Add(dateiName);
                            }
                        }
                    }
                }
            }
            return dateiNamen;
        }

        private bool _DownloadDatei(Uri ftpAdresse, string dateiPfad)
        {
            // Any exception, including a rejected target path, is logged and turned into false, so
            // one bad file does not stop the others.
            var result = true;
            try
            {
                // The target is checked before any local file is created, so a rejected name
                // writes nothing.
                _PruefeZielpfadImDownloadVerzeichnis(dateiPfad);
                if (_Konfiguration.TransferMode() == FtpTransferMode.Sftp)
                {
                    _DownloadDateiPerSftp(ftpAdresse, dateiPfad);
                }
                else
                {
                    _DownloadeDateiPerFtp(ftpAdresse, dateiPfad);
                }
            }
            catch (Exception ex)
            {
                LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "Datei konnte nicht gespeichert werden!: " + dateiPfad + " Exception: " + ex, _ServerParameter.UserId, "Edifact");
                result = false;
            }

            return result;
        }

        private void _PruefeZielpfadImDownloadVerzeichnis(string dateiPfad)
        {
            // An empty download folder means the current directory. The trailing separator is
            // added so that "C:\dl2\x" is not accepted for the base "C:\dl".
            var basisPfad = Path.GetFullPath(string.IsNullOrEmpty(_SpeicherpfadFuerDownload) ? "." : _SpeicherpfadFuerDownload);
            if (!basisPfad.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basisPfad += Path.DirectorySeparatorChar;
            }

            var zielPfad = Path.GetFullPath(dateiPfad);
            // Example: base "C:\dl" with the name "..\x.txt" resolves to "C:\x.txt", which does
            // not start with "C:\dl\", so this throws. The comparison ignores letter case.
            if (!zielPfad.StartsWith(basisPfad, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Zielpfad liegt außerhalb des Download-Verzeichnisses: " + dateiPfad);
            }
        }

        private void _DownloadDateiPerSftp(Uri ftpAdresse, string dateiPfad)
        {
            var port = ftpAdresse.Port == -1 ? 22 : ftpAdresse.Port;
            using (var client = new SftpClient(ftpAdresse.Host, port, _Konfiguration.Credential().UserName, _Konfiguration.Credential().Password))
            {
                // CreateNew throws if the file already exists; that happens outside the inner try,
                // so the existing file is left in place and _DownloadDatei reports false.
                using (var fs = new FileStream(dateiPfad, FileMode.CreateNew))
                {
                    try
                    {
                        client.Connect();
                        client.DownloadFile(ftpAdresse.AbsolutePath, fs);
                    }
                    catch
                    {
                        // An empty or partial file would count as received on the next run.
                        fs.Close();
                        _DateiBasisOperationen.DateiLoeschen(dateiPfad);
                        throw;
                    }
                }
            }
        }

        private void _DownloadeDateiPerFtp(Uri ftpAdresse, string dateiPfad)
        {
            var request = _CreateFtpWebRequest(ftpAdresse, WebRequestMethods.Ftp.DownloadFile, _Konfiguration.TransferMode(), _Konfiguration.Credential());
            // File.Create overwrites an existing file. The usings dispose the local file first,
            // then the response stream, then the response.
            using (var response = (FtpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (Stream file = File.Create(dateiPfad))
            {
                try
                {
                    _CopyStream(responseStream, file);
                }
                catch
                {
                    // A partial file would count as received on the next run.
                    file.Close();
                    _DateiBasisOperationen.DateiLoeschen(dateiPfad);
                    throw;
                }
            }
        }

        private void _CopyStream(Stream input, Stream output)
        {
            // Copies in 32 KB chunks until Read returns 0, which marks the end of the server
            // stream.
            var buffer = new byte[32768];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    return;
                output.Write(buffer, 0, read);
            }
        }

        protected void _LoescheDateiVonFtpServer(Uri ftpAdresse)
        {
            if (_Konfiguration.TransferMode() == FtpTransferMode.Sftp)
            {
                _LoescheDateiPerSftp(ftpAdresse);
            }
            else
            {
                _LoescheDateiPerFtp(ftpAdresse);
            }
        }

        private void _LoescheDateiPerSftp(Uri ftpAdresse)
        {
            // SFTP delete failures are logged and swallowed, so the run continues with the next
            // file.
            try
            {
                var port = ftpAdresse.Port == -1 ? 22 : ftpAdresse.Port;
                using (var client = new SftpClient(ftpAdresse.Host, port, _Konfiguration.Credential().UserName, _Konfiguration.Credential().Password))
                {
                    client.Connect();
                    client.DeleteFile(ftpAdresse.AbsolutePath);
                }

            }
            catch (Exception exp)
            {
                LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "Datei konnte nicht vom SFTP Server gelöscht werden! Username: " + _Konfiguration.Credential().UserName + " Datei: " + ftpAdresse + " Exception: " + exp.StackTrace, _ServerParameter.UserId, "Edifact");
            }
        }

        private void _LoescheDateiPerFtp(Uri ftpAdresse)
        {
            // Exceptions from GetResponse are not caught here and end the Download loop; a
            // response with any status other than FileActionOK is only logged.
            var request = _CreateFtpWebRequest(ftpAdresse, WebRequestMethods.Ftp.DeleteFile, _Konfiguration.TransferMode(), _Konfiguration.Credential());
            using (var response = (FtpWebResponse)request.GetResponse())
            {
                if (response.StatusCode != FtpStatusCode.FileActionOK)
                {
                    LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "Datei konnte nicht vom FTP Server gelöscht werden! Username: " + _Konfiguration.Credential().UserName + " Datei: " + ftpAdresse + " ResponseStatusCode: " + response.StatusCode, _ServerParameter.UserId, "Edifact");
                }
            }
        }

        private void _ErstelleDownloadFehlermeldung(Exception ex)
        {
            var errorBuilder = new StringBuilder();
            // The localized text takes the download folder as its placeholder.
            errorBuilder.AppendLine(string.Format(_WinWaResourcenManager["FehlerBeimDateidownloadVonX"], _SpeicherpfadFuerDownload));
            errorBuilder.Append(ex.Message);
            _FehlerObjekt.Add(errorBuilder.ToString());
        }

        public FehlerObjekt Upload(string auftragsNr, string dateiName, string dateiPfad, decimal id, ServerParameter serverParamter, bool bildUpload = false)
        {
            // This runs before the try block, so a null serverParamter throws instead of returning
            // an error object.
            _InitialisiereWinWaResourcenManager(serverParamter);

            // A local error object, so Upload leaves the Download state in _FehlerObjekt
            // untouched.
            var fehlerObjekt = new FehlerObjekt();
            string dateiNameMitPfad = null;
            Uri ftpAdresse = null;
            try
            {
                _Konfiguration.ReadConfiguration(serverParamter, id);
                // Image uploads go to the separate image base address, and all other uploads go to
                // the normal base address.
                var ftpBasePfad = bildUpload ? _Konfiguration.BaseUriBilder() : _Konfiguration.BaseUri();
                dateiNameMitPfad = Path.Combine(dateiPfad, dateiName);
                ftpAdresse = new Uri(ftpBasePfad, dateiName);
                _Upload(dateiNameMitPfad, ftpAdresse, _Konfiguration.TransferMode(), _Konfiguration.Credential());
            }
            catch (Exception exp)
            {
                LogSchreiber.SchreibeException(exp, serverParamter.UserId, "IPOS");
                var errorBuilder = new StringBuilder();
                errorBuilder.AppendLine(string.Format(_WinWaResourcenManager["DerAuftragFuerAuftragnummerXKannNichtDurchgefuehrtWerden"], auftragsNr));
                // Both values are still null when reading the configuration or building the
                // address failed, so the second line appears only once source and target are
                // known.
                if (dateiNameMitPfad != null && ftpAdresse != null)
                {
                    errorBuilder.AppendLine(string.Format(_WinWaResourcenManager["FehlerBeimDateiuploadVonXNachY"], dateiNameMitPfad, ftpAdresse.OriginalString));
                }
                errorBuilder.Append(exp.Message);
                fehlerObjekt.Add(errorBuilder.ToString());
            }

            return fehlerObjekt;
        }

        private void _Upload(string dateiNameMitPfad, Uri requestUri, FtpTransferMode ftpTransferMode, NetworkCredential credential)
        {
            if (ftpTransferMode == FtpTransferMode.Sftp)
            {
                _UploadPerSftp(credential, requestUri, dateiNameMitPfad);
            }
            else
            {
                _UploadPerFtp(ftpTransferMode, credential, requestUri, dateiNameMitPfad);
            }
        }

        private void _UploadPerFtp(FtpTransferMode ftpTransferMode, NetworkCredential credential, Uri ftpUri, string dateiNameMitPfad)
        {
            var request = _CreateFtpWebRequest(ftpUri, WebRequestMethods.Ftp.UploadFile, ftpTransferMode, credential);
            // With KeepAlive off, the control connection is closed after this single upload.
            request.KeepAlive = false;
            _WriteFileToRequestStream(dateiNameMitPfad, request);
            // The upload counts as done only when the server answers ClosingData (226) after all
            // data has been written.
            _EnsureFileTransferSuccess(request);
        }

        private void _UploadPerSftp(NetworkCredential credential, Uri ftpUri, string dateiNameMitPfad)
        {
            var dateiName = Path.GetFileName(dateiNameMitPfad);
            var port = ftpUri.Port == -1 ? 22 : ftpUri.Port;
            using (var client = new SftpClient(ftpUri.Host, port, credential.UserName, credential.Password))
            {
                client.Connect();

                // The folder is the remote path without the file name, for example "/out/a.xml"
                // gives "/out/". That folder is listed after the upload to confirm the file
                // arrived.
                var directory = ftpUri.AbsolutePath.Replace(dateiName, string.Empty).TrimEnd();
                using (var fs = new FileStream(dateiNameMitPfad, FileMode.Open))
                {
                    // The SFTP buffer is 1024 bytes for every file: SSH.NET needs room for its
                    // packet overhead, so a buffer sized by a short file would lose it.
                    client.BufferSize = 1024;
                    client.UploadFile(fs, ftpUri.AbsolutePath);
                }
                var foundedFiles = client.ListDirectory(directory);
                // If no entry in that folder has the uploaded name, the upload is reported as
                // failed by throwing, which Upload turns into an error entry.
                if(foundedFiles.All(x => x.Name != dateiName))
                {
                    throw new Exception(_WinWaResourcenManager["SftpUploadDateiKonnteNichtHochgeladenWerden"] + " " + dateiNameMitPfad);
                }
            }
        }

        private static void _WriteFileToRequestStream(string datei, FtpWebRequest request)
        {
                using (var inputStream = File.OpenRead(datei))
                using (Stream outputStream = request.GetRequestStream())
                {
                    inputStream.CopyTo(outputStream);
                    inputStream.Close();
                    outputStream.Close();
                }
        }

        private FtpWebRequest _CreateFtpWebRequest(Uri requestUri, string method, FtpTransferMode ftpTransferMode, NetworkCredential credential)
        {
            _EnsureUriSchemeFtp(requestUri);
            var request = (FtpWebRequest)WebRequest.Create(requestUri);             
            request.Method = method;
            request.Credentials = credential;     
            // UsePassive is true only for Passive, so Active gets false. SFTP never reaches this
            // method because every caller branches off earlier.
            request.UsePassive = ftpTransferMode == FtpTransferMode.Passive;
            // With no proxy set, requests go straight to the server, and UseBinary turns off
            // line-ending conversion during transfers.
            request.Proxy = null;
            request.UseBinary = true;
            return request;
        }

        private void _EnsureUriSchemeFtp(Uri requestUri)
        {
            if (requestUri.Scheme != Uri.UriSchemeFtp)
            {
                throw new ArgumentException(string.Format(_WinWaResourcenManager["UngueltigeUrlXDieUriFuerDenFtpTransferSollteMitFtpBeginnen"], requestUri), requestUri.OriginalString);
            }
        }

        private void _EnsureFileTransferSuccess(FtpWebRequest request)
        {
            var response = (FtpWebResponse)request.GetResponse();
            response.Close();
            if (response.StatusCode != FtpStatusCode.ClosingData)
            {
                throw new Exception(response.StatusDescription);
            }
        }
    }
}
