using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
  /// <summary>
  /// Collects many small statements or filter queries and sends them as batches, within the limits
  /// on query count, parameter count and retries. Errors are gathered in AktuelleFehlermeldungen
  /// rather than thrown.
  /// </summary>
  public class DatenMapperListenVerarbeitung<T1> : IDatenMapperListenVerarbeitung<T1> 
    where T1 : class, IAbbildung
  {
    public FehlerObjekt AktuelleFehlermeldungen { get; protected set; }

    /// <summary>
    /// Gets or sets the abfrage.
    /// </summary>
    /// <value>
    /// The abfrage.
    /// </value>
    public IAbfragenAusfuehrer Abfrage { get; set; }

    /// <summary>
    /// Gets or sets the liste.
    /// </summary>
    /// <value>
    /// The liste.
    /// </value>
    public List<T1> Liste { get; protected set; }

    /// <summary>
    /// Gets or sets the hole alle für filter delegate.
    /// </summary>
    /// <value>
    /// The hole alle für filter.
    /// </value>
    public Func<ServerParameter, IList<Filterkriterium>, string, System.Collections.ObjectModel.ObservableCollection<T1>> HoleAlleFuerFilter { get; set; }

    /// <summary>
    /// The server parameter
    /// </summary>
    protected ServerParameter _ServerParameter;

    /// <summary>
    /// The anzahl abfragen
    /// </summary>
    protected int _AnzahlAbfragen;

    /// <summary>
    /// The maximum anzahl abfragen
    /// </summary>
    protected int _MaxAnzahlAbfragen;

    /// <summary>
    /// The anzahl parameter
    /// </summary>
    protected int _AnzahlParameter;

    /// <summary>
    /// The maximum anzahl parameter
    /// </summary>
    protected int _MaxAnzahlParameter;

    /// <summary>
    /// The maximum anzahl versuche
    /// </summary>
    protected int _MaxAnzahlVersuche;

    /// <summary>
    /// The filterliste
    /// </summary>
    protected List<Filterkriterium> _Filterliste;

    /// <summary>
    /// The gesamt parameterliste
    /// </summary>
    protected List<IDataParameter> _GesamtParameterliste;

    /// <summary>
    /// The gesamt statement
    /// </summary>
    protected string _GesamtStatement;

    /// <summary>
    /// The statement
    /// </summary>
    protected string _Statement;

    /// <summary>
    /// The start statement
    /// </summary>
    protected string _StartStatement;

    /// <summary>
    /// The parameter statement
    /// </summary>
    protected string _ParameterStatement;

    /// <summary>
    /// Initialisiert das <see cref="DatenMapperListenVerarbeitung{T1}"/>.
    /// Hier wird auch IAbfragenAusfuehrer gesetzt! 
    /// </summary>
    /// <param name="serverParameter">Die Userbasierte Parameterliste vom Server</param>
    /// <param name="maxAnzahlAbfragen">Die maximale Anzahl an Abfragen.</param>
    /// <param name="maxAnzahlParameter">Maximale Anzahl an Parametern</param>
    /// <param name="maxAnzahlVersuche">Die maximale Anzahl an Ausführversuchen</param>
    /// <param name="statement">Das Statement - ohne Where-Bedingungen etc. (eigenständig sollen sie hinzugefügt werden - denn Parametername verändern sich)</param>
    public virtual void Initialisiere(ServerParameter serverParameter, int maxAnzahlAbfragen, int maxAnzahlParameter, int maxAnzahlVersuche, string statement)
    {
      // Abfrage must be set before calling this, because the list-processing statement comes from
      // it.
      _PruefeParameter(serverParameter, statement);

      if (Abfrage == null)
      {
        throw new ArgumentException(nameof(Abfrage));
      }

      this._ServerParameter = serverParameter;
      this._MaxAnzahlAbfragen = maxAnzahlAbfragen;
      this._MaxAnzahlParameter = maxAnzahlParameter;
      this._ParameterStatement = Abfrage.PasseStatementFuerListenverarbetungAn(statement);
      this._MaxAnzahlVersuche = maxAnzahlVersuche;
      _StartStatement = statement;
      this.AktuelleFehlermeldungen = new FehlerObjekt();

      // Resets the counters and lists; _StartStatement must already be assigned because _Statement
      // is copied from it.
      this._Initialisiere();
    }

    /// <summary>
    /// Durchläuft die einzelnen Filterkriterien.
    /// Führt am Ende nicht die notwendigen Abfragen durch.
    /// </summary>
    /// <param name="filter">Der zu berücksichtigende Filter, egal ob OR oder AND durchsucht wird.</param>
    public void Verarbeite(Filterkriterium filter)
    {
      if (_KeineDaten(filter))
      {
        return;
      }

      var neuerParameter = _ErmittleAnzahlFilter(filter);
      // When the new filter would exceed the parameter limit, the filters collected so far are
      // queried first. _Initialisiere would empty Liste, so the results are kept and restored.
      if (_AnzahlParameter + neuerParameter > _MaxAnzahlParameter)
      {
        this.FuehreAusstehendeAbfragenDurch();
        var bisherigeListe = Liste;
        this._Initialisiere();
        Liste = bisherigeListe;
      }

      _AnzahlParameter = _AnzahlParameter + neuerParameter;

      _Filterliste.Add( filter );
    }

    /// <summary>
    /// Führt die ausstehenden Abfragen durch.
    /// </summary>
    public void FuehreAusstehendeAbfragenDurch()
    {
      // The filters are not cleared afterwards; only a call from Verarbeite followed by
      // _Initialisiere resets them.
      if (string.IsNullOrWhiteSpace(_StartStatement) || !_Filterliste.Any())
      {
        return;
      }

      try
      {
        if (HoleAlleFuerFilter == null)
        {
          return;
        }

        var liste = HoleAlleFuerFilter(_ServerParameter, _Filterliste, _StartStatement);

        if (liste != null && liste.Any())
        {
          Liste.AddRange(liste);
        }
      }
      catch (Exception exp)
      {
        LogSchreiber.SchreibeException(exp, _ServerParameter.UserId, "IPOS");
        // Errors are collected instead of rethrown, so the caller must check
        // AktuelleFehlermeldungen.
        _ErweitereAktuelleFehlermeldungenUm("Fehler 1000:\r\n" + exp.Message);
      }
    }

    /// <summary>
    /// Kümmert sich um die Verarbeitung der Abfragen
    /// </summary>
    /// <param name="parameterliste">Die zu verarbeitenden Parameterlisten</param>
    public void Verarbeite( IDataParameter[] parameterliste )
    {
      if (_KeineDaten(parameterliste))
      {
        return;
      }

      // The overflow check runs before null entries are removed, so nulls still count towards the
      // limit.
      if (_AnzahlParameter + parameterliste.Length > _MaxAnzahlParameter)
      {
        this.FuehreAusstehendeAenderungenDurch();
      }

      parameterliste = (from dataParameter in parameterliste
        where dataParameter != null
        select dataParameter).ToArray();

      // Every parameter name gets the current query index as a suffix, both in the statement text
      // and in the parameter, so repeated statements in one batch do not clash. For example, @Id
      // in the third statement becomes @Id_2.
      var statement = parameterliste.Aggregate(this._Statement,
        (current, parameter) => this._ErweitereParameternamen(parameter, current));


      _GesamtParameterliste.AddRange(parameterliste);
      _GesamtStatement = _GesamtStatement + "\r\n" + statement;
      this._AnzahlAbfragen++;
      this._AnzahlParameter += parameterliste.Length;
      // After the first statement, later ones use the list-processing version of the statement.
      this._Statement = _ParameterStatement;

      // Sends the batch as soon as the query limit is reached; 0 or 1 would send after each
      // statement.
      if (this._AnzahlAbfragen >= this._MaxAnzahlAbfragen)
      {
        this.FuehreAusstehendeAenderungenDurch();
      }
    }

    
    private int _ErmittleAnzahlFilter(Filterkriterium filter)
    {
      var neuerParameter = 0;
      if (!string.IsNullOrWhiteSpace(filter.Tabellenfeld))
      {
        neuerParameter = 1;
      }

      if (filter.FilterListe != null && filter.FilterListe.Any())
      {
        // Counts one parameter per filter that has a table field, recursively through nested
        // filters; a group without a field of its own adds nothing.
        neuerParameter += filter.FilterListe.Sum(y => this._ErmittleAnzahlFilter(y));
      }

      return neuerParameter;
    }

    private bool _KeineDaten(Filterkriterium filter)
    {
      return filter == null;
    }

    private bool _KeineDaten(IEnumerable<IDataParameter> paramterliste)
    {
      return paramterliste == null || !paramterliste.Any();
    }

    /// <summary>
    /// Führt die ausstehenden Änderungen am Datenbankserver durch.
    /// Hier kann abgewogen werden, ob die Fehlermeldung für den User ausgegeben werden kann, kann aber auch im Log erfolgen.
    /// </summary>
    public void FuehreAusstehendeAenderungenDurch()
    {
      if (string.IsNullOrWhiteSpace(_GesamtStatement) || !_GesamtParameterliste.Any())
      {
        return;
      }

      try
      {
        this._FuehreAusstehendeAenderungenDurch(1);
        // Only resets after success; after a final failure the batch stays pending and will be
        // sent again with the next flush.
        this._Initialisiere();
      }
      catch (Exception exp)
      {
        LogSchreiber.SchreibeException(exp, _ServerParameter.UserId, "IPOS");
        this._ErweitereAktuelleFehlermeldungenUm("Fehler 1000:\r\n" + exp.Message);
      }
    }

    private void _FuehreAusstehendeAenderungenDurch(int versuch)
    {
      try
      {
        _FuehreStatementAus();
      }
      catch (Exception exp)
      {
        LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "Versuch "+ versuch + ": " + _GesamtStatement, _ServerParameter.UserId, "IPOS", exp);
        // The first call is attempt 1, so MaxAnzahlVersuche 3 means up to three runs in a row with
        // no delay; 0 or 1 means no retry.
        if (versuch < _MaxAnzahlVersuche)
        {
          _FuehreAusstehendeAenderungenDurch(++versuch);
        }
        else
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Diese Methode führt das AbfrageStatement im Batch zusammengestellt, durch.
    /// Beachte: Die eigentliche Verarbeitung ist zu überschreiben!
    /// </summary>
    protected virtual void _FuehreStatementAus()
    {
      this.Abfrage.FuehreStatementAus(this._ServerParameter, this._GesamtStatement, _GesamtParameterliste.ToArray());
    }

    /// <summary>
    /// Erstellt einen neuen Parameter und setzt den zu verarbeitenden Parameter um den hinteren Zusatz der aktuellen Position.
    /// </summary>
    /// <param name="parameter">Der parameter.</param>
    /// <param name="statement">The statement.</param>
    /// <returns>Das zu verändernde Statement.</returns>
    private string _ErweitereParameternamen(IDataParameter parameter, string statement)
    {
      var altername = parameter.ParameterName.Trim();
      // This uses the index before _AnzahlAbfragen is incremented, so the first statement gets
      // suffix _0.
      var neuername = string.Format("{0}_{1}", altername, _AnzahlAbfragen);

      parameter.ParameterName = neuername;

      // Replaces only the whole name: with @Id, the text @IdNr stays unchanged. The name is
      // inserted into the regex unescaped.
      var suchName = string.Format("@\\b{0}\\b", altername.Replace("@", "").Trim());
      return Regex.Replace(statement, suchName, neuername);
    }

    #region Private Methoden

    /// <summary>
    /// Prüft, ob alle Übergaben korrekt sind.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="statement">Definiert das Statement.</param>
    protected void _PruefeParameter(ServerParameter serverParameter, string statement)
    {
      if (serverParameter == null)
      {
        throw new ArgumentNullException(nameof(serverParameter));
      }

      if (string.IsNullOrWhiteSpace(statement))
      {
        throw new ArgumentNullException(nameof(statement));
      }
    }

    protected void _Initialisiere()
    {
      _AnzahlAbfragen = 0;
      _AnzahlParameter = 0;
      _GesamtStatement = string.Empty;
      _GesamtParameterliste = new List<IDataParameter>();
      _Filterliste = new List<Filterkriterium>();
      _Statement = _StartStatement;
      // Liste is replaced as well, so any results gathered so far are lost unless the caller keeps
      // a reference to them.
      Liste = new List<T1>();
    }

    /// <summary>
    /// Erweitert die aktuellen Fehlermeldungen um eine Meldung.
    /// </summary>
    /// <param name="fehlermeldung">The fehlermeldung.</param>
    private void _ErweitereAktuelleFehlermeldungenUm(string fehlermeldung)
    {
      if (AktuelleFehlermeldungen == null)
      {
        this.AktuelleFehlermeldungen = new FehlerObjekt();
      }

      this.AktuelleFehlermeldungen.Add(new Fehler()
      {
        Fehlermeldung = fehlermeldung
      });
    }
    #endregion
  }
}
