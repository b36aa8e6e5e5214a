/*
 * Declares a download of a named file from a source path into a save path, returning a
 * FehlerObjekt; a flag controls deletion afterwards.
 */
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public interface IFtpDateiDownload
    {
        FehlerObjekt Download(ServerParameter serverParamter, string dateiName, string speichernPfad, string quellpfad);

        bool LoescheDateiNachDemDownload { get; set; }
    }
}
