/*
 * Declares image download through a web client, configured first and reporting success as a bool.
 */
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public interface IFtpUeberWebClient
    {
        void Initialisiere(IFtpKonfiguration konfiguration);

        bool DownloadFile(ServerParameter parameter, string quellBild, string zielBild, string tempBild);
    }
}
