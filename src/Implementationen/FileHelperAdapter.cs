/*
 * Wraps a FileHelpers engine for type T behind IFileHelperEngine<T>, writing typed lists to files
 * and parsing strings into records.
 */
using System.Collections.Generic;
using System.Linq;
using FileHelpers;

namespace Implementationen
{
    public class FileHelperAdapter<T> : IFileHelperEngine<T>
    {
        private readonly FileHelperEngine _FileHelperEngine;
        public string HeaderText { get; set; }

        public FileHelperAdapter()
        {
            _FileHelperEngine = new FileHelperEngine(typeof(T));
        }

        public void WriteFile(string dateiname, List<T> liste)
        {
            // A null or empty HeaderText leaves the engine's header untouched, so a header set
            // earlier stays in effect.
            if (!string.IsNullOrEmpty(HeaderText))
            {
                _FileHelperEngine.HeaderText = HeaderText;
            }

            _FileHelperEngine.WriteFile(dateiname, liste.Cast<object>().ToList());
        }

        public object[] ReadString(string source)
        {
            return _FileHelperEngine.ReadString(source);
        }
    }
}
