/*
 * Reads semicolon-delimited lines into four string fields and skips empty lines.
 */
using FileHelpers;

[IgnoreEmptyLines()]
[DelimitedRecord(";")]
public class EkSetArtikelDatenImport
{
    public string GlnLieferant;
    public string KatalogNr;
    public string ArtikelNr;
    public string EkSet;
}
