using System.Net;

namespace ElvoNex.FTP
{
	/// <summary>
	/// Setzt die von <see cref="WebClient"/> generierte <see cref="System.Net.FtpWebRequest"/> je nach <see cref="Modus"/> auf Passive- oder Active-Mode
	/// </summary>
	public class FennebexWebClient : WebClient
	{
		public FtpTransferMode Modus { get; set; }

		protected override WebRequest GetWebRequest(System.Uri address)
		{
			var request = base.GetWebRequest(address);
			// Requests that are not FTP are returned unchanged.
			if (request is FtpWebRequest)
			{
                (request as FtpWebRequest).UsePassive = Modus == FtpTransferMode.Passive;
  			}
			return request;
		}
	}
}
