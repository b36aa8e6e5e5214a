/*
 * Parses a delimited text file into records of type T, line by line, using FileHelpers. Zerlege
 * creates a fresh engine and result list and returns the empty list when no name is given or the
 * file is missing. Otherwise it detects the encoding, opens a reader and feeds each line with
 * content through the engine. Optional events report each parsed record with its raw line and each
 * failed line with its error. With ZeilenEinzelnImportieren set, a failing line becomes an error
 * record instead of aborting the import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ElvoNex;
using FileHelpers;
using GlobaleDefinitionen;

namespace Implementationen
{
    public class CsvDateiZerleger<T> : ICsvDateiZerleger<T>
    {
        private readonly IDateiBasisOperationen _DateiBasisOperationen;
        private readonly ITextFileEncodingDetector _TextFileEncodingDetector;

        /// <summary>
        /// _Reader is protected and the reading steps are virtual, so a subclass can replace how
        /// lines are obtained.
        /// </summary>
        protected StreamReader _Reader;
        private FileHelperEngine _FileHelperEngine;
        private List<T> _Importdaten;

        /// <summary>
        /// When true, a line that fails to parse is added as an error record and reading continues.
        /// When false, the first failure ends Zerlege with an exception.
        /// </summary>
        public bool ZeilenEinzelnImportieren { get; set; }

        public event Action<T, string> TrageOriginalzeileEin;
        public event Action<T, string, string> TrageFehlerEin;

        public CsvDateiZerleger() : this(new DateiBasisOperationen(), new TextFileEncodingDetector()) { }
        /// <summary>
        /// This reader factory is replaceable by subclasses, and as a field initializer it is
        /// already set when either constructor body runs.
        /// </summary>
        protected Func<string, Encoding, StreamReader> _ErzeugeStreamReader = (dateiname, encoding) => new StreamReader(dateiname, encoding);

        public CsvDateiZerleger(IDateiBasisOperationen dateiBasisOperationen, ITextFileEncodingDetector textFileEncodingDetector)
        {
            _DateiBasisOperationen = dateiBasisOperationen;
            _TextFileEncodingDetector = textFileEncodingDetector;
        }

        /// <summary>
        /// Trennzeichen is not passed to the engine, which splits fields by the attributes of T. It
        /// only serves to recognise lines that hold nothing but separators.
        /// </summary>
        public char Trennzeichen { get; set; }

        public List<T> Zerlege(string dateiname)
        {
            try
            {
                _FileHelperEngine = new FileHelperEngine(typeof(T));
                _InitialisiereDatensaetze();

                if (_WurdeKeinDateinameAngegeben(dateiname)) return _Importdaten;
                if (_IstDieDateiNichtVorhanden(dateiname)) return _Importdaten;

                _LiesDieDateiEin(dateiname);
            }
            catch (Exception e)
            {
                // On any failure the event subscribers are dropped and the reader is closed. The
                // original exception is logged and replaced by one with a fixed message.
                TrageOriginalzeileEin = null;
                TrageFehlerEin = null;
                _SchliesseReader();

                LogSchreiber.SchreibeException(e, "", "CsvDateiZerleger");
                throw new Exception("Csv-Datei konnte nicht eingelesen werden.");
            }
            return _Importdaten;
        }

        private void _SchliesseReader()
        {
            if (_Reader != null)
                _Reader.Dispose();
        }

        private void _LiesDieDateiEin(string dateiname)
        {
            _ErzeugeReader(dateiname);
            _LiesDieDatei();
        }

        protected virtual void _LiesDieDatei()
        {
            while (_DatenVorhanden())
            {
                string zeile = _LiesDieNaechsteZeile();
                if (_HatZeileInhalt(zeile)) _FuegeDenDatensaetzenHinzu(zeile);
            }

            _SchliesseReader();
        }

        private bool _HatZeileInhalt(string zeile)
        {
            if (string.IsNullOrEmpty(zeile))
                return false;

            // A line made only of separators and whitespace, such as ";;; " with ';' as
            // Trennzeichen, counts as empty and is skipped.
            if (string.IsNullOrWhiteSpace(zeile.Replace(Trennzeichen.ToString(CultureInfo.InvariantCulture), string.Empty)))
                return false;

            return true;
        }

        protected virtual bool _DatenVorhanden()
        {
            // Peek returns -1 at the end of the stream, which ends the loop.
            return _Reader.Peek() > 0;
        }

        protected virtual string _LiesDieNaechsteZeile()
        {
            return _Reader.ReadLine();
        }

        private void _FuegeDenDatensaetzenHinzu(string zeile)
        {
            try
            {
                object[] datenSatz = _UebernehmeZeileInAbbildung(zeile);
                if (datenSatz == null) return;

                _HoleOriginalzeile(zeile, datenSatz);

                if (TrageOriginalzeileEin != null)
                {
                    TrageOriginalzeileEin((T)datenSatz[0], zeile);
                }
                // Only the first record the engine returns for the line is kept, and a null result
                // adds nothing.
                _Importdaten.Add((T)datenSatz[0]);
            }
            catch (Exception exception)
            {
                if (!ZeilenEinzelnImportieren)
                {
                    throw;
                }

                _Importdaten.Add(_ErstelleFehlerDatenSatz(zeile, exception.Message));
            }
        }

        protected virtual object[] _UebernehmeZeileInAbbildung(string zeile)
        {
            return _FileHelperEngine.ReadString(zeile);
        }

        private T _ErstelleFehlerDatenSatz(string originalZeile, string fehler)
        {
            // T needs a public parameterless constructor. When T implements IStandardImportZeile,
            // the raw line and the message are stored on the record, and otherwise only its
            // defaults remain.
            var datenSatz = (T) Activator.CreateInstance(typeof(T));

            if (datenSatz is IStandardImportZeile)
            {
                (datenSatz as IStandardImportZeile).Original = originalZeile;
                (datenSatz as IStandardImportZeile).Fehler = fehler;
            }

            if (TrageFehlerEin != null)
            {
                TrageFehlerEin(datenSatz, originalZeile, fehler);
            }

            return datenSatz;
        }

        private static void _HoleOriginalzeile(string zeile, object[] datenSatz)
        {
            var importZeile = datenSatz[0] as IStandardImportZeile;
            if (importZeile == null) return;
            importZeile.Original = zeile;
        }

        protected virtual void _ErzeugeReader(string dateiname)
        {
            // The detector returns null only for an empty name, which Zerlege has already ruled
            // out.
            Encoding encoding = _TextFileEncodingDetector.GetTextEncoding(dateiname);
            _Reader = _ErzeugeStreamReader(dateiname, encoding);
        }

        private bool _IstDieDateiNichtVorhanden(string dateiname)
        {
            return !_DateiBasisOperationen.ExistiertDieDatei(dateiname);
        }

        private static bool _WurdeKeinDateinameAngegeben(string dateiname)
        {
            return string.IsNullOrEmpty(dateiname);
        }

        private void _InitialisiereDatensaetze()
        {
            _Importdaten = new List<T>();
        }
    }
}
