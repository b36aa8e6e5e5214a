/*
 * Numbers the FTP job kinds from 1, so no member has the value 0.
 */
namespace ElvoNex.FTP
{
    public enum FtpTyp
    {
        Edifact = 1,
        EkSet = 2,
        BildDownload = 3,
        DateiUpload = 4,
        CsvDownload = 5,
        BteFtpDownload = 6,
    }
}
