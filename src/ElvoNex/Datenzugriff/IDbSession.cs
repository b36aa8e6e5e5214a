using System;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Wraps several database actions in one transaction.
    /// </summary>
    public interface IDbSession
    {
        /// <summary>
        /// Führt alle Aktionen, welche durch die mitgegebene Funktion bearbeitet werden in einer Transaktion aus. Sollten bei einem execute Fehlermeldungen zurück geliefert
        /// werden  so wird die Transaktion abgebrochen.
        /// </summary>
        FehlerObjekt FuehreInTransaktionAus(Func<IDbZugriff, FehlerObjekt> func);

        IDbZugriff ErzeugeDbZugriff();
    }
}
