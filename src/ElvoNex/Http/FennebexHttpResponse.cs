/*
 * Carries the HTTP status code and response body text from a request.
 */
using System.Net;

namespace ElvoNex.Http
{
    public class FennebexHttpResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public string Result { get; set; }
    }
}
