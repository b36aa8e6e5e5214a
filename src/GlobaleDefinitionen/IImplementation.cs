/*
 * Declares the contract of services that read and write one table type:
 * InitialisiereImplementation hands over the IDbZugriff, reads return ObservableCollections, and
 * writes return a FehlerObjekt whose HatFehler marks a failure. The option, macro and request-log
 * services extend it with their own typed reads and writes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElvoNex.Datenzugriff;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// The operations every service offers for its table.
    /// </summary>
    public interface IImplementation<T>
    {
        void InitialisiereImplementation(IDbZugriff dbZugriff);

        ObservableCollection<T> HoleAlle(ServerParameter parameter);

        ObservableCollection<T> HoleKurzliste(ServerParameter parameter);

        FehlerObjekt Speichere(ServerParameter parameter, T element);

        FehlerObjekt SpeichereOderAktualisiere(ServerParameter parameter, T element, IList<Filterkriterium> filterkriterien);

        FehlerObjekt SpeichereListe(ServerParameter parameter, IList<T> liste);

        FehlerObjekt Loesche(ServerParameter parameter, T element);

        /// <summary>
        /// Deletes what matches the criteria rather than one given element.
        /// </summary>
        FehlerObjekt LoescheFuerFilter(ServerParameter parameter, IList<Filterkriterium> filterkriterien);

        ObservableCollection<T> HoleAlleFuerFilter(ServerParameter parameter, IList<Filterkriterium> filterkriterien);

        ObservableCollection<T> HoleSuchergebnis(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer);

        /// <summary>
        /// The filter comes as a text here, not as Filterkriterium entries.
        /// </summary>
        ObservableCollection<T> HoleSuchergebnisMitFilter(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer, string filter);
    }

    public interface IOptiService : IImplementation<Opti>
    {
        /// <summary>
        /// These read one option by number as int, text, bool or date, and the MitDefault forms
        /// take a defaultWert as well; a test expects option 600 to give 7 where two rows differ in
        /// a key column.
        /// </summary>
        int HoleIntWert(ServerParameter serverParameter, int optionsNummer);

        int HoleIntWertMitDefault(ServerParameter serverParameter, int optionsNummer, int defaultWert);

        string HoleStringWert(ServerParameter serverParameter, int optionsNummer);

        string HoleStringWertMitDefault(ServerParameter serverParameter, int optionsNummer, string defaultWert);

        bool HoleBoolWert(ServerParameter serverParameter, int optionsNummer);

        bool HoleBoolWertMitDefault(ServerParameter serverParameter, int optionsNummer, bool defaultWert);

        System.DateTime HoleDateTimeWert(ServerParameter serverParameter, int optionsNummer);

        System.DateTime HoleDateTimeWertMitDefault(ServerParameter serverParameter, int optionsNummer, System.DateTime defaultWert);

        /// <summary>
        /// The key list is a text; a test passes "600" and reads the option's description from the
        /// single row returned.
        /// </summary>
        ObservableCollection<Opti> HoleOptionenMitKeyListeFuer(ServerParameter serverParameter, string filterKeyListe);

        ObservableCollection<Opti> HoleDefaultOptionenMitKeyListeFuer(ServerParameter serverParameter, string filterKeyListe);

        FehlerObjekt SpeichereNeueOption(ServerParameter serverParameter, Opti element);

        FehlerObjekt SpeichereFuerDefault(ServerParameter serverParameter, Opti element);

        /// <summary>
        /// Works from the domain login instead of a ServerParameter and takes an optional Isvr, as
        /// ErmittleUserFuerDomainlogin does.
        /// </summary>
        Dictionary<int, bool> HoleEinstellungenFuerDomainlogin(string domainLogin, Isvr isvr = null);
    }

    public interface IMakroService : IImplementation<Makro>
    {
        ObservableCollection<Makro> LadeOhneXML(ServerParameter serverParameter);

        void LoescheMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung);

        void AktualisiereMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung, string makroControls);

        string LadeMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung);

        ObservableCollection<Makro> HoleBezeichungenFuerEinFormular(ServerParameter serverParameter, string formular);
    }

    public interface IReqlService : IImplementation<Reql>
    {
        /// <summary>
        /// Marks a request log entry by its id; reqlException may be left out and is then null.
        /// </summary>
        void UpdateRequestLogForAcceptedResponse(ServerParameter parameter, System.Guid reqlId, string reqlException = null);
    }
}
