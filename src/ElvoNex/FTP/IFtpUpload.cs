/*
 * Contract for uploading a named file from a local path, and for downloading by id to a save path,
 * against a ServerParameter server; both return a FehlerObjekt.
 */
using ElvoNex.GlobaleDefinitionen;
using ElvoNex.Logging;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public interface IFtpUpload
    {
        FehlerObjekt Upload(string auftragsNr, string dateiName, string dateiPfad, decimal id, ServerParameter serverParamter, bool bildUpload = false);

        FehlerObjekt Download(decimal id, string speicherPfad, ServerParameter serverParamter, string task = "");
    }
}
