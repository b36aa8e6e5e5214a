using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
  /// <summary>
  /// Variant that sends each batch wrapped between SqlKeyOpen and SqlKeyClose.
  /// </summary>
  public class DatenEncMapperListenVerarbeitung<T1> : DatenMapperListenVerarbeitung<T1>, IDatenEncMapperListenVerarbeitung<T1>
    where T1 : class, IAbbildung
  {
    /// <summary>
    /// Gets or sets the SQL key open.
    /// </summary>
    /// <value>
    /// The SQL key open.
    /// </value>
    public string SqlKeyOpen { get; set; }

    /// <summary>
    /// Gets or sets the SQL key close.
    /// </summary>
    /// <value>
    /// The SQL key close.
    /// </value>
    public string SqlKeyClose { get; set; }

    protected override void _FuehreStatementAus()
    {
      base.Abfrage.FuehreStatementAus(_ServerParameter, this._PasseStatementAn(_GesamtStatement), _GesamtParameterliste.ToArray());
    }

    /// <summary>
    /// Passt das Statement an und erweitert um die einführenden Code-Stellen.
    /// Bei SQL wird das Statement näher beschrieben.
    /// Ziel ist es hier, dass Statements zu verschlüsseln.
    /// </summary>
    /// <param name="statement">Begrifflichkeiten klären.</param>
    /// <returns>
    /// Statement mit den einzufügenden Informationen
    /// </returns>
    /// <example><code>SqlKeyOpen = "SESSION = BEGIN the_Key:='HUND'; END; } {" und SqlKeyClose = "{ BEGIN the_Key:='HUND2'; END; SESSION = END;}"</code></example>
    protected string _PasseStatementAn(string statement)
    {
      // Null keys become empty strings; the batch always gets a "; " before the closing part.
      return SqlKeyOpen + " " + statement + "; " + SqlKeyClose;
    }
  }
}
