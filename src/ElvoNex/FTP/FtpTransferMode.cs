/*
 * Lists the FTP transfer modes, with SFTP as a third option.
 */
namespace ElvoNex.FTP
{
    public enum FtpTransferMode
    {
        Active = 0,
        Passive = 1,
        Sftp = 2,
    }
}
