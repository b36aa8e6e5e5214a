/*
 * Default translation: returns the result's own error text unchanged and ignores the server
 * parameter.
 */
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public class ErrorCodeUebersetzer : IErrorCodeUebersetzer
    {
        public virtual string Uebersetze(ServerParameter serverParameter, BuchungsrueckgabewertErrorCode rueckgabeWert)
        {
            return rueckgabeWert.ErrorText;
        }
    }
}
