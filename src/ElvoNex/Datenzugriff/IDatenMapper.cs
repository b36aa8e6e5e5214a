/*
 * Declares the generic data mapper for an IAbbildung type. It covers loading everything, a short
 * list, filtered or searched results, and saving, saving a list or deleting an element. It exposes
 * the query executor and the current error messages, and it is initialised from an IDbZugriff.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Schnittstelle für die generelle Kommunikation mit der Datenbank.
    /// </summary>
    public interface IDatenMapper<T1> where T1 : IAbbildung
    {
        ObservableCollection<T1> HoleAlle(ServerParameter parameter);

        ObservableCollection<T1> HoleKurzliste(ServerParameter parameter);

        ObservableCollection<T1> HoleAlleFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien);

        ObservableCollection<T1> HoleAlleFuerFilterListenVerarbeitung(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien);

        void Speichere(ServerParameter parameter, T1 element);

        void SpeichereListe(ServerParameter parameter, IList<T1> element);

        void Loesche(ServerParameter parameter, T1 element);

        FehlerObjekt AktuelleFehlermeldungen { get; set; }

        void LoescheFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien);

        /// <summary>
        /// Receives the database access object the mapper works with.
        /// </summary>
        void InitialisiereMapper(IDbZugriff dbZugriff);

        /// <summary>
        /// Caps results at maximaleAnzahlTreffer; the extra filter defaults to an empty string.
        /// </summary>
        ObservableCollection<T1> HoleSuchergebnis(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer, string filter = "");

        IAbfragenAusfuehrer Abfragen { get; set; }
    }
}
