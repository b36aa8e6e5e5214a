/*
 * Contract that writes a List of T to a named file, using a HeaderText that can be set.
 */
using System.Collections.Generic;

namespace Implementationen
{
    public interface ICsvDateiErsteller<T>
    {
        string HeaderText { get; set; }
        void Erstelle(List<T> liste, string dateiname);
    }
}
