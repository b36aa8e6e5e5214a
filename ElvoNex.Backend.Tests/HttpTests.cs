/*
 * Tests the HTTP client helpers against a real HttpListener that each test instance starts on a
 * free loopback port. The constructor asks the OS for a free port and registers that address as
 * the listener prefix. It then starts a background loop that answers every request with its
 * method, Authorization header and body as UTF-8 text. Requests to /umleitung get a 302 pointing
 * at the ziel path, POST requests get 201 and all others get 200. Dispose closes the listener,
 * which ends the answering loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ElvoNex.Http;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    /// <summary>
    /// Runs an HttpListener on 127.0.0.1 that echoes what it received.
    /// </summary>
    public class HttpTests : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly string _Basis;

        public HttpTests()
        {
            Datenbank.Leere();
            // Binding to port 0 lets the OS pick a free port, and its number is read back from
            // LocalEndpoint.
            var freierPort = new TcpListener(IPAddress.Loopback, 0);
            freierPort.Start();
            _Basis = "http://127.0.0.1:" + ((IPEndPoint)freierPort.LocalEndpoint).Port + "/";
            freierPort.Stop();
            _Listener.Prefixes.Add(_Basis);
            _Listener.Start();
            Task.Run(() => _Beantworte());
        }

        public void Dispose()
        {
            _Listener.Close();
        }

        private void _Beantworte()
        {
            // GetContext blocks until a request arrives. Closing the listener in Dispose makes it
            // throw, and the catch ends the loop.
            while (_Listener.IsListening)
            {
                HttpListenerContext kontext;
                try
                {
                    kontext = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var anfrage = kontext.Request;
                var antwort = kontext.Response;
                // A GET with no Authorization header and an empty body yields "GET  " with two
                // spaces, which is the text UriAufruferUndWebRequestRufenAuf expects.
                var text = anfrage.HttpMethod + " " + anfrage.Headers["Authorization"] + " " + new StreamReader(anfrage.InputStream).ReadToEnd();
                if (anfrage.Url.AbsolutePath == "/umleitung")
                {
                    antwort.StatusCode = 302;
                    antwort.RedirectLocation = _Basis + "ziel";
                }
                else
                {
                    antwort.StatusCode = anfrage.HttpMethod == "POST" ? 201 : 200;
                }

                // The echo text is written for redirects too, so the 302 response also carries a
                // body.
                var bytes = Encoding.UTF8.GetBytes(text);
                antwort.OutputStream.Write(bytes, 0, bytes.Length);
                antwort.Close();
            }
        }

        [Fact]
        public void BasicAuthenticationPostSchicktJsonUndLiefertAntwort()
        {
            var client = new FennebexHttpClient();

            var antwort = client.BasicAuthenticationPost(Datenbank.Parameter, "nutzer", "geheim", "{\"a\":1}", _Basis + "daten");

            Assert.Equal(HttpStatusCode.Created, antwort.HttpStatusCode);
            Assert.Equal("POST Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("nutzer:geheim")) + " {\"a\":1}", antwort.Result);
            // Nothing listens on loopback port 1. The test expects a failed connection to come
            // back as InternalServerError with an empty Result, not as an exception.
            var fehler = client.BasicAuthenticationPost(Datenbank.Parameter, "nutzer", "geheim", "{}", "http://127.0.0.1:1/");
            Assert.Equal(HttpStatusCode.InternalServerError, fehler.HttpStatusCode);
            Assert.Equal("", fehler.Result);
        }

        [Fact]
        public void GetResponseUrlFolgtDerUmleitung()
        {
            // The listener answers /umleitung with a 302 to _Basis + "ziel", so the expected URL
            // is the one after the redirect.
            Assert.Equal(_Basis + "ziel", new FennebexHttpClient().GetResponseUrl(Datenbank.Parameter, "abc", _Basis + "umleitung"));
        }

        [Fact]
        public void UriAufruferUndWebRequestRufenAuf()
        {
            var aufrufer = new UriAufrufer();

            Assert.Equal(HttpStatusCode.OK, aufrufer.RufeAuf(_Basis + "seite"));
            Assert.Equal("GET  ", aufrufer.Antwort);

            // Erstelle only builds the request and checks its RequestUri; GetResponse is what
            // sends it.
            var anfrage = new FennebexWebRequest().Erstelle(_Basis + "seite");
            Assert.Equal(new Uri(_Basis + "seite"), anfrage.RequestUri);
            using (var antwort = (HttpWebResponse)anfrage.GetResponse())
            {
                Assert.Equal(HttpStatusCode.OK, antwort.StatusCode);
            }
        }
    }
}
