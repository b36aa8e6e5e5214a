using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Schnittstelle für die generelle Kommunikation mit der Datenbank.
    /// </summary>
    /// <typeparam name="T1"> Das Datenbankmodell </typeparam>
    public interface IDatenMapperDto<T1> where T1 : class
    {
        /// <summary>
        /// Executor used for queries; must be set before any of the fetch methods.
        /// </summary>
        IAbfragenAusfuehrer Abfragen { get; set; }

        FehlerObjekt AktuelleFehlermeldungen { get; set; }

        /// <summary>
        /// Binds the mapper to a database access object; call before use.
        /// </summary>
        void InitialisiereMapper(IDbZugriff dbZugriff);

        void SetAbfrage(IAbfragenAusfuehrer abfrage);

        /// <summary>
        ///     Gibt alle Records einer DB-Tabelle oder Statement
        /// </summary>
        /// <returns> Liste mit Objekten </returns>
        IList<T1> HoleAlle(ServerParameter parameter);

        /// <summary>
        ///     Gibt alle Records einer DB-Tabelle oder Statement
        /// </summary>
        /// <returns> Liste mit Objekten </returns>
        IList<T1> HoleKurzliste(ServerParameter parameter);

        /// <summary>
        /// Returns the rows that match all given filter criteria.
        /// </summary>
        IList<T1> HoleAlleFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien);

        IList<T1> HoleSuchergebnis(ServerParameter serverParameter, string suchText, int maximaleAnzahlTreffer, string filter = "");

        /// <summary>
        /// Builds an object from the current row only; does not advance the reader.
        /// </summary>
        T1 ErzeugeDatenObjektAus(IDataRecord datensatz);

        /// <summary>
        /// Unlike ErzeugeDatenObjektAus, also updates the object built from the reader.
        /// </summary>
        T1 ErzeugeUndAktualisiereDatenObjektAus(IDataRecord reader);
    }
}
