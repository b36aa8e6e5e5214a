using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Erstellt einen neuen Schlüssel für eine SQL-Tabelle
    /// </summary>
    public interface ISchluesselGenerator
    {
        /// <summary>
        /// Must be called before keys are fetched.
        /// </summary>
        void InitialisiereSchluesselGenerator(IDbZugriff dbZugriff);

        /// <summary>
        ///     Gibt den benötigten Schlüssel als Integer zurück.
        /// </summary>
        /// <param name="parameter">Server-Parameter</param>
        /// <returns> Schlüssel </returns>
        int HoleSchluesselFuer(ServerParameter parameter);
    }
}
