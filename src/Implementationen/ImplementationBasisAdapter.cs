/*
 * Serves as a base for WCF service implementations in which every IImplementation<T1> operation is
 * present but does no work. Reads return empty collections, and writes and deletes return a new
 * FehlerObjekt. No data access takes place and no argument is read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Activation;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace Implementationen
{
    /// <summary>
    /// Fault details do not reach WCF clients: exceptions arrive as a general fault.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = false)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public abstract class ImplementationBasisAdapter<T1> : IImplementation<T1>
    {
        /// <summary>
        /// Impersonation is allowed but not required for each operation, and the passed IDbZugriff
        /// is neither used nor stored.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public void InitialisiereImplementation(IDbZugriff dbZugriff)
        {
        }

        /// <summary>
        /// Each call returns a new empty collection regardless of the parameter, so no two callers
        /// share an instance.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<T1> HoleAlle(ServerParameter parameter)
        {
            return new ObservableCollection<T1>();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<T1> HoleKurzliste(ServerParameter parameter)
        {
            return new ObservableCollection<T1>();
        }

        /// <summary>
        /// Nothing is persisted and the element is not read; the result is always a freshly
        /// constructed FehlerObjekt.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt Speichere(ServerParameter parameter, T1 element)
        {
            return new FehlerObjekt();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt SpeichereOderAktualisiere(ServerParameter parameter, T1 element, IList<Filterkriterium> filterkriterien)
        {
            return new FehlerObjekt();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt SpeichereListe(ServerParameter parameter, IList<T1> liste)
        {
            return new FehlerObjekt();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt Loesche(ServerParameter parameter, T1 element)
        {
            return new FehlerObjekt();
        }

        /// <summary>
        /// The filter criteria are not evaluated and nothing is deleted.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt LoescheFuerFilter(ServerParameter parameter, IList<Filterkriterium> filterkriterien)
        {
            return new FehlerObjekt();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<T1> HoleAlleFuerFilter(ServerParameter parameter, IList<Filterkriterium> filterkriterien)
        {
            return new ObservableCollection<T1>();
        }

        /// <summary>
        /// suchText and maximaleAnzahlTreffer are ignored, and the result is empty for any limit,
        /// including zero or a negative one.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<T1> HoleSuchergebnis(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer)
        {
            return new ObservableCollection<T1>();
        }

        /// <summary>
        /// The extra filter string is likewise ignored.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<T1> HoleSuchergebnisMitFilter(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer, string filter)
        {
            return new ObservableCollection<T1>();
        }
    }
}
