/*
 * Creates WebRequest instances for a URI string behind an interface, via WebRequest.Create.
 */
using System.Net;

namespace ElvoNex.Http
{
    public class FennebexWebRequest : WebRequest, IFennebexWebRequest
    {
        public WebRequest Erstelle(string requestUriString)
        {
            return WebRequest.Create(requestUriString);
        }
    }
}
