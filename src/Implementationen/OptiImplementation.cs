/*
 * Serves typed option values and stores option rows for a WCF service, built on a generic base
 * implementation and an option mapper. Reads go through _HoleWert. It fetches every row for an
 * option number and picks one by precedence: a system-wide row, then the editor's own row under
 * the fixed pcname, then the user 0 row with an empty pcname, else the first row. The chosen row's
 * string value is converted to the requested type. Saves go through _Speichere, which copies the
 * call's parameters into instance fields and then chains private helpers that read and overwrite
 * those fields, so those helpers only work in the order _Speichere calls them. List queries build
 * a nested filter for an option key list and then let the editor's rows replace other rows with
 * the same option number.
 */
namespace Implementationen
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using GlobaleDefinitionen;
    using ElvoNex;
    using ElvoNex.Backend.Basis;
    using ElvoNex.Datenzugriff;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

    [ServiceBehavior(IncludeExceptionDetailInFaults = false)]
    public class OptiImplementation : ImplementationenBasis<Opti, IOptiMapper>, IOptiService
    {
        #region Properties and Constants
        /// <summary>
        /// User-specific rows are written with this pcname and matched against it. User 0 default
        /// rows carry an empty pcname instead. The field is static and not readonly, so every
        /// instance shares it.
        /// </summary>
        internal static string _OptiPcname = "IPOS_RZ";
        /// <summary>
        /// These four fields hold the state of one save: the call's parameters, the candidate rows
        /// loaded from the database and the row finally written. Each save call overwrites them,
        /// and the private helpers depend on them being set first.
        /// </summary>
        private ServerParameter _ServerParameter;
        private Opti _ZuSpeicherndeOption;
        private ObservableCollection<Opti> _GespeicherteOptionen;
        private Opti _OptionAusDb;
        #endregion

        #region Constructors
        public OptiImplementation(IOptiMapper optiMapper) : base(optiMapper)
        {

        }

        /// <summary>
        /// Gets its mapper from DatenMapperFabrikBackendBasis, whereas the other constructor takes
        /// one from the caller.
        /// </summary>
        public OptiImplementation() : base(DatenMapperFabrikBackendBasis.Erzeuge<IOptiMapper>())
        {

        }
        #endregion

        #region Methods
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public Int32 HoleIntWert(ServerParameter serverParameter, Int32 optionsNummer)
        {
            // Falls back to 0 when no row exists for the option number. The boxed default from
            // _ErmittleDefaultWert is unboxed by this cast, and the other plain Hole methods
            // follow the same pattern.
            return _HoleWert(serverParameter, optionsNummer, (Int32)_ErmittleDefaultWert<Int32>());
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public Int32 HoleIntWertMitDefault(ServerParameter serverParameter, Int32 optionsNummer, Int32 defaultWert)
        {
            return _HoleWert(serverParameter, optionsNummer, defaultWert);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public String HoleStringWert(ServerParameter serverParameter, Int32 optionsNummer)
        {
            return _HoleWert(serverParameter, optionsNummer, (String)_ErmittleDefaultWert<String>());
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public String HoleStringWertMitDefault(ServerParameter serverParameter, Int32 optionsNummer, String defaultWert)
        {
            return _HoleWert(serverParameter, optionsNummer, defaultWert);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public Boolean HoleBoolWert(ServerParameter serverParameter, Int32 optionsNummer)
        {
            return _HoleWert(serverParameter, optionsNummer, (Boolean)_ErmittleDefaultWert<Boolean>());
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public Boolean HoleBoolWertMitDefault(ServerParameter serverParameter, Int32 optionsNummer, Boolean defaultWert)
        {
            return _HoleWert(serverParameter, optionsNummer, defaultWert);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public DateTime HoleDateTimeWert(ServerParameter serverParameter, Int32 optionsNummer)
        {
            // With no row, this returns 1 January 1900, not DateTime.MinValue.
            return _HoleWert(serverParameter, optionsNummer, (DateTime)_ErmittleDefaultWert<DateTime>());
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public DateTime HoleDateTimeWertMitDefault(ServerParameter serverParameter, Int32 optionsNummer, DateTime defaultWert)
        {
            return _HoleWert(serverParameter, optionsNummer, defaultWert);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<Opti> HoleOptionenMitKeyListeFuer(ServerParameter serverParameter, String filterKeyListe)
        {
            // The query returns both editor rows and user 0 rows, so the result is reduced to one
            // row per option number, with the editor's row winning.
            ObservableCollection<Opti> optiListe = HoleAlleFuerFilter(serverParameter, _ErstelleFilterFuerUserUndPcName(serverParameter, filterKeyListe));
            return _FiltereOptionenNachUserId(serverParameter, optiListe);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public ObservableCollection<Opti> HoleDefaultOptionenMitKeyListeFuer(ServerParameter serverParameter, String filterKeyListe)
        {
            ObservableCollection<Opti> optiListe = HoleAlleFuerFilter(serverParameter, _ErstelleFilterFuerUserUndPcName(serverParameter, filterKeyListe));
            // Keeps only rows with userid 0 from the same query, dropping the editor's own rows.
            return new ObservableCollection<Opti>(optiListe.Where(x => x.opti_userid == 0));
        }

        /// <summary>
        /// Adds all rows of the current editor first, then any other row whose option number is not
        /// yet in the result. Example: editor 7 has option 10, and user 0 has options 10 and 11;
        /// the result is editor 7's option 10 followed by user 0's option 11.
        /// </summary>
        private static ObservableCollection<Opti> _FiltereOptionenNachUserId(ServerParameter serverParameter, ObservableCollection<Opti> optionen)
        {
            ObservableCollection<Opti> rueckgabeListe = new ObservableCollection<Opti>();

            foreach (Opti option in optionen.Where(x => x.opti_userid == serverParameter.Editor))
            {
                rueckgabeListe.Add(option);
            }

            // The All check runs against the growing result list while optionen is enumerated, so
            // a second row for an option number already added is skipped as well.
            foreach (Opti opti in optionen.Where(opti => rueckgabeListe.All(x => x.opti_option != opti.opti_option)))
            {
                rueckgabeListe.Add(opti);
            }

            return rueckgabeListe;
        }

        /// <summary>
        /// Combines the option number test (filterKeyListe is passed unchanged to SelectIn) with
        /// one enclosing criterion that holds two groups. The first group matches the editor with
        /// the fixed pcname, and the second matches user 0 with an empty pcname. The enclosing
        /// criterion sets no Filtertyp here.
        /// </summary>
        private static List<Filterkriterium> _ErstelleFilterFuerUserUndPcName(ServerParameter serverParameter, String filterKeyListe)
        {
            Filterkriterium filterFuerOptionsNummer = new Filterkriterium()
            {
                Filtertyp = Filtertyp.UND,
                Tabellenfeld = "opti_option",
                Operator = Operator.SelectIn,
                Wert = filterKeyListe,
            };

            Filterkriterium filterFuerUser = new Filterkriterium()
            {
                Filtertyp = Filtertyp.UND,
                Tabellenfeld = "opti_userid",
                Operator = Operator.Gleich,
                Wert = serverParameter.Editor,
            };

            Filterkriterium filterFuerComputername = new Filterkriterium()
            {
                Filtertyp = Filtertyp.UND,
                Tabellenfeld = "opti_pcname",
                Operator = Operator.Gleich,
                Wert = _OptiPcname,
            };

            Filterkriterium userFilter = new Filterkriterium()
            {
                Filtertyp = Filtertyp.GROUP,
                FilterListe = new List<Filterkriterium>() { filterFuerUser, filterFuerComputername }
            };

            Filterkriterium filterFuerUserId0 = new Filterkriterium()
            {
                Filtertyp = Filtertyp.UND,
                Tabellenfeld = "opti_userid",
                Operator = Operator.Gleich,
                Wert = 0,
            };

            Filterkriterium filterFuerComputername0 = new Filterkriterium()
            {
                Filtertyp = Filtertyp.UND,
                Tabellenfeld = "opti_pcname",
                Operator = Operator.Gleich,
                Wert = String.Empty,
            };

            Filterkriterium user0Filter = new Filterkriterium()
            {
                Filtertyp = Filtertyp.GROUP,
                FilterListe = new List<Filterkriterium>() { filterFuerUserId0, filterFuerComputername0 }
            };

            Filterkriterium umschliessenderFilter = new Filterkriterium()
            {
                FilterListe = new List<Filterkriterium>() { userFilter, user0Filter }
            };

            return new List<Filterkriterium>() { filterFuerOptionsNummer, umschliessenderFilter };
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public override FehlerObjekt SpeichereListe(ServerParameter parameter, IList<Opti> liste)
        {
            foreach (Opti opti in liste)
            {
                // An option that currently reads as empty gets Not_updated, otherwise Updated.
                // HoleStringWert returns "" both when no row exists and when the stored value is
                // empty.
                opti.Status = String.IsNullOrEmpty(HoleStringWert(parameter, opti.opti_option))
                    ? ElementStatus.Not_updated
                    : ElementStatus.Updated;

                opti.opti_pcname = _OptiPcname;                
                // Goes through the overriding Speichere and so through _Speichere, which does not
                // create missing rows.
                FehlerObjekt fehler = Speichere(parameter, opti);

                // Returns at the first failing option; options already processed are not undone
                // here.
                if (fehler.HatFehler())
                {
                    return fehler;
                }
            }

            // A new FehlerObjekt means success, which is also the result for an empty list.
            return new FehlerObjekt();
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt SpeichereNeueOption(ServerParameter serverParameter, Opti element)
        {
            // Passing true lets _Speichere create the row when no row exists for this option
            // number under user 0 or the editor.
            return _Speichere(serverParameter, element, true);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public FehlerObjekt SpeichereFuerDefault(ServerParameter serverParameter, Opti element)
        {
            try
            {
                // Skips the database lookup of _Speichere. The element itself becomes the row to
                // write, so its value is copied onto itself and only the edit date and the Updated
                // status change before the base save.
                _SpeichereParameter(serverParameter, element);

                _OptionAusDb = element;
                return _AktualisiereDenWertUndSpeichere();
            }
            catch (Exception exception)
            {
                // The exception is logged and turned into an error object carrying the option
                // number instead of being rethrown.
                LogSchreiber.SchreibeException(exception, serverParameter.UserId, "IPOS");
                return new FehlerObjekt(String.Format("Option konnte nicht für User 0 gespeichert werden. Option: {0}", element.opti_option), null, FehlerNummer.Fehler_aus_Datenbank);
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public override FehlerObjekt Speichere(ServerParameter serverParameter, Opti element)
        {
            // Updates or takes over an existing row only. With no matching row, the caller gets a
            // logged "not found" error.
            return _Speichere(serverParameter, element);
        }

        public Dictionary<Int32, Boolean> HoleEinstellungenFuerDomainlogin(String domainLogin, Isvr isvr = null)
        {
            // Without server data there is nothing to query, and the result is null rather than an
            // empty dictionary.
            if (isvr == null)
            {
                return null;
            }

            // Only the server, the database name and Mandant 1 are set. Editor is left unset, so
            // editor-specific rows are matched against whatever default it holds.
            ServerParameter serverParameter = new ServerParameter
            {
                DbServer = isvr.isvr_servername,
                DbName = isvr.isvr_datenbankname,
                Mandant = 1,
            };

            Boolean optionBenutzerManuellAnlegen = HoleBoolWert(serverParameter, 5004);
            Boolean optionAdgruppenZuordnung = HoleBoolWert(serverParameter, 5008);

            // Each value is stored under the option number it was read with.
            return new Dictionary<Int32, Boolean>
            {
                { 5004, optionBenutzerManuellAnlegen },
                { 5008, optionAdgruppenZuordnung },
            };
        }

        /// <summary>
        /// Example rows for one option number: a user 7 row with pcname IPOS_RZ and value "3", and
        /// a user 0 row with an empty pcname and value "1". Editor 7 gets 3 and editor 8 gets 1. If
        /// any row were system-wide, its value would win for both.
        /// </summary>
        private T1 _HoleWert<T1>(ServerParameter serverParameter, Int32 optionsNummer, T1 defaultWert)
        {
            IList<Opti> optionsListe = Mapper.HoleFuerOption(serverParameter, optionsNummer);

            if (_SindKeineOptionenVorhanden(optionsListe))
            {
                return defaultWert;
            }

            // Each loop returns on its first match, so the order of the three loops sets the
            // precedence.
            foreach (Opti option in optionsListe.Where(_IstDieOptionSystemweit))
            {
                return _WandleDenWertDerOptionUndGibIhnZurueck<T1>(option);
            }

            foreach (Opti option in optionsListe.Where(option => _IstDieOptionFuerDenUser(serverParameter.Editor, option)))
            {
                return _WandleDenWertDerOptionUndGibIhnZurueck<T1>(option);
            }

            foreach (Opti option in optionsListe.Where(_IstDieOptionFuerDenUser0))
            {
                return _WandleDenWertDerOptionUndGibIhnZurueck<T1>(option);
            }

            // Reached when rows exist but none fits a rule, for example only another user's row.
            // The list is known to be non-empty here.
            return _GibDenErstenWertInDerListeZurueck<T1>(optionsListe);
        }

        private T1 _GibDenErstenWertInDerListeZurueck<T1>(IList<Opti> optionsListe)
        {
            return _WandleDenWertDerOptionUndGibIhnZurueck<T1>(optionsListe[0]);
        }

        private T1 _WandleDenWertDerOptionUndGibIhnZurueck<T1>(Opti option)
        {
            // The stored value is always a string, and TypCaster turns it into T1.
            return TypCaster.CastStringToT1<T1>(option.opti_wert);
        }

        private Boolean _IstDieOptionFuerDenUser0(Opti option)
        {
            // User 0 defaults are recognised by an empty or null pcname, unlike editor rows, which
            // carry the fixed pcname.
            return (option.opti_userid == 0) && String.IsNullOrEmpty(option.opti_pcname);
        }

        private Boolean _IstDieOptionFuerDenUser(Int16 editor, Opti option)
        {
            return (option.opti_userid == editor) && (option.opti_pcname == _OptiPcname);
        }

        private Boolean _SindKeineOptionenVorhanden(IList<Opti> optionsListe)
        {
            return !optionsListe.Any();
        }

        private Boolean _IstDieOptionSystemweit(Opti option)
        {
            return option.opti_systemweit == true;
        }

        /// <summary>
        /// Returns object so that one generic helper can serve several types, and callers cast the
        /// result. Types not listed here get default(T1).
        /// </summary>
        private Object _ErmittleDefaultWert<T1>()
        {
            if (typeof(T1) == typeof(String))
            {
                return "";
            }

            if (typeof(T1) == typeof(Int32))
            {
                return 0;
            }

            if (typeof(T1) == typeof(Boolean))
            {
                return false;
            }

            if (typeof(T1) == typeof(DateTime))
            {
                return new DateTime(1900, 1, 1);
            }

            return default(T1);
        }

        /// <summary>
        /// Loads the rows for the option number that belong to user 0 or the editor. It then
        /// updates the system-wide row or the editor's row, or else takes over the first loaded row
        /// as the editor's row. When none exist, it either creates the option or reports it as not
        /// found.
        /// </summary>
        private FehlerObjekt _Speichere(ServerParameter serverParameter, Opti option, Boolean legeNeueOptionImmerAn = false)
        {
            _SpeichereParameter(serverParameter, option);

            // Uses the fields set just before; _ErstelleOptiFilter reads the option number and
            // Editor from them.
            _GespeicherteOptionen = Mapper.HoleAlleFuerFilter(_ServerParameter, _ErstelleOptiFilter());

            // This first check only acts when creation is forced; every other missing case falls
            // through to the error below.
            if (_OptionExistiertNicht())
            {
                if (legeNeueOptionImmerAn)
                {
                    return _LegeNeueOptionAn(option);
                }
            }

            if (_OptionExistiertNicht())
            {
                return LogSchreiber.SchreibeLogEintragUndGebeFehlerObjektZurueck(
                    _ServerParameter, new FehlerObjekt(String.Format("Option {0} nicht gefunden.", _ZuSpeicherndeOption.opti_option), null, FehlerNummer.Fehler_aus_Datenbank));
            }

            // A system-wide user 0 row takes priority, so saving changes it for everyone instead
            // of creating a personal copy. This matches the order in which reads pick rows.
            _OptionAusDb = _ErmittleSystemweiteOption();

            if (_OptionAusDb == null)
            {
                _OptionAusDb = _ErmittleOptionFuerUser(_ServerParameter.Editor);
            }

            if (_OptionAusDb != null)
            {
                return _AktualisiereDenWertUndSpeichere();
            }

            // Example: only a user 0 row with an empty pcname exists, and the editor is 12. That
            // row object is rewritten as editor 12's row with pcname IPOS_RZ and status
            // Not_updated, then saved.
            return _SpeichereNeueOption();
        }

        private Boolean _OptionExistiertNicht()
        {
            // Covers both a null result from the mapper and an empty list.
            return _GespeicherteOptionen == null || (!_GespeicherteOptionen.Any());
        }

        private FehlerObjekt _LegeNeueOptionAn(Opti option)
        {
            // Invalid options are logged and returned as an error without touching the database.
            if (!option.IstGueltig())
            {
                return LogSchreiber.SchreibeLogEintragUndGebeFehlerObjektZurueck(
                    _ServerParameter, new FehlerObjekt(String.Format("Die Option {0} ist ungültig und konnte nicht angelegt werden: {1}.", option.opti_option, option), null, FehlerNummer.Fehler_aus_Datenbank));
            }

            // Saves the caller's option itself, not a row fetched from the database.
            return base.Speichere(_ServerParameter, option);
        }

        private void _SpeichereParameter(ServerParameter serverParameter, Opti option)
        {
            _ServerParameter = serverParameter;
            _ZuSpeicherndeOption = option;
        }

        private Opti _ErmittleOptionFuerUser(Int16 userId)
        {
            // Uses the same rule as _IstDieOptionFuerDenUser: the matching userid plus the fixed
            // pcname.
            return _GespeicherteOptionen.FirstOrDefault(o => o.opti_userid == userId && o.opti_pcname == _OptiPcname);
        }

        private Opti _ErmittleSystemweiteOption()
        {
            // Here the system-wide flag only counts on user 0 rows, whereas
            // _IstDieOptionSystemweit accepts the flag on any row when reading.
            return _GespeicherteOptionen.FirstOrDefault(o => o.opti_userid == 0 && o.opti_systemweit == true);
        }

        private FehlerObjekt _AktualisiereDenWertUndSpeichere()
        {
            // Needs _OptionAusDb and _ZuSpeicherndeOption to be set already. Only the value is
            // copied; the fetched row keeps its own userid and pcname.
            _OptionAusDb.opti_wert = _ZuSpeicherndeOption.opti_wert;
            _OptionAusDb.opti_editdat = DateTime.Now;
            _OptionAusDb.Status = ElementStatus.Updated;

            return _SpeichereDieAktualisierteOption();
        }

        private FehlerObjekt _SpeichereNeueOption()
        {
            // _Speichere reaches this only after checking that rows exist, so the first row is
            // never null here.
            _OptionAusDb = _GespeicherteOptionen.FirstOrDefault();
            _OptionAusDb.opti_wert = _ZuSpeicherndeOption.opti_wert;
            _OptionAusDb.opti_editor = _ServerParameter.Editor;
            _OptionAusDb.opti_pcname = _OptiPcname;
            _OptionAusDb.opti_userid = _ServerParameter.Editor;
            _OptionAusDb.opti_editdat = DateTime.Now;
            _OptionAusDb.Status = ElementStatus.Not_updated;

            return _SpeichereDieAktualisierteOption();
        }

        private FehlerObjekt _SpeichereDieAktualisierteOption()
        {
            return base.Speichere(_ServerParameter, _OptionAusDb);
        }

        private IList<Filterkriterium> _ErstelleOptiFilter()
        {
            List<Filterkriterium> filterListe = _FilterFuerOptionsNummer();
            filterListe.Add(_FilterFuerUserId());

            return filterListe;
        }

        private List<Filterkriterium> _FilterFuerOptionsNummer()
        {
            return Filterkriterium.FilterkriterienFuer<Opti>(Filtertyp.UND, Operator.Gleich, o => o.opti_option, _ZuSpeicherndeOption.opti_option);
        }

        private Filterkriterium _FilterFuerUserId()
        {
            // The user ids are passed as one comma-separated string, for example "0,12" for editor
            // 12. InvariantCulture keeps the number free of culture-specific formatting.
            return Filterkriterium.FilterkriteriumFuer<Opti>(Filtertyp.UND, Operator.SelectIn, o => o.opti_userid, 0 + "," + _ServerParameter.Editor.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
