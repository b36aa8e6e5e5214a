/*
 * FTP client variant that reads its configuration from the current server parameter and
 * configuration id, ignoring the task argument the base class passes in.
 */
using Implementationen;
using GlobaleDefinitionen;

namespace ElvoNex.FTP
{
    public class InvoicFtpClient : FtpClient, IInvoicFtpClient
    {
        public InvoicFtpClient(IFtpKonfiguration konfiguration)
            : base(konfiguration)
        {
        }

        public InvoicFtpClient(IFtpKonfiguration konfiguration, IDateiBasisOperationen dateiBasisOperationen)
            : base(konfiguration, dateiBasisOperationen)
        {
        }

        protected override void _ReadConfiguration(string task)
        {
            _Konfiguration.ReadConfiguration(_ServerParameter, _FtpKonfigurationsId);
        }
    }
}
