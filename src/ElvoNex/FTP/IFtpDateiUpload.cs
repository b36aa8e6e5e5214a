/*
 * Declares uploads of a file or an image, each taking a name, a path, an edem id and server
 * parameters, and each returning a FehlerObjekt.
 */
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public interface IFtpDateiUpload
    {
        FehlerObjekt Upload(string dateiName, string dateiPfad, decimal edemEdem, ServerParameter serverParamter);

        FehlerObjekt UploadBild(string dateiName, string dateiPfad, decimal edemEdem, ServerParameter serverParamter);
    }
}
