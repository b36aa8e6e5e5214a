/*
 * Reads semicolon-delimited lines into five string fields, and the last two may be absent.
 */
using FileHelpers;

[DelimitedRecord(";")]
public class EkSetKundenDatenImport
{
    public string GlnLieferant;
    public string GlnFiliale;
    public string MitgliedsNr;
    [FieldOptional()] public string Leer;
    [FieldOptional()] public string EkSet;
}
