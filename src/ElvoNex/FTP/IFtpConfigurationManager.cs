/*
 * Exposes FTP settings as methods that return URIs, credentials, flags and a byte type code. One
 * of three ReadConfiguration overloads loads them, keyed by a decimal id and optionally a creator
 * or a Tasks value. KeineKonfigurationVorhanden marks the case where none was found.
 */
using GlobaleDefinitionen;
using Implementationen;

namespace ElvoNex.FTP
{
    public interface IFtpConfigurationManager
    {
        string UploadBaseUri();

        string UploadBaseUriBilder();

        string UserName();

        string Password();

        bool UsePassive();

        byte FtpTyp();

        bool FtpFileDelete();

        void ReadConfiguration(ServerParameter serverParamter, decimal id);

        void ReadConfiguration(ServerParameter serverParamter, decimal id, string ersteller);

        void ReadConfiguration(ServerParameter serverParamter, decimal id, Tasks task);

        bool KeineKonfigurationVorhanden { get; set; }

        bool DoppelteDateienErlaubt();
    }
}
