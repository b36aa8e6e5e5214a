/*
 * Declares a batch processor for IAbbildung entities. Initialisiere sets the server, the limits on
 * queries, parameters and retries, and the statement. Verarbeite takes parameter sets or filters,
 * and the two FuehreAusstehende methods run what was collected. Results appear in Liste, and a
 * settable delegate supplies filtered loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <typeparam name="T1"> Datenbankentity </typeparam>
    public interface IDatenMapperListenVerarbeitung<T1> where T1 : IAbbildung
    {
        FehlerObjekt AktuelleFehlermeldungen { get; }

        IAbfragenAusfuehrer Abfrage { get; set; }

        void Initialisiere(ServerParameter serverParameter, int maxAnzahlAbfragen, int maxAnzahlParameter,
            int maxAnzahlVersuche, string statement);

        void Verarbeite(IDataParameter[] parameterliste);

        void Verarbeite(Filterkriterium filter);

        void FuehreAusstehendeAenderungenDurch();

        void FuehreAusstehendeAbfragenDurch();

        List<T1> Liste { get; }

        Func<ServerParameter, IList<Filterkriterium>, string, ObservableCollection<T1>> HoleAlleFuerFilter { get; set; }
    }
}
