/*
 * Extends the list-processing mapper contract with settable SqlKeyOpen and SqlKeyClose strings.
 */
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public interface IDatenEncMapperListenVerarbeitung<T1> : IDatenMapperListenVerarbeitung<T1>
        where T1 : IAbbildung
    {
        string SqlKeyOpen { get; set; }

        string SqlKeyClose { get; set; }
    }
}
