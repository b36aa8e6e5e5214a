/*
 * Factory contract for XmlReader instances, built from a path with settings, from a StreamReader,
 * or from a bare path.
 */
using System.IO;
using System.Xml;

namespace Implementationen
{
    public interface IXmlLeser
    {
        XmlReader Create(string reportPfad, XmlReaderSettings settings);
        XmlReader Create(StreamReader streamReader);
        XmlReader Create(string pfad);
    }
}
