using System.IO;
using System.Net;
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
        /// Reads the file's bytes unchanged, so pictures and any text encoding arrive as they are.
        /// ContentLength is set before GetRequestStream because the request headers are fixed once
        /// the stream is obtained.
        /// </summary>
        protected override void _WriteFileToRequestStream(string datei, FtpWebRequest request)
        {
            using (var sr = new BinaryReader(File.OpenRead(datei)))
            {
                var fileContents = sr.ReadBytes((int)sr.BaseStream.Length);
                sr.Close();
                request.ContentLength = fileContents.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(fileContents, 0, fileContents.Length);
                    requestStream.Close();
                }
            }
        }
    }
}
