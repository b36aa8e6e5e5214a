using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
  /// <summary>
  /// Runs SQL through the configured IDbZugriff and maps result columns onto properties of
  /// same-named types. It keeps per-reader state (_Tabellenspalten, _AuszuleseneSpalten), so one
  /// instance should serve one reader at a time.
  /// </summary>
  public class AbfragenAusfuehrer : IAbfragenAusfuehrer
  {
    #region Member

    protected IDbZugriff _DbZugriff;
    protected INCharFelder _NCharFelder;
    /// <summary>
    /// Column set of the reader most recently opened or mapped; IstDieSpalteEnthalten answers
    /// against this.
    /// </summary>
    private Tabellenspaltenliste _Tabellenspalten;
    /// <summary>
    /// Cached names of properties of T that also exist as columns; null or empty means they are
    /// recomputed on the next record.
    /// </summary>
    private List<string> _AuszuleseneSpalten;

    #endregion

    /// <summary>
    /// Maximale Anzahl an möglichen Inserts in einem Statement
    /// </summary>
    public int MaxInsertStat
    {
      get
      {
        if (_DbZugriff != null)
        {
          return _DbZugriff.MaxInsertStat;
        }

        // Without a database access object every limit reads as zero.
        return 0;
      }
    }

    /// <summary>
    /// Maximale Anzahl an möglichen Updates in einem Statement
    /// </summary>
    public int MaxUpdateStat
    {
      get
      {
        if (_DbZugriff != null)
        {
          return _DbZugriff.MaxUpdateStat;
        }

        return 0;
      }
    }

    /// <summary>
    /// Maximale Anzahl an Parameter je SQL-Statement
    /// </summary>
    public int MaxParameter
    {
      get
      {
        if (_DbZugriff != null)
        {
          return _DbZugriff.MaxParameter;
        }

        return 0;
      }
    }

    /// <summary>
    /// Maximale Anzahl, wie oft ein Versuch gestartet werden darf.
    /// </summary>
    public int MaxVersuche
    {
      get
      {
        if (_DbZugriff != null)
        {
          return _DbZugriff.MaxVersuche;
        }

        return 0;
      }
    }

    /// <summary>
    /// Initialisiert eine neue Intsanz der <see cref="AbfragenAusfuehrer"/>-Klasse.
    /// </summary>
    /// <param name="dbZugriff">The database zugriff.</param>
    public AbfragenAusfuehrer(IDbZugriff dbZugriff) : this(new NCharFelder())
    {
      _DbZugriff = dbZugriff;
    }

    /// <summary>
    /// Initialisiert eine neue Intsanz der <see cref="AbfragenAusfuehrer"/>-Klasse.
    /// </summary>
    public AbfragenAusfuehrer() : this(new NCharFelder())
    {
      // Without an argument the access object comes from DatenzugriffFabrik.
      this._DbZugriff = DatenzugriffFabrik.Erzeuge<IDbZugriff>();
    }

    /// <summary>
    /// Initialisiert eine neue Intsanz der <see cref="AbfragenAusfuehrer"/>-Klasse.
    /// </summary>
    /// <param name="nCharFelder">The n character felder.</param>
    public AbfragenAusfuehrer(INCharFelder nCharFelder)
    {
      _NCharFelder = nCharFelder;
    }

    /// <summary>
    /// Erzeugt die daten objekt aus.
    /// </summary>
    /// <typeparam name="T">Export-Modell</typeparam>
    /// <param name="reader">Der Reader (zB von SQL) mit den Daten aus der Datenbank</param>
    /// <returns>
    /// Das zurückgegebene Objekt mit den Feldern, die in beiden Objekte vorhanden sind.
    /// </returns>
    public virtual T ErzeugeDatenObjektAus<T>(IDataRecord reader)
    {
      // The column list is computed once and then reused for every later record until it is reset
      // to null.
      this._ErmittleAuszuleseneSpalten<T>(reader);
      return _ErstelleNeuesElementAusReader<T>(reader);
    }

    /// <summary>
    /// Erstellt den neuen Eintrag aus einem Reader.
    /// </summary>
    /// <typeparam name="T">Das Abbildungsobjekt</typeparam>
    /// <param name="reader">Das Dataobjekt (DataReader oder auch DataRow).</param>
    /// <returns>Das ausgelesene Daten-Objekt</returns>
    protected virtual T _ErstelleNeuesElementAusReader<T>(IDataRecord reader)
    {
      var element = (T)Activator.CreateInstance(typeof(T));
      // Only properties whose name matches a reader column are set; the others keep the values the
      // parameterless constructor gives them. T must have a public parameterless constructor for
      // Activator.CreateInstance.
      foreach (var property in element.GetType().GetProperties().Where(x => _AuszuleseneSpalten != null && _AuszuleseneSpalten.Contains(x.Name)))
      {
        // Fetches as object, so the value is assigned as read, with strings right-trimmed; a
        // property type that does not match the column type fails in SetValue.
        var value = ErmittleWert<object>(reader, property.Name);
        property.SetValue(element, value);
      }

      return element;
    }


    /// <summary>
    /// Führt ein Statement durch und gibt einen DataReader zurück.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="selectStatement">Sql befehl.</param>
    /// <param name="parameter">Parameters.</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>Den Reader mit den Ergebnissen/Daten</returns>
    public IDataReader ErstelleReader(ServerParameter serverParameter, string selectStatement
      , Dictionary<string, object> parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      return this.ErstelleReader(serverParameter, selectStatement, this.ErzeugeParameterAus(parameter), commandTyp);
    }

    /// <summary>
    /// Führt ein Statement durch und gibt einen DataReader zurück.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="selectStatement">Sql befehl.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>Den Reader mit den Ergebnissen/Daten</returns>
    /// <exception cref="System.Exception"></exception>
    public IDataReader ErstelleReader(ServerParameter serverParameter, string selectStatement
      , IDataParameter[] parameters, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      IDbCommand command = null;
      try
      {
        command = this._ErzeugeCommand(serverParameter, selectStatement, parameters, commandTyp);

        var reader = command.ExecuteReader(_ErmittleCommandBehavior());
        // A new reader replaces the known columns and clears the cached property list, so the next
        // mapping matches the new result shape.
        _Tabellenspalten = new Tabellenspaltenliste(reader);
        _AuszuleseneSpalten = null;
        return reader;
      }
      catch (Exception ex)
      {
        // The log entry contains the statement and every parameter value in plain text; the
        // connection opened for the command is closed and the exception is rethrown unchanged.
        LogSchreiber.SchreibeLogEintrag(LogLevel.Error, $"{selectStatement} {_ErstelleParameterliste(parameters)}", serverParameter.UserId, "IPOS", ex);
        if (command != null) _CloseConnection(command);
        throw;
      }
    }

    public string PasseStatementFuerListenverarbetungAn(string sqlStat)
    {
      return _DbZugriff.PasseStatementFuerListenverarbetungAn(sqlStat);
    }

    /// <summary>
    /// Inside a transaction the connection must stay open after the reader closes; outside one,
    /// closing the reader also closes the connection.
    /// </summary>
    private CommandBehavior _ErmittleCommandBehavior()
    {
      if (_DbZugriff.IstInTransaktion)
      {
        return CommandBehavior.KeyInfo;
      }

      return CommandBehavior.KeyInfo | CommandBehavior.CloseConnection;
    }

    /// <summary>
    /// Führt die angegebene SQL durch (Update, Delete, Merge, Insert)
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="statement">Das Statement, welches ausgeführt werden soll.</param>
    /// <param name="parameter">Die Parameter (Namensgebung beachten!)</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>Die Anzahl an Veränderungen</returns>
    public int FuehreStatementAus(ServerParameter serverParameter, string statement , IDataParameter[] parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      IDbCommand command = null;
      try
      {
        command = _ErzeugeCommand(serverParameter, statement, parameter, commandTyp);
        var result = command.ExecuteNonQuery();
        // The connection is only closed outside a transaction, after a successful run as well as
        // on an exception.
        this._CloseConnection(command);
        return result;
      }
      catch (Exception ex)
      {
        var paraListe = statement + _ErstelleParameterliste(parameter);
        LogSchreiber.SchreibeLogEintrag(LogLevel.Error, paraListe, serverParameter.UserId, "IPOS", ex);
        if (command != null) _CloseConnection(command);
        throw;
      }
    }

    /// <summary>
    /// Führt die angegebene SQL durch (Update, Delete, Merge, Insert)
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="statement">Das Statement, welches ausgeführt werden soll.</param>
    /// <param name="parameter">Die Parameter (Namensgebung beachten!)</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>Die Anzahl an Veränderungen</returns>
    public int FuehreStatementAus(ServerParameter serverParameter, string statement
      , Dictionary<string, Object> parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      return FuehreStatementAus(serverParameter, statement, ErzeugeParameterAus(parameter), commandTyp);
    }

    /// <summary>
    /// Ermittelt den ersten Wert aus der Abfrage.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="statement">Das SQL-Statement (zB select statement)</param>
    /// <param name="parameter">Die Parameter (Namensgebung beachten!)</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>
    /// Den ersten Wert aus der Abfrage
    /// </returns>
    /// <exception cref="System.Exception"></exception>
    public object ErmittleWertAusStatement(ServerParameter serverParameter, string statement
      , IDataParameter[] parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      IDbCommand dbCommand = null;
      try
      {
        dbCommand = _ErzeugeCommand(serverParameter, statement, parameter, commandTyp);
        var result = dbCommand.ExecuteScalar();
        _CloseConnection(dbCommand);

        return result;
      }
      catch (Exception ex)
      {
        LogSchreiber.SchreibeLogEintrag(LogLevel.Error, statement + _ErstelleParameterliste(parameter), serverParameter.UserId, "IPOS", ex);
        if (dbCommand != null) _CloseConnection(dbCommand);
        throw;
      }
    }

    private void _CloseConnection(IDbCommand command)
    {
      if (!_DbZugriff.IstInTransaktion && command.Connection.State == ConnectionState.Open)
      {
        command.Connection.Close();
      }
    }

    /// <summary>
    /// Ermittelt den ersten Wert aus der Abfrage.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="statement">Das SQL-Statement (zB select statement)</param>
    /// <param name="parameter">Die Parameter (Namensgebung beachten!)</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>
    /// Den ersten Wert aus der Abfrage
    /// </returns>
    public object ErmittleWertAusStatement(ServerParameter serverParameter, string statement
      , Dictionary<string, object> parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      return ErmittleWertAusStatement(serverParameter, statement, this.ErzeugeParameterAus(parameter)
        , commandTyp);
    }

    /// <summary>
    /// Ermittelt eine Liste an Daten (List) aus einem SELECT statement
    /// </summary>
    /// <typeparam name="T">Das Export-Modell</typeparam>
    /// <param name="statement">Das SQL-Statement (Select), welches zur Rückgabe der Daten führt</param>
    /// <param name="parameter">Die Parameter, die für das SQL Statment benötigt werden (wichtig: Die Namensgebung der Parameter muss eingehalten werden)</param>
    /// <param name="commandTyp">Type of the command. Meist nur Text oder StoreProcedure</param>
    /// <param name="limit">Die maximale Anzahl an zurückgegebenen Daten. Bei null wird alles zurückgeliefert</param>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <returns>
    /// Die Liste an Daten
    /// </returns>
    public List<T> ErmittleObjektAusStatement<T>(ServerParameter serverParameter, string statement
      , Dictionary<string, Object> parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text, int? limit = null)
    {
      return this.ErmittleObjektAusStatement<T>(serverParameter, statement, this.ErzeugeParameterAus(parameter)
        , commandTyp, limit);
    }

    /// <summary>
    /// Ermittelt eine Liste an Daten (List) aus einem SELECT statement
    /// </summary>
    /// <typeparam name="T">Muss/Sollte die Export-Klasse sein</typeparam>
    /// <param name="statement">Das SQL-Statement (Select), welches zur Rückgabe der Daten führt</param>
    /// <param name="parameter">Die Parameter, die für das SQL Statment benötigt werden (wichtig: Die Namensgebung der Parameter muss eingehalten werden)</param>
    /// <param name="commandTyp">Type of the command. Meist nur Text oder StoreProcedure</param>
    /// <param name="limit">Die maximale Anzahl an zurückgegebenen Daten. Bei null wird alles zurückgeliefert</param>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <returns>
    /// Die Liste an Daten
    /// </returns>
    public List<T> ErmittleObjektAusStatement<T>(ServerParameter serverParameter, string statement
      , IDataParameter[] parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text, int? limit = null)
    {
      var reader = ErstelleReader(serverParameter, statement, parameter, commandTyp);
      // Here the column list is always recomputed for T, replacing the one that ErstelleReader
      // cleared.
      this._ErmittleAuszuleseneSpalten<T>(reader);

      // When T has no property matching any column, an empty list comes back and the reader is
      // closed without reading rows.
      if (!_AuszuleseneSpalten.Any())
      {
        reader.Close();
        reader.Dispose();
        return new List<T>();
      }

      try
      {
        return LiesDatenInListeAus<T>(reader, limit);
      }
      catch (Exception ex)
      {
        // Mapping errors are logged and rethrown, so the caller never takes a partial result for
        // the whole.
        LogSchreiber.SchreibeException(ex, serverParameter.UserId, "IPOS");
        throw;
      }
      finally
      {
        reader.Close();
        reader.Dispose();

        // Cleared so a later mapping of a different type does not reuse this column list.
        _AuszuleseneSpalten = null;
      }
    }

    /// <summary>
    /// Liest die Daten aus und gibt sie in die zurück.
    /// </summary>
    /// <typeparam name="T">Das Export-Modell
    /// </typeparam>
    /// <param name="reader">Der Datareader, der aus SQL stammt</param>
    /// <param name="limit">Die maximale Anzahl an Daten, die in die Liste mappen sollen. Bei null wird alles zurückgegeben</param>
    /// <returns>
    /// Die Liste an Daten
    /// </returns>
    public virtual List<T> LiesDatenInListeAus<T>(IDataReader reader, int? limit = null)
    {
      var liste = new List<T>();

      var aktuellerEintrag = 0;
      while (reader.Read())
      {
        aktuellerEintrag++;
        // The counter is raised before the check, so limit 2 returns after reading the third row
        // and keeps two objects; limit 0 returns an empty list.
        if (limit.HasValue && aktuellerEintrag > limit)
        {
          return liste;
        }

        var objekt = ErzeugeDatenObjektAus<T>(reader);
        liste.Add(objekt);
      }

      return liste;
    }

    /// <summary>
    /// Ermittels the auszulesene spalten.
    /// </summary>
    /// <typeparam name="T">Datenübertragungsobjekt</typeparam>
    /// <param name="reader">The reader.</param>
    protected void _ErmittleAuszuleseneSpalten<T>(IDataReader reader)
    {
      _Tabellenspalten = new Tabellenspaltenliste(reader);
      _AuszuleseneSpalten = new List<string>();
      foreach (System.Reflection.PropertyInfo info in typeof(T).GetProperties())
      {
        var spaltenName = info.Name;
        if (this.IstDieSpalteEnthalten(spaltenName))
        {
          _AuszuleseneSpalten.Add(spaltenName);
        }
      }
    }

    /// <summary>
    /// Ermittels the auszulesene spalten.
    /// </summary>
    /// <typeparam name="T">Datenübertragungsobjekt</typeparam>
    /// <param name="reader">The reader.</param>
    protected void _ErmittleAuszuleseneSpalten<T>(IDataRecord reader)
    {
      // An empty cached list does not count as cached, so the columns are checked again on every
      // record.
      if (_AuszuleseneSpalten != null && _AuszuleseneSpalten.Any())
      {
        return;
      }

      _Tabellenspalten = new Tabellenspaltenliste(reader);
      _AuszuleseneSpalten = new List<string>();
      foreach (System.Reflection.PropertyInfo info in typeof(T).GetProperties())
      {
        var spaltenName = info.Name;
        if (this.IstDieSpalteEnthalten(spaltenName))
        {
          _AuszuleseneSpalten.Add(spaltenName);
        }
      }
    }

    /// <summary>
    /// Erzeugt den Parameter.
    /// Für SqlServer und MySql sehr einfach - hier stimmen die Standards überein.
    /// Für die Oracle-Schnittstelle soll die Eigenschaft NChar eigenständig gesetzt werden, da ein Parameter niemals NVarChar ist - sondern wird als VarChar gebildet. Der Inhalt besteht häufig aus Unicode-Zeichen.
    /// </summary>
    /// <param name="parameterString">Der Parametername (XXX)</param>
    /// <param name="parameterWert">Der Inhalt</param>
    /// <returns>
    /// Den Parameter als dbCommand
    /// </returns>
    public IDataParameter ErzeugeParameter(string parameterString, object parameterWert)
    {
      // MySql skips the NChar handling entirely.
      if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.MySql)
      {
        return _DbZugriff.ErzeugeParameter(parameterString, parameterWert);
      }
      
      if (parameterWert is string)
      {
        // Only strings whose parameter name _NCharFelder lists get DbType.String with an
        // explicit size; all other values use the provider's default parameter.
        if (!_NCharFelder.IstDerParameterEinNChar(parameterString))
        {
          return _DbZugriff.ErzeugeParameter(parameterString, parameterWert);
        }

        // The size equals the string length, e.g. "Müller" gives 6.
        return _DbZugriff.ErzeugeStringParameter(parameterString, parameterWert, DbType.String, ((string)parameterWert).Length);
      }

      return _DbZugriff.ErzeugeParameter(parameterString, parameterWert);
    }

    /// <summary>
    /// Erzeugt einen String-Parameter - und beachtet dabei die Groß- und Kleinschreibung des Parameters.
    /// Somit ist er schneller und verbraucht weniger Platz (für Indizes relevant)
    /// </summary>
    /// <param name="parameterString">Der Parameter-String</param>
    /// <param name="parameterWert">Der Wert</param>
    /// <param name="dbType">Die Datenbankart</param>
    /// <param name="size">Die Größenangabe</param>
    /// <returns></returns>
    public IDataParameter ErzeugeStringParameter(string parameterString, object parameterWert, DbType dbType, int size)
    {
      return _DbZugriff.ErzeugeStringParameter(parameterString, parameterWert, dbType, size);
    }

    /// <summary>
    /// Initialisiert das Objekt mit dem Datenbank-Zugriff
    /// </summary>
    /// <param name="dbZugriff">Der Datenbankzugriff</param>
    public void Initialisiere(IDbZugriff dbZugriff)
    {
      _DbZugriff = dbZugriff;
    }

    /// <summary>
    /// Erzeugt die Liste an Parameter aus den übergebenen Daten.
    /// </summary>
    /// <param name="parameter">Die Liste an Parameter, so dass der Parametername als Key dient und der entsprechende Inhalt als Value</param>
    /// <returns>
    /// Die ermittelte Parameterliste als IDataParameter-Array
    /// </returns>
    /// <example>Anwendung: <code> IDataParameter[] param = ErzeugeParameterAus(new List&lt;Dictionary&lt;string, object&lt;&gt;&gt; { new Dictionary&lt;string, object&gt; { { "@Test", "Test" } } });</code> </example>
    public IDataParameter[] ErzeugeParameterAus(Dictionary<string, object> parameter)
    {
      if (parameter == null)
      {
        // Null input gives null rather than an empty array, and the overloads above pass that null
        // on.
        return null;
      }

      IDataParameter[] result = new IDataParameter[parameter.Count];
      int i = 0;
      foreach (var dictionary in parameter)
      {
        if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.MySql)
        {
          // Under MySql a FilterWert is not unpacked; it is handed to ErzeugeParameter as the
          // value itself.
          result[i++] = ErzeugeParameter(dictionary.Key, dictionary.Value);
        }
        else if (dictionary.Value is FilterWert)
        {
          var filterWert = dictionary.Value as FilterWert;
          if (filterWert.NChar)
          {
            // FilterWert.Wert is cast to string, so a non-string Wert throws InvalidCastException
            // here; NChar chooses Unicode (String) or Ansi (AnsiString).
            result[i++] = ErzeugeStringParameter(dictionary.Key, filterWert.Wert, DbType.String, ((string)filterWert.Wert).Length);
          }
          else
          {
            result[i++] = ErzeugeStringParameter(dictionary.Key, filterWert.Wert, DbType.AnsiString, ((string)filterWert.Wert).Length);
          }
        }
        else
        {
          result[i++] = ErzeugeParameter(dictionary.Key, dictionary.Value);
        }
      }

      return result;
    }

    /// <summary>
    /// Erzeugt den notwendigen Command, der an den Datenbankserver gesendet wird.
    /// </summary>
    /// <param name="serverParameter">Parameter vom Server.</param>
    /// <param name="sqlBefehl">Das Statement</param>
    /// <param name="parameter">Die übergebenen Parameter - Achtung Namensgebung beachten!</param>
    /// <param name="commandTyp">Gibt an, wie ein Command ausgeführt werden soll.</param>
    /// <returns>Den Command</returns>
    private IDbCommand _ErzeugeCommand(ServerParameter serverParameter, string sqlBefehl
      , IDataParameter[] parameter, System.Data.CommandType commandTyp = System.Data.CommandType.Text)
    {
      // The parameters are reordered to match the statement before the command is built, for
      // providers that bind by position.
      parameter = this._SortiereParameterFuerStatement(sqlBefehl, parameter);

      var command = this._DbZugriff.HoleCommand(serverParameter, sqlBefehl, parameter);
      command.CommandType = commandTyp;
      _OeffneConnection(command);

      return command;
    }

    /// <summary>
    /// Öffnet die Datenbankverbindung
    /// </summary>
    /// <param name="command">Command mit der entsprechenden Verbindung zur DB</param>
    private static void _OeffneConnection(IDbCommand command)
    {
      // Only a Closed connection is opened; inside a transaction the connection may already be
      // open and is reused.
      if (command.Connection.State == ConnectionState.Closed)
      {
        command.Connection.Open();
      }
    }

    /// <summary>
    /// Gibt den entsprechenden Wert wieder - jedoch nur, wenn der entsprechende Datensatz auch in den Spalten ist.
    /// </summary>
    /// <typeparam name="T2">Der entsprechende Datentyp des Parameters</typeparam>
    /// <param name="datensatz">Der Datensatz (aus dem Datareader), welcher den Wert beinhaltet</param>
    /// <param name="feldname">Der zu durchsuchende Feldname (in der DB Tabellenname)</param>
    /// <returns>
    /// Gibt den Wert des Datensatzes in den jeweiligen Datentypen wieder
    /// </returns>
    /// <exception cref="System.Exception"></exception>
    public T2 ErmittleWert<T2>(IDataRecord datensatz, string feldname)
    {
      // With T2 being the value type rather than a model, this does not rebuild columns while a
      // cached list exists; otherwise it fills the cache from T2's properties.
      _ErmittleAuszuleseneSpalten<T2>(datensatz);
      // A column missing from the reader or a DBNull value both give default(T2), e.g. 0 for int
      // and null for object.
      if (!this.IstDieSpalteEnthalten(feldname) || datensatz[feldname] == DBNull.Value)
      {
        return default(T2);
      }

      try
      {
        return _ErmittleWert<T2>(datensatz, feldname);
      }
      catch (Exception exc)
      {
        LogSchreiber.SchreibeLogEintrag(LogLevel.Error, feldname + " ", "", "IPOS", exc);
        // The new exception carries only the field name as its message; the original is kept as
        // InnerException.
        throw new Exception(feldname, exc);
      }
    }

    private static T2 _ErmittleWert<T2>(IDataRecord datensatz, string feldname)
    {
      if (datensatz[feldname] is string)
      {
        // TrimEnd(null) removes trailing whitespace, such as padding from fixed-length CHAR
        // columns.
        object wert = ((string)datensatz[feldname]).TrimEnd(null);
        return (T2) wert;
      }

      // The bool check uses default(T2), so it only triggers for T2 = bool and not for bool? or
      // object; it accepts numeric 0/1 columns.
      if (default(T2) is bool)
      {
        object wert = Convert.ToBoolean(datensatz[feldname]);
        return (T2)wert;
      }

      // A direct unboxing cast: the column type must match T2 exactly, for example an Int16 column
      // read as int throws.
      return (T2) datensatz[feldname];
    }

    /// <summary>
    /// Prüft, ob dieser Spaltenname im DataReader enthalten ist.
    /// </summary>
    /// <param name="feldname">Feldname (in Datenbank Tabellenname)</param>
    /// <returns>
    /// TRUE wenn diese Spalte im Reader enthalten ist - andernfalls FALSE;
    /// </returns>
    public bool IstDieSpalteEnthalten(string feldname)
    {
      return _Tabellenspalten != null && _Tabellenspalten.IstDieSpalteEnthalten(feldname);
    }

    private string _ErstelleParameterliste(IList<IDataParameter> parameter)
    {
      if (parameter == null || !parameter.Any())
      {
        return string.Empty;
      }

      // Builds " @a = 1 @b = x" for logging; null values appear as an empty string.
      return parameter.Aggregate(string.Empty, (current, p) => current + " " + p.ParameterName + " = " + p.Value);
    }

    /// <summary>
    /// Sortiert die Parameter - so dass hinterher einige Datenbanksysteme nicht durcheinander kommen.
    /// </summary>
    /// <param name="selectStatement">Das SQL-Statement</param>
    /// <param name="parameter">Die übergebene Parameterliste</param>
    /// <returns>
    /// Die sortierte/geordnete Liste an Parametern
    /// </returns>
    internal IDataParameter[] _SortiereParameterFuerStatement(string selectStatement, IDataParameter[] parameter)
    {
      return _DbZugriff.SortiereParameterFuerStatement(selectStatement, parameter);
    }
  }
}
