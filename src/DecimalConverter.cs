using System;
using FileHelpers;

/// <summary>
/// Konvertiert den übergebenen Betrag in einen Wert vom Typ Decimal
/// durch Dividierung durch 100.
/// </summary>
public class DecimalConverter : ConverterBase
{
    private int _Divisor;

    /// <summary>
    /// Dieser Default-Konstruktor mit parameterlosem Aufruf ist erforderlich,
    /// weil FileHelper die Klasse bei der Deklaration importierter Felder so
    /// anlegen möchte.
    /// </summary>
    public DecimalConverter()
    {
        _Divisor = 100;
    }

    /// <summary>
    /// Die Nutzung eines Konstruktors mit Parametern ist beim Deklarieren eigener
    /// Klassen für importierte Felder möglich.
    /// </summary>
    /// <param name="args">Die Anzahl zu kürzender Stellen</param>
    public DecimalConverter(string args)
    {
        // Only "4" selects four implied decimals; any other argument falls back to two. Example:
        // "12345" gives 123.45, or 1.2345 with "4".
        _Divisor = args == "4" ? 10000 : 100;
    }

    /// <summary>
    /// Konvertiert den übergebenen Betrag in einen Wert vom Typ Decimal
    /// durch Dividierung durch den Divisor.
    /// </summary>
    public override object StringToField(string wert)
    {
        // decimal.Parse uses the current culture and throws on empty or invalid text.
        return decimal.Parse(wert) / _Divisor;
    }

    /// <summary>
    /// Die Umnkehrung des StringToField Converters wird nicht benötigt.
    /// </summary>
    public override string FieldToString(object fieldValue)
    {
        throw new NotImplementedException();
    }
}
