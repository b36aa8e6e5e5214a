using System.Collections.Generic;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Stellt die NChar-Felder bereit, welche in der Datenbank benutzt werden.
    /// </summary>
    public interface INCharFelder
    {
        HashSet<string> Feldliste { get; }

        HashSet<string> Parameterliste { get; }

        /// <summary>
        /// True if the field or parameter has to be handled as NChar.
        /// </summary>
        bool IstDasFeldEinNChar(string name);

        bool IstDerParameterEinNChar(string name);
    }
}
