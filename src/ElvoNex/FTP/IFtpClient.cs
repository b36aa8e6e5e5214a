/*
 * Extends IFtpUpload with a file-name event, directory listing for a URI and initialisation from a
 * configuration.
 */
using System.Collections.Generic;

namespace ElvoNex.FTP
{
    public interface IFtpClient : IFtpUpload
    {
        event FtpClient.DateinamenHandler SchreibeDenDateinamen;

        IEnumerable<string> ErstelleDateilisteFuer(string uri, string verzeichnis);

        void Initialisiere(IFtpKonfiguration konfiguration);
    }
}
