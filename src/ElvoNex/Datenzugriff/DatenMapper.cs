/*
 * Base for mappers that turn database rows into T1 objects and write, update and delete them
 * through the IAbfragenAusfuehrer in Abfragen. Construction creates that executor and the list
 * processor, then has the subclass define its SQL texts. Most read and write entries validate and
 * store the ServerParameter and reset AktuelleFehlermeldungen. They then run either a reader,
 * whose rows pass through ErzeugeDatenObjektAus and _AktualisiereDatenobjektAus, or a statement
 * with subclass-built parameters. Filters are converted by a FilterWandler whose WHERE text is
 * spliced in by placeholder, and batch saves queue new elements before changed ones in
 * _ListenVerarbeitung, stopping at the first error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Datenzugriff
{
    public abstract partial class DatenMapper<T1> : IDatenMapper<T1>, IDatenObjektErzeuger<T1> where T1 : class, IAbbildung
    {
        /// <summary>
        /// SQL texts assigned by the subclass hooks during InitialisiereMapper; _SqlSelectAlle and
        /// _SqlDeleteFuerFilter pass through _ErgaenzeStatementUmFilter before they run.
        /// </summary>
        protected string _SqlSelectAlle;
        protected string _SqlSelectEinen;
        protected string _SqlSelectKurzliste;
        protected string _SqlDelete;
        protected string _SqlDeleteFuerFilter;
        protected string _SqlUpdate;
        protected string _SqlInsert;
        /// <summary>
        /// Format string: {0} receives maximaleAnzahlTreffer and {1} the optional filter fragment
        /// built in HoleSuchergebnis.
        /// </summary>
        protected string _SqlSelectSuchergebnis;
        /// <summary>
        /// Last ServerParameter accepted by _PruefeServerParameter; list processing initialisation
        /// and exception logging read this copy rather than their own argument.
        /// </summary>
        protected ServerParameter _ServerParameter;
        protected IDatenMapperListenVerarbeitung<T1> _ListenVerarbeitung;
        protected FilterWandler _FilterWandler;
        /// <summary>
        /// Optional factory for _ListenVerarbeitung; when null, InitialisiereMapper builds a
        /// DatenMapperListenVerarbeitung wired to Abfragen and _HoleAlleFuerFilter.
        /// </summary>
        protected Func<IDatenMapperListenVerarbeitung<T1>> _ErzeugeListenVerarbeitung;
        public IAbfragenAusfuehrer Abfragen { get; set; }
        /// <summary>
        /// Replaceable clock; the default returns the local DateTime.Now.
        /// </summary>
        public Func<DateTime> AktuellesDatum = () => { return DateTime.Now; };

        protected abstract void _PruefeSchluesselFelder(T1 element);
        protected abstract void _DefiniereGenerierteSqlStatements();
        protected abstract IDataParameter[] _ErstelleParameterListeFuerLoeschung(T1 element);
        protected abstract IDataParameter[] _ErstelleParameterListeFuerSpeicherung(T1 element);

        protected DatenMapper(IDbZugriff dbZugriff)
        {
            InitialisiereMapper(dbZugriff);
        }

        protected DatenMapper()
        {
            // Uses the IDbZugriff that DatenzugriffFabrik chooses for the configured database
            // type.
            InitialisiereMapper(DatenzugriffFabrik.Erzeuge<IDbZugriff>());
        }

        /// <summary>
        /// Can be called again to rebind the mapper to another IDbZugriff; each call replaces
        /// Abfragen and _ListenVerarbeitung and re-runs both SQL definition hooks.
        /// </summary>
        public virtual void InitialisiereMapper(IDbZugriff dbZugriff)
        {
            Abfragen = new AbfragenAusfuehrer(dbZugriff);
            // When this runs from a constructor, derived constructor bodies have not run yet, so a
            // factory they assign only takes effect on a later call of this method.
            _ListenVerarbeitung = _ErzeugeListenVerarbeitung != null
                ? _ErzeugeListenVerarbeitung()
                : new DatenMapperListenVerarbeitung<T1>
                {
                    Abfrage = Abfragen,
                    HoleAlleFuerFilter = _HoleAlleFuerFilter
                };

            // The hooks run after Abfragen exists, so they can use it; the additional hook runs
            // second and can overwrite generated texts.
            _DefiniereGenerierteSqlStatements();
            _DefiniereZusaetzlicheSqlStatements();
        }
        
        public virtual T1 ErzeugeDatenObjektAus(IDataRecord datensatz)
        {
            return Abfragen.ErzeugeDatenObjektAus<T1>(datensatz);
        }

        /// <summary>
        /// Hook applied after ErzeugeDatenObjektAus for every row read; the default returns the
        /// element unchanged.
        /// </summary>
        protected virtual T1 _AktualisiereDatenobjektAus(IDataRecord datensatz, T1 element)
        {
            return element;
        }

        protected virtual IDataParameter[] _ErstelleParameterListeFuerLoeschungMehrererDatensaetze(T1 element)
        {
            return null;
        }


        protected virtual void _FuehreZusaetzlicheBackendPruefungenDurchFuer(T1 element)
        {
        }

        protected virtual void _SetzeAktuelleFehlermeldungenFuer(T1 element)
        {
        }

        /// <summary>
        /// The default leaves HoleKurzliste with an empty statement; subclasses that override this
        /// hook assign _SqlSelectKurzliste here.
        /// </summary>
        protected virtual void _DefiniereZusaetzlicheSqlStatements()
        {
            _SqlSelectKurzliste = string.Empty;
        }

        protected virtual void _SetzeEditdat(ServerParameter serverParameter, T1 element)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Last transformation of statements in the reader, delete and single-save paths, not of
        /// the batches handed to _ListenVerarbeitung; the default returns the text unchanged.
        /// </summary>
        protected virtual string _PasseStatementAn(string statement)
        {
            return statement;
        }

        /// <summary>
        /// Called at the start of each operation so that messages from an earlier call do not carry
        /// into the new result.
        /// </summary>
        protected virtual void _Initialisiere()
        {
            AktuelleFehlermeldungen = new FehlerObjekt();
        }

        public FehlerObjekt AktuelleFehlermeldungen { get; set; }

        /// <summary>
        /// Reads with _SqlSelectAlle through a fresh FilterWandler, so no filter text from an
        /// earlier call is applied; returns null when the read throws.
        /// </summary>
        public virtual ObservableCollection<T1> HoleAlle(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();
            string sqlSelect = _ErsetzePlatzhalter();
            return _FuehreSqlStatementAus(parameter, sqlSelect);
        }

        public ObservableCollection<T1> HoleKurzliste(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();
            return _FuehreSqlStatementAus(parameter, _SqlSelectKurzliste);
        }

        public virtual ObservableCollection<T1> HoleSuchergebnis(ServerParameter serverParameter, string suchText,
            int maximaleAnzahlTreffer, string filter = "")
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            var p = new List<IDataParameter>
            {
                Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
                Abfragen.ErzeugeParameter("@SuchText", suchText.ErsetzeSuchplatzhalter())
            };

            if (!string.IsNullOrEmpty(filter))
            {
                p.Add(Abfragen.ErzeugeParameter("@Filter", filter));
            }

            // Example: filter "Art = 2" with 50 hits formats {0} as 50 and {1} as " AND Art = 2 ";
            // an empty filter puts an empty string at {1}.
            filter = string.IsNullOrEmpty(filter) ? string.Empty : " AND " + filter + " ";

            return _FuehreSqlStatementAus(serverParameter, p.ToArray(),
                        string.Format(_SqlSelectSuchergebnis, maximaleAnzahlTreffer, filter));
        }

        protected ObservableCollection<T1> _FuehreSqlStatementAus(ServerParameter serverParameter, string sqlSelect)
        {
            var parameter = new IDataParameter[]
            {
                Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant)
            };

            return _FuehreSqlStatementAus(serverParameter, parameter, sqlSelect);
        }

        /// <summary>
        /// Exceptions become an "Unbekannter Fehler" message and the result is null, so callers
        /// must tell null apart from an empty list.
        /// </summary>
        protected virtual ObservableCollection<T1> _FuehreSqlStatementAus(ServerParameter serverParameter,
            IDataParameter[] parameters, string sqlSelect)
        {
            try
            {
                var ergebnisliste = new ObservableCollection<T1>();
                _FuelleListe(serverParameter, sqlSelect, parameters, ergebnisliste);
                return ergebnisliste;
            }
            catch (Exception e)
            {
                _ErweitereAktuelleFehlermeldungenUm("Unbekannter Fehler:\r\n" + e.Message);
            }

            return null;
        }

        private string _ErsetzePlatzhalter()
        {
            _FilterWandler = new FilterWandler();
            return _ErgaenzeStatementUmFilter(_SqlSelectAlle);
        }

        /// <summary>
        /// Like _FuehreSqlStatementAus but returns a plain list and lets exceptions reach the
        /// caller.
        /// </summary>
        protected IList<T1> _HoleElementeFuer(ServerParameter serverParameter, string selectStatement,
            IDataParameter[] parameterliste)
        {
            IList<T1> ergebnisliste = new List<T1>();
            _FuelleListe(serverParameter, selectStatement, parameterliste, ergebnisliste);
            return ergebnisliste;
        }

        protected void _FuelleListe(ServerParameter serverParameter, string selectStatement,
            IDataParameter[] parameterliste, IList<T1> ergebnisliste)
        {
            string sqlSelectStatement = _PasseStatementAn(selectStatement);
            using (
                var reader = Abfragen.ErstelleReader(serverParameter, sqlSelectStatement, parameterliste,
                    CommandType.Text))
            {
                _LiesDatenInListeAus(reader, ergebnisliste);
                reader.Close();
            }
        }

        /// <summary>
        /// Reads until the reader is exhausted; each row goes through the overridable
        /// create-and-update pair.
        /// </summary>
        protected virtual void _LiesDatenInListeAus(IDataReader reader, IList<T1> ergebnisliste)
        {
            while (reader.Read())
            {
                ergebnisliste.Add(ErzeugeUndAktualisiereDatenObjektAus(reader));
            }
        }

        public T1 ErzeugeUndAktualisiereDatenObjektAus(IDataRecord reader)
        {
            var element = ErzeugeDatenObjektAus(reader);
            return _AktualisiereDatenobjektAus(reader, element);
        }

        public virtual ObservableCollection<T1> HoleAlleFuerFilter(ServerParameter serverParameter,
            IList<Filterkriterium> filterkriterien)
        {
            return _HoleAlleFuerFilter(serverParameter, filterkriterien, _SqlSelectAlle);
        }

        /// <summary>
        /// Hands each criterion to _ListenVerarbeitung, stops at the first error, and runs the
        /// collected queries only if none failed. The processor's Liste is returned even after an
        /// error. AktuelleFehlermeldungen is not reset here, so earlier messages remain and new
        /// ones are appended.
        /// </summary>
        public virtual ObservableCollection<T1> HoleAlleFuerFilterListenVerarbeitung(ServerParameter serverParameter,
            IList<Filterkriterium> filterkriterien)
        {
            _PruefeServerParameter(serverParameter);
            _ListenVerarbeitung.Initialisiere(_ServerParameter, Abfragen.MaxInsertStat, Abfragen.MaxParameter,
                Abfragen.MaxVersuche, _SqlSelectAlle);
            foreach (Filterkriterium filterkriterium in filterkriterien)
            {
                _ListenVerarbeitung.Verarbeite(filterkriterium);
                if (_ListenVerarbeitung.AktuelleFehlermeldungen.HatFehler())
                {
                    _ErweitereAktuelleFehlermeldungenUm(_ListenVerarbeitung.AktuelleFehlermeldungen);
                    break;
                }
            }

            if (!_ListenVerarbeitung.AktuelleFehlermeldungen.HatFehler())
            {
                _ListenVerarbeitung.FuehreAusstehendeAbfragenDurch();
            }

            return new ObservableCollection<T1>(_ListenVerarbeitung.Liste);
        }

        protected ObservableCollection<T1> _HoleAlleFuerFilter(ServerParameter serverParameter,
            IList<Filterkriterium> filterkriterien, string sqlSelectStatement)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _WandleFilterkriterien(serverParameter, filterkriterien);
            var parameterliste = _ErstelleParameterliste();
            string sqlStatement = _ErgaenzeStatementUmFilter(sqlSelectStatement);
            IList<T1> ergebnisliste = new List<T1>();
            using (
                IDataReader reader = Abfragen.ErstelleReader(serverParameter, _PasseStatementAn(sqlStatement),
                    parameterliste, CommandType.Text))
            {
                _LiesDatenInListeAus(reader, ergebnisliste);
                reader.Close();
            }

            return new ObservableCollection<T1>(ergebnisliste);
        }

        /// <summary>
        /// Returns the FilterWandler's dictionary itself, so it is only meaningful after
        /// _WandleFilterkriterien has run.
        /// </summary>
        protected virtual Dictionary<string, object> _ErstelleParameterliste()
        {
            return _FilterWandler.Parameterliste;
        }

        /// <summary>
        /// A zero Mandant is filled from the server parameter before the key checks, so the
        /// subclass's delete parameters see it; exceptions from checks or statement propagate.
        /// </summary>
        public virtual void Loesche(ServerParameter serverParameter, T1 element, string sqlStatement)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _PruefeElement(element);
            _SetzeMandant(serverParameter, element);
            AktuelleFehlermeldungen = new FehlerObjekt();
            _PruefeSchluesselFelder(element);
            var parameterliste = _ErstelleParameterListeFuerLoeschung(element);
            Abfragen.FuehreStatementAus(serverParameter, _PasseStatementAn(sqlStatement), parameterliste,
                CommandType.Text);
        }

        public virtual void Loesche(ServerParameter serverParameter, T1 element)
        {
            Loesche(serverParameter, element, _SqlDelete);
        }

        public virtual void LoescheFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _WandleFilterkriterien(serverParameter, filterkriterien);
            // _WandleFilterkriterien always adds @Mandant, so a count of one means the criteria
            // contributed no parameter and the delete would be limited only by @Mandant; criteria
            // yielding two parameters give three and proceed.
            if (_FilterWandler.Parameterliste.Count <= 1)
            {
                throw new ArgumentException("Keine Filterkriterien");
            }
            AktuelleFehlermeldungen = new FehlerObjekt();
            string sqlStatement = _ErgaenzeStatementUmFilter(_SqlDeleteFuerFilter);
            var parameterliste = _ErstelleParameterliste();
            Abfragen.FuehreStatementAus(serverParameter, _PasseStatementAn(sqlStatement), parameterliste,
                CommandType.Text);
        }

        /// <summary>
        /// Saves new elements, then changed ones, and marks the list unchanged only when neither
        /// pass recorded an error; elements with any other status are not written.
        /// </summary>
        public virtual void SpeichereListe(ServerParameter serverParameter, IList<T1> elemente)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _SpeichereNeueElemente(serverParameter, elemente);
            if (AktuelleFehlermeldungen != null && AktuelleFehlermeldungen.HatFehler())
            {
                return;
            }
            _SpeichereGeaenderteElemente(serverParameter, elemente);
            if (AktuelleFehlermeldungen != null && AktuelleFehlermeldungen.HatFehler())
            {
                return;
            }
            _SetzeStatusAufUnveraendert(elemente);
        }

        private void _SpeichereNeueElemente(ServerParameter serverParameter, IEnumerable<T1> elemente)
        {
            // Inserts are configured with MaxInsertStat and _SqlInsert; the update pass
            // re-initialises the same processor with MaxUpdateStat and _SqlUpdate.
            _ListenVerarbeitung.Initialisiere(_ServerParameter, Abfragen.MaxInsertStat, Abfragen.MaxParameter,
                Abfragen.MaxVersuche, _SqlInsert);

            var listeNeu = elemente.Where(element => element.Status == ElementStatus.Neu).ToList();
            _VerarbeiteListe(serverParameter, listeNeu);
        }

        private void _SpeichereGeaenderteElemente(ServerParameter serverParameter, IEnumerable<T1> elemente)
        {
            _ListenVerarbeitung.Initialisiere(_ServerParameter, Abfragen.MaxUpdateStat, Abfragen.MaxParameter,
                Abfragen.MaxVersuche, _SqlUpdate);
            
            // Only changed elements are updated, as in Speichere.
            var listeGeandert = elemente.Where(x => x.Status == ElementStatus.Geändert).ToList();
            _VerarbeiteListe(serverParameter, listeGeandert);
        }

        /// <summary>
        /// Queues the elements, flushes pending changes only if queuing raised no list error, and
        /// copies any list error into AktuelleFehlermeldungen. When an element's checks fail
        /// instead, the list holds no error, so elements queued before it are still written.
        /// </summary>
        protected virtual void _VerarbeiteListe(ServerParameter serverParameter, IList<T1> liste)
        {
            _SpeichereListe(serverParameter, liste);

            if (!_ListenVerarbeitung.AktuelleFehlermeldungen.HatFehler())
            {
                _ListenVerarbeitung.FuehreAusstehendeAenderungenDurch();
            }

            if (!_ListenVerarbeitung.AktuelleFehlermeldungen.HatFehler())
            {
                return;
            }
            _ErweitereAktuelleFehlermeldungenUm(_ListenVerarbeitung.AktuelleFehlermeldungen);
        }

        /// <summary>
        /// For each element: prepare, validate keys and backend rules, then queue its save
        /// parameters; the first error in any step ends the loop and later elements are not queued.
        /// </summary>
        private void _SpeichereListe(ServerParameter serverParameter, IList<T1> liste)
        {
            foreach (var element in liste)
            {
                _BereiteElementVor(serverParameter, element);  

                if (AktuelleFehlermeldungen != null && AktuelleFehlermeldungen.HatFehler())
                {
                    return;
                }

                _FuehrePruefungenDurch(element);
                if (AktuelleFehlermeldungen != null && AktuelleFehlermeldungen.HatFehler())
                {
                    return;
                }
                _ListenVerarbeitung.Verarbeite(_ErstelleParameterListeFuerSpeicherung(element));
                if (_ListenVerarbeitung.AktuelleFehlermeldungen.HatFehler())
                {
                    _ErweitereAktuelleFehlermeldungenUm(_ListenVerarbeitung.AktuelleFehlermeldungen);
                    return;
                }
            }
        }

        /// <summary>
        /// Exceptions from the checks are logged under the stored server parameter's user and
        /// turned into an error message instead of propagating.
        /// </summary>
        protected void _FuehrePruefungenDurch(T1 element)
        {
            try
            {
                _PruefeSchluesselFelder(element);
                _FuehreZusaetzlicheBackendPruefungenDurchFuer(element);
            }
            catch (Exception e)
            {
                LogSchreiber.SchreibeException(e, _ServerParameter.UserId, "IPOS");
                _ErweitereAktuelleFehlermeldungenUm("Unbekannter Fehler:\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Single-element save that collects errors rather than throwing; for T1 of Logging.Log,
        /// exceptions are dropped with neither a log entry nor a message.
        /// </summary>
        protected void _AktualisiereElement(ServerParameter serverParameter, T1 element, string sqlStatement)
        {
            AktuelleFehlermeldungen = null; // Pruefung, ob die Fehlerliste gesetzt wurde
            try
            {
                _PruefeUndSpeichereElement(serverParameter, element, sqlStatement);
            }
            catch (Exception e)
            {
                if (typeof(T1) != typeof(Logging.Log))
                {
                    LogSchreiber.SchreibeException(e, _ServerParameter.UserId, "IPOS");
                    _ErweitereAktuelleFehlermeldungenUm("Unbekannter Fehler:\r\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Reads AktuelleFehlermeldungen right after _SetzeAktuelleFehlermeldungenFuer, so any
        /// error that hook records stops the save before the key checks.
        /// </summary>
        protected void _PruefeUndSpeichereElement(ServerParameter serverParameter, T1 element,
            string sqlStatement)
        {
            _SetzeAktuelleFehlermeldungenFuer(element);
            if (AktuelleFehlermeldungen.HatFehler())
            {
                return;
            }
            _PruefeSchluesselFelder(element);
            _FuehreZusaetzlicheBackendPruefungenDurchFuer(element);
            _FuehreAktualisierungDurch(serverParameter, element, sqlStatement);
            // The status becomes Unverändert only when no message was recorded, including the
            // "Fehler 1000" added by a failed statement.
            if (AktuelleFehlermeldungen.Count == 0)
            {
                element.Status = ElementStatus.Unverändert;
            }
        }

        /// <summary>
        /// A Mandant of zero counts as unset and is taken from the server parameter; any other
        /// value is kept.
        /// </summary>
        private void _SetzeMandant(ServerParameter parameter, T1 element)
        {
            if (element.Mandant == 0)
            {
                element.Mandant = parameter.Mandant;
            }
        }

        /// <summary>
        /// Statement failures are caught here, so _PruefeUndSpeichereElement learns of them only
        /// through AktuelleFehlermeldungen.
        /// </summary>
        private void _FuehreAktualisierungDurch(ServerParameter serverParameter, T1 element,
            string sqlStatement)
        {
            try
            {
                IDataParameter[] parameterliste = _ErstelleParameterListeFuerSpeicherung(element);
                Abfragen.FuehreStatementAus(serverParameter, _PasseStatementAn(sqlStatement), parameterliste, CommandType.Text);
            }
            catch (Exception e)
            {
                if (typeof(T1) != typeof(Logging.Log))
                {
                    LogSchreiber.SchreibeException(e, _ServerParameter.UserId, "IPOS");
                    _ErweitereAktuelleFehlermeldungenUm("Fehler 1000:\r\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Creates the collection on demand, because _AktualisiereElement sets it to null and
        /// HoleAlleFuerFilterListenVerarbeitung can run before any _Initialisiere.
        /// </summary>
        protected void _ErweitereAktuelleFehlermeldungenUm(string fehlermeldung)
        {
            if (AktuelleFehlermeldungen == null)
            {
                AktuelleFehlermeldungen = new FehlerObjekt();
            }
            AktuelleFehlermeldungen.Add(new Fehler
            {
                Fehlermeldung = fehlermeldung
            });
        }

        protected void _ErweitereAktuelleFehlermeldungenUm(FehlerObjekt fehler)
        {
            if (AktuelleFehlermeldungen == null)
            {
                AktuelleFehlermeldungen = new FehlerObjekt();
            }
            AktuelleFehlermeldungen.AddRange(fehler);
        }

        protected T2 _ErmittleWert<T2>(IDataRecord datensatz, string feldname)
        {
            return Abfragen.ErmittleWert<T2>(datensatz, feldname);
        }

        protected void _PruefeElement(T1 element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
        }

        /// <summary>
        /// Callers depend on the stored copy, since list processing and logging read
        /// _ServerParameter.
        /// </summary>
        protected virtual void _PruefeServerParameter(ServerParameter serverParameter)
        {
            if (serverParameter == null)
            {
                throw new ArgumentNullException("serverParameter");
            }
            _ServerParameter = serverParameter;
        }

        protected void _PruefeFilterkriterien(IList<Filterkriterium> filterkriterien)
        {
            if (filterkriterien == null)
            {
                throw new ArgumentNullException("filterkriterien");
            }
        }

        /// <summary>
        /// Only the first placeholder kind found is handled, checked in the order On, Where,
        /// ImmerWhere, and every occurrence of it is replaced. Example: "SELECT * FROM
        /// T&lt;&lt;PlatzhalterWhere&gt;&gt;" with WHERE text "A = 1" becomes "SELECT * FROM T
        /// WHERE A = 1"; if the statement already contained WHERE, " AND A = 1" is inserted
        /// instead.
        /// </summary>
        protected virtual string _ErgaenzeStatementUmFilter(string sqlStatement)
        {
            // Always prefixed with AND, whether or not WHERE occurs in the statement.
            if (sqlStatement.Contains("<<PlatzhalterOn>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterOn>>", string.Empty);
                }
                return sqlStatement.Replace("<<PlatzhalterOn>>",
                    " AND " + _FilterWandler.WhereStatement);
            }
            if (sqlStatement.Contains("<<PlatzhalterWhere>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterWhere>>", string.Empty);    
                }

                // The WHERE test is a case-sensitive substring check over the whole statement.
                if (sqlStatement.Contains("WHERE"))
                {
                    return sqlStatement.Replace("<<PlatzhalterWhere>>",
                    " AND " + _FilterWandler.WhereStatement);                    
                }
                return sqlStatement.Replace("<<PlatzhalterWhere>>", " WHERE " +
                                                                    _FilterWandler.WhereStatement);
            }
            // Always prefixed with WHERE, even if the statement already contains one.
            if (sqlStatement.Contains("<<PlatzhalterImmerWhere>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterImmerWhere>>", string.Empty);
                }
                return sqlStatement.Replace("<<PlatzhalterImmerWhere>>", " WHERE " +
                                                                         _FilterWandler.WhereStatement);
            }
            // Without a placeholder, the filter is appended at the end of the statement, with AND
            // when the statement already contains WHERE.
            if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
            {
                return sqlStatement;
            }
            string where;
            if (sqlStatement.Contains("WHERE"))
            {
                where = string.Format("{0} AND {1}", sqlStatement,
                    _FilterWandler.WhereStatement);
            }
            else
            {
                where = string.Format("{0} WHERE {1}", sqlStatement,
                    _FilterWandler.WhereStatement);
            }
            return where;
        }

        protected virtual void _WandleFilterkriterien(ServerParameter serverParameter,
            IList<Filterkriterium> filterkriterien)
        {
            _PruefeFilterkriterien(filterkriterien);
            _FilterWandler = new FilterWandler();
            _FilterWandler.Wandle(filterkriterien);
            // Dictionary.Add throws if the converted criteria already used the key @Mandant.
            _FilterWandler.Parameterliste.Add("@Mandant", serverParameter.Mandant);
        }

        public void SetAbfrage(IAbfragenAusfuehrer abfrage)
        {
            Abfragen = abfrage;
        }

        /// <summary>
        /// True for every status except Neu and Geändert, for example Unverändert.
        /// </summary>
        protected bool _AbbildungIstNichtgeaendert(T1 element)
        {
            return element.Status != ElementStatus.Neu && element.Status != ElementStatus.Geändert;
        }
    }
}
