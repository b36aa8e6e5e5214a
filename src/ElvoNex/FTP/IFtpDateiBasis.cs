namespace ElvoNex.FTP
{
    /// <summary>
    /// The FTP file classes; FtpDateiBasis offers its work to subclasses only.
    /// </summary>
    public interface IFtpDateiBasis
    {
    }

    public interface IInvoicFtpClient : IFtpClient
    {
    }
}
