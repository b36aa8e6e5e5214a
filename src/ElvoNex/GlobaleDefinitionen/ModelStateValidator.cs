using ElvoNex.Resourcen;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.GlobaleDefinitionen
{
    /// <summary>
    ///     Basisklasse für Validatoren, welche prüfen ob ein Model alle Validierungsregeln erfüllt. Diese Klasse
    ///     implementiert deshalb die Methode IsValid damit die Realisierung der eigentlichen Validierung abstrahiert
    ///     werden kann.
    /// </summary>
    public abstract class ModelStateValidator<T> : IModelStateValidator
    {
        protected readonly IWinWaResourcenManager _Resourcen;

        protected ModelStateValidator(IWinWaResourcenManager resourcen)
        {
            _Resourcen = resourcen;
            Fehler = new FehlerObjekt();
        }

        /// <summary>
        ///     Ermittelt welche Fehler für ein Model aufgetreten sind. Ist das Model gültig ist das
        ///     Ergebnis true. Im Fehlerfall sind die Fehler in der Auflistung vorhanden.
        /// </summary>
        public bool IsValid(ServerParameter parameter, object item)
        {
            // Clears messages from the previous call, so one validator instance keeps only the
            // last result.
            Fehler.Fehlermeldungen.Clear();

            if(parameter != null)
            {
                // The cast throws if item is not a T.
                return _IsModelStateValid(parameter, (T) item);
            }
            // Passing null as language leaves the choice of culture to the resource manager.
            Fehler.Add("ServerParameterNichtGesetzt", _Uebersetze(null, "ServerParameterNichtGesetzt"));

            return false;
        }

        public FehlerObjekt Fehler { get; private set; }

        protected abstract bool _IsModelStateValid(ServerParameter parameter, T item);

        /// <summary>
        /// Sets the culture on the shared resource manager before lookup, so this changes state
        /// seen by later lookups.
        /// </summary>
        protected string _Uebersetze(string sprache, string schluessel)
        {
            _Resourcen.SetzeKulturAusSprache(sprache);

            return _Resourcen[schluessel];
        }

        protected string _Uebersetze(string sprache, string schluessel, params object[] placeholder)
        {
            var meldung = _Uebersetze(sprache, schluessel);

            // Formats only when placeholders are given, so messages holding braces stay untouched
            // without arguments.
            if(placeholder.HatElemente())
            {
                meldung = string.Format(meldung, placeholder);
            }

            return meldung;
        }

        protected void _AddFehler(ServerParameter parameter, string schluessel, params object[] placeHolder)
        {
            var meldung = _Uebersetze(parameter.Sprache, schluessel, placeHolder);
            // The translated text is used both as key and as message, so equal texts share a key.
            Fehler.Add(meldung, meldung);
        }
    }
}
