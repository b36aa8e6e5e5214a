/*
 * Contract for two HTTP calls that each take a ServerParameter: posting JSON content to a uri with
 * a username and password, and getting back a URL string from a token and a url.
 */
using GlobaleDefinitionen;
using System.Net.Http;
using System.Net.Http.Headers;
using ElvoNex.Logging;
using ElvoNex.GlobaleDefinitionen;


namespace ElvoNex.Http
{
    public interface IFennebexHttpClient
    {
        FennebexHttpResponse BasicAuthenticationPost(ServerParameter serverParameter, string username, string passwort, string jsonContent, string uri);

        string GetResponseUrl(ServerParameter serverParameter, string token, string url);
    }
}
