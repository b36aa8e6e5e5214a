/*
 * Requests a URI over HTTP through four protected steps, three of them virtual, that RufeAuf runs
 * in fixed order: store the URI, reset status and answer, send the request, then read the status
 * code and body text into Antwort. The steps pass data only through instance fields, so each
 * depends on the one before it, and an instance holds the result of its most recent call.
 */
using System;
using System.Net;
using System.IO;

namespace Implementationen
{
	public class UriAufrufer: IUriAufrufer
	{
		HttpWebResponse _HttpWebResponse;
		String _Uri;

		public virtual HttpStatusCode RufeAuf(String uri)
		{
            _SpeichereParameter(uri);

            _BereiteDenAufrufVor();

            _RufeDieUriAuf();

            _WerteDasErgebnisAus();

			return _Status;
		}

	    protected void _SpeichereParameter(string uri)
	    {
	        _Uri = uri;
	    }

	    protected virtual void _BereiteDenAufrufVor()
	    {

	        _Status = HttpStatusCode.BadRequest;
	        Antwort = String.Empty;
	    }

	    protected virtual void _RufeDieUriAuf()
	    {
	        var httpWebRequest = (HttpWebRequest) WebRequest.Create(_Uri);
            // Timeout is in milliseconds, so 720000 ms gives the request twelve minutes.
            httpWebRequest.Timeout = 720000;

            _HttpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
	    }

	    protected virtual void _WerteDasErgebnisAus()
	    {
			//Status übernehmen
			_Status = _HttpWebResponse.StatusCode;

			//Antwort abholen

			var responseStream = _HttpWebResponse.GetResponseStream();

            if (responseStream != null)
                using (var reader = new StreamReader(responseStream))
                    Antwort = reader.ReadToEnd();

            // Closing the response releases its connection for the next call.
            _HttpWebResponse.Close();
	    }

		public string Antwort { get; private set; }
		HttpStatusCode _Status;
	}
}
