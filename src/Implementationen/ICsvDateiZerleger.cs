/*
 * Contract that parses a named file into a List of T using a settable Trennzeichen, with events
 * that pass an item together with its line or with two error strings.
 */
using System;
using System.Collections.Generic;

namespace Implementationen
{
    public interface ICsvDateiZerleger<T>
    {
        char Trennzeichen { get; set; }
        bool ZeilenEinzelnImportieren { get; set; }
        List<T> Zerlege(string dateiname);
        event Action<T, string> TrageOriginalzeileEin;
        event Action<T, string, string> TrageFehlerEin;
    }
}
