/*
 * Sends JSON bodies by HTTP POST and waits synchronously for the reply. One method adds Basic
 * authentication and returns the status code and body; the other posts a token and returns the URI
 * of the request that produced the response. Exceptions are logged with the caller's UserId and
 * turned into a 500 result or null, while error statuses sent by the server are passed back as
 * they are.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace ElvoNex.Http
{
    public class FennebexHttpClient : IFennebexHttpClient
    {
        public FennebexHttpResponse BasicAuthenticationPost(global::GlobaleDefinitionen.ServerParameter serverParameter, string username, string passwort, string jsonContent, string uri)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();

                    // The credentials are ASCII-encoded, so characters outside ASCII become '?'
                    // before the Base64 step.
                    var byteArray = Encoding.ASCII.GetBytes($"{username}:{passwort}");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    HttpContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                    // Blocks on the task; a server error status does not throw here and ends up in
                    // HttpStatusCode.
                    var result = client.PostAsync(uri, content).Result;

                    return new FennebexHttpResponse
                    {
                        HttpStatusCode = result.StatusCode,
                        Result = result.Content.ReadAsStringAsync().Result
                    };
                }
            }
            catch (Exception ex)
            {
                // Network or timeout failures end here and are reported as InternalServerError
                // with an empty body, which callers cannot tell apart from a real 500 response.
                LogSchreiber.SchreibeException(ex, serverParameter.UserId, "IPOS");

                return new FennebexHttpResponse
                {
                    HttpStatusCode = HttpStatusCode.InternalServerError,
                    Result = string.Empty
                };
            }
        }

        public string GetResponseUrl(global::GlobaleDefinitionen.ServerParameter serverParameter, string token, string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();

                    // The token is inserted verbatim between quotes, without JSON escaping.
                    var jsonContent = "{\"token\":\"" + token + "\"}";

                    HttpContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                    var result = client.PostAsync(url, content).Result;

                    // The response's request message reflects any redirect the handler followed,
                    // so this yields the URI that was finally reached, not necessarily the one
                    // passed in.
                    return result.RequestMessage.RequestUri.ToString();
                }
            }
            catch (Exception ex)
            {
                LogSchreiber.SchreibeException(ex, serverParameter.UserId, "IPOS");
                return null;
            }
        }
    }
}
