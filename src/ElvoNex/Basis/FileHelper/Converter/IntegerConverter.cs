using System;
using FileHelpers;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Basis.FileHelper.Converter
{
    /// <summary>
    /// Only reading is supported; writing a field throws.
    /// </summary>
    public class IntegerConverter : ConverterBase
    {
        private int _ZuKuerzendenStellen;

        /// <summary>
        /// Dieser Default-Konstruktor mit parameterlosem Aufruf ist erforderlich,
        /// weil FileHelper die Klasse bei der Deklaration importierter Felder so
        /// anlegen möchte.
        /// </summary>
        public IntegerConverter()
        {
            _ZuKuerzendenStellen = 0;
        }

        /// <summary>
        /// Die Nutzung eines Konstruktors mit Parametern ist beim Deklarieren eigener
        /// Klassen für importierte Felder möglich.
        /// </summary>
        /// <param name="args">Die Anzahl zu kürzender Stellen</param>
        public IntegerConverter(string args)
        {
            // Only "4" strips four trailing digits; any other argument strips none.
            _ZuKuerzendenStellen = args == "4" ? 4 : 0;
        }

        /// <summary>
        /// Kürzt den übergebenen Wert um die zu kürzenden Stellen und
        /// wandelt ihn in einen Wert vom Typ Integer um.
        /// </summary>
        public override object StringToField(string wert)
        {
            // Example with "4": "1234500" becomes "123", giving 123.
            string gekuerzterWert = wert.KuerzeAuf(wert.Length - _ZuKuerzendenStellen);
            int rueckgabe;
            // Unparsable or empty text becomes 0 instead of raising an error, so bad input is not
            // reported.
            int.TryParse(gekuerzterWert, out rueckgabe);
            return rueckgabe;
        }

        /// <summary>
        /// Die Umnkehrung des StringToField Converters wird nicht benötigt.
        /// </summary>
        public override string FieldToString(object fieldValue)
        {
            throw new NotImplementedException();
        }
    }
}
