/*
 * File engine contract that writes a List of T to a file and reads a string into an untyped object
 * array.
 */
using System.Collections.Generic;

namespace Implementationen
{
    public interface IFileHelperEngine<T>
    {
        string HeaderText { get; set; }
        void WriteFile(string dateiname, List<T> liste);
        object[] ReadString(string source);
    }
}
