using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Der Übersetzer von Error Codes zu Fehlermeldungen.
    /// </summary>
    public interface IErrorCodeUebersetzer
    {
        /// <summary>
        /// Turns a booking return code into a message text.
        /// </summary>
        string Uebersetze(ServerParameter serverParameter, BuchungsrueckgabewertErrorCode rueckgabeWert);
    }
}
