/*
 * Writes a list of records to a CSV file through an IFileHelperEngine, first creating the file's
 * directory when it does not exist.
 */
using System.Collections.Generic;

namespace Implementationen
{
    public class CsvDateiErsteller<T> : ICsvDateiErsteller<T>
    {
        private readonly IVerzeichnisBasisOperationen _VerzeichnisBasisOperationen;
        private readonly IFileHelperEngine<T> _FileHelperEngine;

        public string HeaderText { get; set; }

        /// <summary>
        /// The parameterless constructor wires the concrete directory operations and the
        /// FileHelpers adapter, while the other constructor lets callers supply both.
        /// </summary>
        public CsvDateiErsteller() : this(new VerzeichnisBasisOperationen(), new FileHelperAdapter<T>()) { }
        public CsvDateiErsteller(IVerzeichnisBasisOperationen dateiBasisOperationen, IFileHelperEngine<T> fileHelperEngine)
        {
            _VerzeichnisBasisOperationen = dateiBasisOperationen;
            _FileHelperEngine = fileHelperEngine;
        }

        public void Erstelle(List<T> liste, string dateiname)
        {
            var verzeichnis = _VerzeichnisBasisOperationen.BestimmeVerzeichnis(dateiname);
            if (!_VerzeichnisBasisOperationen.ExistiertDasVerzeichnis(verzeichnis))
            {
                _VerzeichnisBasisOperationen.ErstelleVerzeichnis(verzeichnis);
            }

            // HeaderText is copied on every call, so a change between calls applies to the next
            // file.
            _FileHelperEngine.HeaderText = HeaderText;
            _FileHelperEngine.WriteFile(dateiname, liste);
        }
    }
}
