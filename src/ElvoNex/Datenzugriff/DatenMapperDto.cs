/*
 * Base class for mappers that read rows of type T1 through an IAbfragenAusfuehrer. Construction
 * creates the executor and then lets the subclass fill in the SQL strings. Each public read method
 * checks and stores the server parameter, resets AktuelleFehlermeldungen and binds @Mandant plus
 * any search or filter parameters. It then passes the text through the _PasseStatementAn hook and
 * turns every reader row into an object via the executor's generic mapping followed by the
 * _AktualisiereDatenobjektAus hook. Failures either land in AktuelleFehlermeldungen with a null
 * result or propagate to the caller, depending on the path taken.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Datenzugriff
{
    public abstract class DatenMapperDto<T1> : IDatenMapperDto<T1> where T1 : class
    {
        protected string _SqlSelectAlle;
        protected string _SqlSelectEinen;
        protected string _SqlSelectKurzliste;
        protected string _SqlSelectSuchergebnis;
        /// <summary>
        /// Holds the server parameter from the most recent _PruefeServerParameter call; the logging
        /// in _FuehrePruefungenDurch reads UserId from it.
        /// </summary>
        protected ServerParameter _ServerParameter;
        /// <summary>
        /// Created anew on each filtered read by _WandleFilterkriterien and null before the first
        /// one, so methods that read its WhereStatement or Parameterliste need that call to come
        /// first.
        /// </summary>
        protected FilterWandler _FilterWandler;

        #region geschützte abstrakte Methoden

        protected abstract void _PruefeSchluesselFelder(T1 element);
        protected abstract void _DefiniereGenerierteSqlStatements();

        #endregion

        #region Eigenschaften

        public IAbfragenAusfuehrer Abfragen { get; set; }

        /// <summary>
        /// Replaceable clock that defaults to the local current time, so a fixed date can be
        /// injected instead.
        /// </summary>
        public Func<DateTime> AktuellesDatum = () => DateTime.Now;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Both constructors call the virtual InitialisiereMapper before any subclass constructor
        /// body runs, so the SQL-defining overrides must not depend on state that a subclass
        /// constructor sets.
        /// </summary>
        protected DatenMapperDto(IDbZugriff dbZugriff)
        {
            InitialisiereMapper(dbZugriff);
        }

        protected DatenMapperDto()
        {
            InitialisiereMapper(DatenzugriffFabrik.Erzeuge<IDbZugriff>());
        }

        #endregion

        #region Implementierung von IMapper<T1>

        /// <summary>
        /// The order matters: the executor must exist before the SQL definitions run, and the
        /// additional statements come after the generated ones so that they can overwrite them.
        /// </summary>
        public virtual void InitialisiereMapper(IDbZugriff dbZugriff)
        {
            Abfragen = new AbfragenAusfuehrer(dbZugriff);
            _DefiniereGenerierteSqlStatements();
            _DefiniereZusaetzlicheSqlStatements();
        }

        /// <summary>
        /// The generic mapping is delegated to the executor, which can be swapped with SetAbfrage.
        /// </summary>
        public virtual T1 ErzeugeDatenObjektAus(IDataRecord datensatz)
        {
            return Abfragen.ErzeugeDatenObjektAus<T1>(datensatz);
        }

        /// <summary>
        /// Hook for subclasses to fill fields that the generic mapping cannot set; by default the
        /// element is returned unchanged.
        /// </summary>
        protected virtual T1 _AktualisiereDatenobjektAus(IDataRecord datensatz, T1 element)
        {
            return element;
        }

        protected virtual void _FuehreZusaetzlicheBackendPruefungenDurchFuer(T1 element)
        {
        }

        protected virtual void _SetzeAktuelleFehlermeldungenFuer(T1 element)
        {
        }

        protected virtual void _DefiniereZusaetzlicheSqlStatements()
        {
            // By default the short list has no statement, so HoleKurzliste only works when a
            // subclass overrides this method and sets _SqlSelectKurzliste.
            _SqlSelectKurzliste = string.Empty;
        }

        /// <summary>
        /// Identity by default; a subclass can wrap every statement, for example with
        /// EncryptionMapperHelper.PasseStatementAn, because both _FuelleListe and
        /// _HoleAlleFuerFilter route their text through here.
        /// </summary>
        protected virtual string _PasseStatementAn(string statement)
        {
            return statement;
        }

        protected virtual void _Initialisiere()
        {
            // Called at the start of each public read so that messages from an earlier call do not
            // carry over.
            AktuelleFehlermeldungen = new FehlerObjekt();
        }

        #endregion


        public FehlerObjekt AktuelleFehlermeldungen { get; set; }

        #region öffentliche Methoden

        /// <summary>
        /// Returns null instead of throwing when the query fails, with the message added to
        /// AktuelleFehlermeldungen.
        /// </summary>
        public virtual IList<T1> HoleAlle(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();
            return _FuehreSqlStatementAus(parameter, _SqlSelectAlle);
        }

        public IList<T1> HoleKurzliste(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();
            return _FuehreSqlStatementAus(parameter, _SqlSelectKurzliste);
        }

        /// <summary>
        /// _SqlSelectSuchergebnis is a format string whose {0} takes the hit limit and whose {1}
        /// takes the filter clause. For example, 50 and "x = 1" yield TOP-style text with 50 and "
        /// AND x = 1 " inserted.
        /// </summary>
        public virtual IList<T1> HoleSuchergebnis(ServerParameter serverParameter, string suchText, int maximaleAnzahlTreffer, string filter = "")
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();

            var parameterListe = new List<IDataParameter>
            {
                Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
                Abfragen.ErzeugeParameter("@SuchText", suchText.ErsetzeSuchplatzhalter())
            };

            // The filter text is bound as @Filter and is also inserted literally into the
            // statement below.
            if (!string.IsNullOrEmpty(filter))
            {
                parameterListe.Add(Abfragen.ErzeugeParameter("@Filter", filter));
            }

            // An empty filter becomes an empty string, so {1} vanishes; otherwise the text is
            // padded to " AND <filter> " so that it can follow an existing condition.
            filter = string.IsNullOrEmpty(filter) ? string.Empty : " AND " + filter + " ";

            return _FuehreSqlStatementAus(serverParameter, parameterListe.ToArray(), string.Format(_SqlSelectSuchergebnis, maximaleAnzahlTreffer, filter));
        }

        #endregion

        #region geschützte Methoden

        protected IList<T1> _FuehreSqlStatementAus(ServerParameter serverParameter, string sqlSelect)
        {
            var parameterliste = new IDataParameter[]
            {
                Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
            };

            return _FuehreSqlStatementAus(serverParameter, parameterliste, sqlSelect);
        }

        /// <summary>
        /// Any exception from reading is turned into a message in AktuelleFehlermeldungen, and the
        /// result is null. Callers must therefore check for null rather than for an empty list,
        /// which means a successful read without rows.
        /// </summary>
        protected virtual IList<T1> _FuehreSqlStatementAus(ServerParameter serverParameter, IDataParameter[] parameters, string sqlSelect)
        {
            try
            {
                var elementListe = new List<T1>();
                _FuelleListe(serverParameter, sqlSelect, parameters, elementListe);
                return elementListe;
            }
            catch (Exception ex)
            {
                _ErweitereAktuelleFehlermeldungenUm("Unbekannter Fehler:\r\n" + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Unlike _FuehreSqlStatementAus, this catches nothing, so exceptions reach the caller.
        /// </summary>
        protected IList<T1> _HoleElementeFuer(ServerParameter serverParameter, string selectStatement, IDataParameter[] parameterliste)
        {
            IList<T1> liste = new List<T1>();
            _FuelleListe(serverParameter, selectStatement, parameterliste, liste);
            return liste;
        }

        /// <summary>
        /// Lieft die Daten in der Liste aus
        /// </summary>
        protected void _FuelleListe(ServerParameter serverParameter, string selectStatement, IDataParameter[] parameterliste, IList<T1> ergebnisliste)
        {
            // The adapted text is used, so wrapping in _PasseStatementAn applies here as well.
            var cmdText = _PasseStatementAn(selectStatement);
            using (var reader = Abfragen.ErstelleReader(serverParameter, cmdText, parameterliste, CommandType.Text))
            {
                _LiesDatenInListeAus(reader, ergebnisliste);
                reader.Close();
            }
        }

        /// <summary>
        /// Diese Methode erzeugt die Datenobjekte
        /// </summary>
        protected virtual void _LiesDatenInListeAus(IDataReader reader, IList<T1> ergebnisliste)
        {
            //Alle Datenelemente abholen
            while (reader.Read())
            {
                // Each row goes through the two-stage creation, so subclass additions apply to
                // every element.
                ergebnisliste.Add(ErzeugeUndAktualisiereDatenObjektAus(reader));
            }
        }

        /// <summary>
        /// Combines the generic mapping with the subclass hook; the reader is passed on so that the
        /// hook can read further columns of the same row.
        /// </summary>
        public T1 ErzeugeUndAktualisiereDatenObjektAus(IDataRecord reader)
        {
            var element = ErzeugeDatenObjektAus(reader);
            return _AktualisiereDatenobjektAus(reader, element);
        }

        public virtual IList<T1> HoleAlleFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien)
        {
            return _HoleAlleFuerFilter(serverParameter, filterkriterien, _SqlSelectAlle);
        }

        /// <summary>
        /// Steps must stay in this order. The parameter check stores _ServerParameter, and the
        /// filter conversion creates the FilterWandler whose parameters and WHERE text the next two
        /// calls read. No exception is caught here.
        /// </summary>
        protected IList<T1> _HoleAlleFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien, string sqlSelectStatement)
        {
            _PruefeServerParameter(serverParameter);
            _Initialisiere();
            _WandleFilterkriterien(serverParameter, filterkriterien);
            var parameterliste = _ErstelleParameterliste();

            var statement = _ErgaenzeStatementUmFilter(sqlSelectStatement);


            var ergebnisliste = new List<T1>();
            using (var reader = Abfragen.ErstelleReader(serverParameter, _PasseStatementAn(statement), parameterliste, CommandType.Text))
            {
                _LiesDatenInListeAus(reader, ergebnisliste);
                reader.Close();
            }

            return ergebnisliste;
        }

        protected virtual Dictionary<string, object> _ErstelleParameterliste()
        {
            return _FilterWandler.Parameterliste;
        }



        /// <summary>
        /// Expects _ServerParameter to be set by an earlier _PruefeServerParameter call, because
        /// the catch block reads its UserId for logging. A failed check is recorded as a message
        /// instead of being thrown.
        /// </summary>
        protected void _FuehrePruefungenDurch(T1 element)
        {
            try
            {
                _PruefeSchluesselFelder(element);
                _FuehreZusaetzlicheBackendPruefungenDurchFuer(element);
            }
            catch (Exception ex)
            {
                LogSchreiber.SchreibeException(ex, _ServerParameter.UserId, "IPOS");
                _ErweitereAktuelleFehlermeldungenUm("Unbekannter Fehler:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Creates the list lazily, so messages can be added even before _Initialisiere has run.
        /// </summary>
        protected void _ErweitereAktuelleFehlermeldungenUm(string fehlermeldung)
        {
            if (AktuelleFehlermeldungen == null)
                AktuelleFehlermeldungen = new FehlerObjekt();

            AktuelleFehlermeldungen.Add(new Fehler { Fehlermeldung = fehlermeldung });
        }

        protected void _ErweitereAktuelleFehlermeldungenUm(FehlerObjekt fehler)
        {
            if (AktuelleFehlermeldungen == null)
                AktuelleFehlermeldungen = new FehlerObjekt();

            AktuelleFehlermeldungen.AddRange(fehler);
        }

        protected T2 _ErmittleWert<T2>(IDataRecord datensatz, string feldname)
        {
            return Abfragen.ErmittleWert<T2>(datensatz, feldname);
        }

        protected void _PruefeElement(T1 element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
        }

        /// <summary>
        /// Besides the null check, this stores the parameter for later use by logging.
        /// </summary>
        protected virtual void _PruefeServerParameter(ServerParameter serverParameter)
        {
            if (serverParameter == null)
                throw new ArgumentNullException("serverParameter");

            _ServerParameter = serverParameter;
        }

        protected void _PruefeFilterkriterien(IList<Filterkriterium> filterkriterien)
        {
            if (filterkriterien == null)
                throw new ArgumentNullException("filterkriterien");
        }

        protected virtual string _ErgaenzeStatementUmFilter(string sqlStatement)
        {
            if (sqlStatement.Contains("<<PlatzhalterOn>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterOn>>", string.Empty);
                }

                return sqlStatement.Replace("<<PlatzhalterOn>>", " AND " + _FilterWandler.WhereStatement);
            }

            if (sqlStatement.Contains("<<PlatzhalterWhere>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterWhere>>", string.Empty);
                }

                // This is a case-sensitive test for "WHERE" anywhere in the text, including
                // subqueries, which decides between AND and WHERE.
                if (sqlStatement.Contains("WHERE"))
                {
                    return sqlStatement.Replace("<<PlatzhalterWhere>>", " AND " + _FilterWandler.WhereStatement);
                }

                return sqlStatement.Replace("<<PlatzhalterWhere>>", " WHERE " + _FilterWandler.WhereStatement);
            }

            // Always inserts WHERE, even when the text already contains one.
            if (sqlStatement.Contains("<<PlatzhalterImmerWhere>>"))
            {
                if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                {
                    return sqlStatement.Replace("<<PlatzhalterImmerWhere>>", string.Empty);
                }

                return sqlStatement.Replace("<<PlatzhalterImmerWhere>>", " WHERE " + _FilterWandler.WhereStatement);

            }

            // Without any placeholder, the condition is appended at the end using the same
            // case-sensitive WHERE test.
            if (string.IsNullOrEmpty(_FilterWandler.WhereStatement))
                return sqlStatement;

            return sqlStatement.Contains("WHERE") ? string.Format("{0} AND {1}", sqlStatement, _FilterWandler.WhereStatement) : string.Format("{0} WHERE {1}", sqlStatement, _FilterWandler.WhereStatement);
        }

        protected virtual void _WandleFilterkriterien(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien)
        {
            _PruefeFilterkriterien(filterkriterien);
            _FilterWandler = new FilterWandler();
            _FilterWandler.Wandle(filterkriterien);
            _FilterWandler.Parameterliste.Add("@Mandant", serverParameter.Mandant);
        }

        #endregion

        /// <summary>
        /// Replaces the executor created in InitialisiereMapper, while the SQL strings defined at
        /// construction stay as they are.
        /// </summary>
        public void SetAbfrage(IAbfragenAusfuehrer abfrage)
        {
            Abfragen = abfrage;
        }
    }
}
