/*
 * Factory contract that creates a WebRequest from a request URI string.
 */
using System.Net;
using System.Net.Http;
using ElvoNex.Logging;
using GlobaleDefinitionen;

namespace ElvoNex.Http
{
    public interface IFennebexWebRequest
    {
        WebRequest Erstelle(string requestUriString);
    }
}
