/*
 * Uploads one local file to an FTP server through the injected IFtpClient, after the base class
 * has checked the parameters and built the target address. Both public methods run the same
 * preparation and return the collected errors early if it failed. Otherwise they hand the transfer
 * to the client and merge its errors into the shared _Fehler object. Exceptions from the transfer
 * are logged and turned into an error entry, so the caller gets the FehlerObjekt back instead of
 * an exception. A protected virtual hook copies a file into an FtpWebRequest stream, and
 * subclasses can replace it.
 */
using System;
using System.IO;
using System.Net;
using Implementationen;
using ElvoNex.Logging;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public class FtpDateiUpload : FtpDateiBasis, IFtpDateiUpload
    {
        /// <summary>
        /// Default wiring: real directory and file operations, plus an FtpClient built from the
        /// same configuration.
        /// </summary>
        public FtpDateiUpload(IFtpKonfiguration konfiguration) : base(konfiguration, new VerzeichnisBasisOperationen(),
            new DateiBasisOperationen(), new FtpClient(konfiguration))
        {
        }

        public FtpDateiUpload(IFtpKonfiguration konfiguration,
            IVerzeichnisBasisOperationen verzeichnisBasisOperationen, IDateiBasisOperationen dateiBasisOperationen,
            IFtpClient ftpClient) : base(konfiguration, verzeichnisBasisOperationen, dateiBasisOperationen, ftpClient)
        {
        }

        public FehlerObjekt Upload(string dateiName, string dateiPfad, decimal edemEdem, ServerParameter serverParamter)
        {
            // Must run before the try block, because it sets _Logger, which the catch block uses
            // for logging.
            _BereiteUploadVor(dateiName, dateiPfad, serverParamter);
            if (_Fehler.HatFehler())
                return _Fehler;
            try
            {
                // The final false is the only difference from UploadBild, which passes true; the
                // empty first argument goes to the client unchanged.
                var ftpFehler = _FtpClient.Upload("", dateiName, dateiPfad, edemEdem, serverParamter, false);
                if (ftpFehler.HatFehler())
                    _Fehler.AddRange(ftpFehler);
            }
            catch (Exception ausnahme)
            {
                LogSchreiber.SchreibeException(ausnahme, _ServerParameter.UserId, _Logger);
                _Fehler.Add("Fehler beim Upload der Datei." + _DateiNameMitPfad);
            }
            return _Fehler;
        }

        public FehlerObjekt UploadBild(string dateiName, string dateiPfad, decimal edemEdem, ServerParameter serverParamter)
        {
            _BereiteUploadVor(dateiName, dateiPfad, serverParamter);
            if (_Fehler.HatFehler())
                return _Fehler;
            try
            {
                // Same call as in Upload, but with true as the last argument.
                var ftpFehler = _FtpClient.Upload("", dateiName, dateiPfad, edemEdem, serverParamter, true);
                if (ftpFehler.HatFehler())
                    _Fehler.AddRange(ftpFehler);
            }
            catch (Exception ausnahme)
            {
                LogSchreiber.SchreibeException(ausnahme, _ServerParameter.UserId, _Logger);
                _Fehler.Add("Fehler beim Upload der Datei." + _DateiNameMitPfad);
            }
            return _Fehler;
        }

        private void _BereiteUploadVor(string dateiName, string dateiPfad, ServerParameter serverParamter)
        {
            _ParameterCheck(dateiName, dateiPfad, serverParamter);
            _SetzeEigenschaften(dateiName, dateiPfad, serverParamter);
            _ErstelleFtpAdresse();
        }

        protected override void _SetzeEigenschaften(string dateiName, string dateiPfad, ServerParameter serverParamter)
        {
            base._SetzeEigenschaften(dateiName, dateiPfad, serverParamter);
            // Runs after the base call, so this logger name replaces any value the base set.
            _Logger = "FtpDateiUpload";
        }

        protected virtual void _WriteFileToRequestStream(string datei, FtpWebRequest request)
        {
            using (var quelle = File.OpenRead(datei))
            using (var stream = request.GetRequestStream())
            {
                const int bufferSize = 1024;
                int laenge;
                // The chunk size is the smaller of the file length and 1024. For a 2500-byte file
                // the reads return 1024, 1024, 452, then 0, and the 0 ends the loop. An empty file
                // gives a zero-length buffer, the first read returns 0 and nothing is written.
                var readBytes = Math.Min(quelle.Length, bufferSize);
                do
                {
                    var buffer = new byte[readBytes];
                    laenge = quelle.Read(buffer, 0, (int)readBytes);
                    // continue in a do-while jumps to the condition, which is false when laenge is
                    // 0, so this ends the loop without writing.
                    if (laenge == 0)
                        continue;
                    stream.Write(buffer, 0, laenge);
                }
                while (laenge != 0);
                quelle.Close();
                stream.Close();
            }
        }
    }
}
