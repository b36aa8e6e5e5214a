/*
 * Thin wrapper over XmlReader.Create for a stream reader or a file path; the path overload without
 * settings passes null, which gives the default settings.
 */
using System.IO;
using System.Xml;

namespace Implementationen
{
    public class XmlLeser : IXmlLeser
	{
		public XmlReader Create(StreamReader streamReader)
		{
			return XmlReader.Create(streamReader);
		}
   
		public XmlReader Create(string pfad)
		{
			return Create(pfad, null);
		}

		public XmlReader Create(string pfad, XmlReaderSettings settings)
		{
			return XmlReader.Create(pfad, settings);
		}
	}
}
