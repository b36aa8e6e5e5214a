using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Schnittstelle für die Konvertierung des Ergebnisses aus dem Datenzugriffsreaders in ein Fachobjekt.
    /// </summary>
    /// <typeparam name="T1"> Fachobjekt </typeparam>
    public interface IDatenObjektErzeuger<T1> where T1 : IAbbildung
    {
        /// <summary>
        /// Sets the query executor that reads the records.
        /// </summary>
        void SetAbfrage(IAbfragenAusfuehrer abfrage);

        /// <summary>
        ///     Erzeugt für einen DB-Reader ein gefülltes Fachobjekt
        /// </summary>
        /// <param name="datensatz"> mit Daten gefüllter Record </param>
        /// <returns> ausgefülltes Fachobjekt </returns>
        T1 ErzeugeDatenObjektAus(IDataRecord datensatz);
    }
}
