/*
 * Downloads a file with a configured web client and moves it into place through a temporary file,
 * making up to _Versuche attempts. Initialisiere must be called before DownloadFile; if it was
 * not, DownloadFile returns false. Each call stores its arguments in fields that
 * _LadeDateiHerunter reads, and every download overwrites them.
 */
using System;
using System.Net;
using Implementationen;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public class FtpUeberWebClient : IFtpUeberWebClient
    {
        /// <summary>
        /// Number of attempts. With 2, a first failure is logged as "1. Versuch ..." and one more
        /// attempt follows.
        /// </summary>
        private const byte _Versuche = 2;
        private readonly IDateiBasisOperationen _DateiBasisOperationen;
        private FennebexWebClient _WebClient;
        private ServerParameter _Parameter;
        private string _QuellBild;
        private string _ZielBild;
        private string _TempBild;

        public FtpUeberWebClient() : this(new DateiBasisOperationen())
        {
        }

        public FtpUeberWebClient(IDateiBasisOperationen dateiBasisOperationen)
        {
            _DateiBasisOperationen = dateiBasisOperationen;
        }

        public void Initialisiere(IFtpKonfiguration konfiguration)
        {
            _WebClient = new FennebexWebClient
            {
                Credentials = new NetworkCredential(konfiguration.Credential().UserName, konfiguration.Credential().Password),
                Modus = konfiguration.TransferMode()
            };
        }

        public bool DownloadFile(ServerParameter parameter, string quellBild, string zielBild, string tempBild)
        {
            // No client means Initialisiere has not run, so nothing is tried or logged.
            if (_WebClient == null)
                return false;
            _SpeichereParameter(parameter, quellBild, zielBild, tempBild);
            var ladeErfolgreich = false;
            for (var i = 1; i <= _Versuche; i++)
            {
                try
                {
                    _LadeDateiHerunter();
                    // Reached only when the whole download-and-copy sequence finished without
                    // throwing.
                    ladeErfolgreich = true;
                }
                catch (Exception ausnahme)
                {
                    // Each failed attempt is logged at Error level with its attempt number, the
                    // source and the target.
                    var nachricht = $"{i}. Versuch Download von {_QuellBild} nach {_ZielBild}.";
                    LogSchreiber.SchreibeLogEintrag(LogLevel.Error, nachricht, _Parameter.UserId, "FtpUeberWebClient", ausnahme);
                }
                if (ladeErfolgreich)
                    break;
            }
            return ladeErfolgreich;
        }

        private void _SpeichereParameter(ServerParameter parameter, string quellBild, string zielBild, string tempBild)
        {
            _Parameter = parameter;
            _QuellBild = quellBild;
            _ZielBild = zielBild;
            _TempBild = tempBild;
        }

        private void _LadeDateiHerunter()
        {
            if (_DateiBasisOperationen.ExistiertDieDatei(_TempBild))
                _DateiBasisOperationen.DateiLoeschen(_TempBild);
            // The download goes to the temp path first, so if it throws, the existing target file
            // is left untouched.
            _WebClient.DownloadFile(_QuellBild, _TempBild);
            if (_DateiBasisOperationen.ExistiertDieDatei(_ZielBild))
                _DateiBasisOperationen.DateiLoeschen(_ZielBild);
            // The old target was deleted just above; the temp file is copied over it and then
            // removed.
            _DateiBasisOperationen.DateiKopieren(_TempBild, _ZielBild);
            if (_DateiBasisOperationen.ExistiertDieDatei(_TempBild))
                _DateiBasisOperationen.DateiLoeschen(_TempBild);
        }
    }
}
