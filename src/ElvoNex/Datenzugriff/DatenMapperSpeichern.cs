using System.Collections.Generic;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public abstract partial class DatenMapper<T1>
    {
        /// <summary>
        /// Inserts a new element (Neu) and updates a changed one (Geändert); any other status
        /// writes nothing. Errors are reported through AktuelleFehlermeldungen.
        /// </summary>
        public virtual void Speichere(ServerParameter serverParameter, T1 element)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _PruefeElement(element);
            if (_AbbildungIstNichtgeaendert(element))
            {
                return;
            }

            _AktualisiereElement(serverParameter, element, element.Status == ElementStatus.Neu ? _SqlInsert : _SqlUpdate);
        }

        /// <summary>
        /// Runs the element's checks before it joins a batch; SpeichereListe stops on their errors.
        /// </summary>
        protected virtual void _BereiteElementVor(ServerParameter serverParameter, T1 element)
        {
            _PruefeElement(element);
            _SetzeAktuelleFehlermeldungenFuer(element);
        }

        protected void _SetzeStatusAufUnveraendert(IEnumerable<T1> elemente)
        {
            foreach (var element in elemente)
            {
                element.Status = ElementStatus.Unverändert;
            }
        }
    }
}
