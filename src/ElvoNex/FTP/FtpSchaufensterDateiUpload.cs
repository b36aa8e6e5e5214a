using System.IO;
using System.Net;
using System.Text;
using Implementationen;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    /// <summary>
    /// Upload variant that sends the whole file in a single write with an explicit content length.
    /// </summary>
    public class FtpSchaufensterDateiUpload : FtpDateiUpload
    {
        public FtpSchaufensterDateiUpload(IFtpKonfiguration konfiguration)
            : base(konfiguration)
        {
        }

        public FtpSchaufensterDateiUpload(IFtpKonfiguration konfiguration, IVerzeichnisBasisOperationen verzeichnisBasisOperationen, IDateiBasisOperationen dateiBasisOperationen, IFtpClient ftpClient)
            : base(konfiguration, verzeichnisBasisOperationen, dateiBasisOperationen, ftpClient)
        {
        }

        /// <summary>
        /// Reads the file as text in the system default encoding and encodes it back to bytes.
        /// ContentLength is set before GetRequestStream because the request headers are fixed once
        /// the stream is obtained.
        /// </summary>
        protected override void _WriteFileToRequestStream(string datei, FtpWebRequest request)
        {
            using (var sr = new StreamReader(datei, Encoding.Default))
            {
                var fileContents = Encoding.Default.GetBytes(sr.ReadToEnd());
                sr.Close();
                request.ContentLength = fileContents.Length;

                var requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();
            }
        }
    }
}
