using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Das Ergebnis einer Buchung
    /// </summary>
    public interface IBuchungsergebnis
    {
        /// <summary>
        ///     Liste der Fehlermeldungen die beim Bunchen aufgetaucht sind. Kann keine, eine oder mehrere Meldungen beinhalten.
        /// </summary>
        FehlerObjekt Buchungsfehler { get; set; }
    }
}
