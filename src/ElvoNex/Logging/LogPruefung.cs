/*
 * Validates a Log. When all rules are checked (null or empty propertyName) or only Eintrag is, a
 * null or empty entry text adds the error "Logeintrag fehlt!".
 */
using GlobaleDefinitionen;

namespace ElvoNex.Logging
{
    public class LogPruefung : PruefungBasis<Log>
    {
        public override FehlerObjekt FuehrePruefungenDurch(Log element, string propertyName)
        {
            var fehlerGesamt = new FehlerObjekt();
            if (propertyName == "Eintrag" || string.IsNullOrEmpty(propertyName))
            {
                if (string.IsNullOrEmpty(element.Eintrag))
                    fehlerGesamt.Add("Logeintrag fehlt!");
            }
            return fehlerGesamt;
        }
    }
}
