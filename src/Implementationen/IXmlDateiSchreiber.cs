/*
 * XmlWriter-style contract for writing a file: the settable properties match XmlWriterSettings,
 * ErstelleDatei targets a named file using ServerParameter, and every write, flush and close call
 * returns a FehlerObjekt that callers check step by step.
 */
using GlobaleDefinitionen;
using System.Text;
using System.Xml;

namespace Implementationen
{
    public interface IXmlDateiSchreiber
    {
        /// <summary>
        /// These ten settable properties share their names and types with System.Xml
        /// XmlWriterSettings.
        /// </summary>
        bool CheckCharacters { get; set; }
        bool CloseOutput { get; set; }
        ConformanceLevel ConformanceLevel { get; set; }
        bool Indent { get; set; }
        string IndentChars { get; set; }
        Encoding Encoding { get; set; }
        string NewLineChars { get; set; }
        NewLineHandling NewLineHandling { get; set; }
        bool NewLineOnAttributes { get; set; }
        bool OmitXmlDeclaration { get; set; }
        /// <summary>
        /// WriteState, XmlLang and XmlSpace are read-only, like the XmlWriter properties of the
        /// same names; XmlSpace is nullable.
        /// </summary>
        WriteState WriteState { get; }
        string XmlLang { get; }
        XmlSpace? XmlSpace { get; }
        FehlerObjekt ErstelleDatei(ServerParameter serverParameter, string dateiname);
        
        /// <summary>
        /// Ending the document and closing the output are combined in this one call.
        /// </summary>
        FehlerObjekt EndDocumentAndClose();
        FehlerObjekt Flush();
        /// <summary>
        /// The three overloads follow XmlWriter.WriteStartElement: first dropping the prefix, then
        /// also the namespace.
        /// </summary>
        FehlerObjekt WriteStartElement(string prefix, string localName, string ns);
        FehlerObjekt WriteStartElement(string localName, string ns);
        FehlerObjekt WriteStartElement(string localName);
        FehlerObjekt WriteEndElement();
        FehlerObjekt WriteComment(string text);
        FehlerObjekt WriteDocType(string name, string pubid, string sysid, string subset);
        FehlerObjekt WriteAttributeString(string localName, string value);
        FehlerObjekt WriteAttributeString(string prefix, string localName, string ns, string value);
        FehlerObjekt WriteElementString(string localName, string value);
        FehlerObjekt WriteElementString(string prefix, string localName, string ns, string value);
        /// <summary>
        /// Only a string value can be written.
        /// </summary>
        FehlerObjekt WriteValue(string wert);
    }
}
