/*
 * Contract for validating an item against a ServerParameter, with a separate Fehler property
 * exposing a FehlerObjekt.
 */
using GlobaleDefinitionen;

namespace ElvoNex.GlobaleDefinitionen
{
    public interface IModelStateValidator
    {
        bool IsValid(ServerParameter parameter, object item);

        FehlerObjekt Fehler { get; }
    }
}
