/*
 * Contract that calls a URI and returns its HttpStatusCode, with the response exposed as a string
 * Antwort.
 */
using System.Net;

namespace Implementationen
{
    public interface IUriAufrufer
    {
        string Antwort { get; }
        HttpStatusCode RufeAuf(string uri);
    }
}
