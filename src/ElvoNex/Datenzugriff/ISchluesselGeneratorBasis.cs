/*
 * Declares key generation per table name, initialised from an IDbZugriff.
 */
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public interface ISchluesselGeneratorBasis
    {
        int HoleSchluesselFuer(ServerParameter parameter, string tabelle);

        void Initialisiere(IDbZugriff dbZugriff);
    }
}
