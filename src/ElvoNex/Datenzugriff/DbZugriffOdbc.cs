/*
 * Implements database access over ODBC through the data source name WinWa. Server, database and
 * credentials are taken from appSettings when all four keys are set. Parameters get an ODBC type
 * chosen from the CLR type of their value, and dates are clamped to a fixed range and cut to whole
 * seconds. Because ODBC binds by position, HoleCommand rewrites each named parameter in the
 * statement to "?" and reorders, copies and renames the parameter list to match. Each command is
 * given a new OdbcConnection of its own. A counter records the TransaktionStartet and
 * TransaktionBeendet calls.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using GlobaleDefinitionen.Extensions;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
    {
    public class DbZugriffOdbc : IDbZugriff, IDisposable
        {
        /// <summary>
        /// The lock is static, so it is shared by all instances and guards the lazy creation of
        /// _DbConnection.
        /// </summary>
        private static readonly object _DbConnectionLock = new object();
        /// <summary>
        /// This is only the starting value. The constructor replaces it with
        /// _ErstelleConnectionString, which hands this same value back when the config keys are
        /// missing.
        /// </summary>
        private string _ConnectionString = "DSN=WinWa;";
        private volatile IDbConnection _DbConnection;        
        /// <summary>
        /// Number of TransaktionStartet calls minus TransaktionBeendet calls.
        /// </summary>
        private int _OffeneTransaktionen;
        public DateTime MinDateTime
            {
            // ErzeugeParameter replaces any date on or before this one with the current time.
            get { return new DateTime(1900, 1, 1); }
            }

        public DateTime MaxDateTime
            {
            // ErzeugeParameter replaces later dates with this value.
            get { return new DateTime(2079, 6, 1); }
            }
        /// <summary>
        /// These limits are constants. The SQL Server access class uses 30, 30, 2000 and 1 instead.
        /// </summary>
        public int MaxInsertStat
            {
            get { return 1; }
            }
        public int MaxUpdateStat
            {
            get { return 1; }
            }
        public int MaxParameter
            {
            get { return 100; }
            }
        public int MaxVersuche
            {
            get { return 3; }
            }
	    public bool NichtInTransaktionEinschliessen { get; set; }

        public DbZugriffOdbc()
            {
            _ConnectionString = _ErstelleConnectionString();
            }

        /// <summary>
        /// Turns null into DBNull, picks the ODBC type from the value, sends a single-byte array
        /// holding 255 as DBNull, and clamps and truncates dates.
        /// </summary>
        public IDataParameter ErzeugeParameter(string parameterString, object parameterWert)
            {
            // ReSharper disable ExpressionIsAlwaysNull
            if (null == parameterWert)
            // ReSharper restore ExpressionIsAlwaysNull
                {
                parameterWert = DBNull.Value;
                }

            // The type is taken after null has become DBNull, so a null value ends up as VarChar
            // through the default branch of _TranslateType. A one-byte {255} array is typed
            // VarBinary here before its value is replaced below.
            var type = _TranslateType(parameterWert.GetType());

            if (_IstEsEinLeeresByteArray(parameterWert))
                {
                parameterWert = DBNull.Value;
                }

            if (parameterWert is DateTime)
                {
                // The replacement is the current time, not the minimum. For example,
                // default(DateTime), which is 0001-01-01, is sent as the current time.
                if ((DateTime) parameterWert <= MinDateTime)
                    {
                    parameterWert = DateTime.Now;
                    }

                if ((DateTime) parameterWert > MaxDateTime)
                    {
                    parameterWert = MaxDateTime;
                    }

                var dateTimeParameter = (DateTime) parameterWert;
                // Removes the millisecond part: a time of 12:30:05.250 becomes 12:30:05.000.
                parameterWert = dateTimeParameter.AddMilliseconds(dateTimeParameter.Millisecond*-1);
                }

            return new OdbcParameter(parameterString, type)
                {
                Value = parameterWert
                };
            }

        /// <summary>
        /// True only for a byte array of exactly one element whose value is 255.
        /// </summary>
        private static Boolean _IstEsEinLeeresByteArray(object parameterWert)
            {
            return parameterWert.GetType() == typeof(Byte[])
                && ((Byte[])parameterWert).Length == 1
                && ((Byte [])parameterWert)[0] == 255;
            }

        /// <summary>
        /// Replaces the type inferred from the value with the string type given by dbType and sets
        /// Size. A dbType that is not one of the four string types throws ArgumentException.
        /// </summary>
        public IDataParameter ErzeugeStringParameter( string parameterString, object parameterWert, DbType dbType, Int32 size )
            {
            var param = (OdbcParameter)ErzeugeParameter( parameterString, parameterWert );
            param.OdbcType = _ConvertStringTypeToOdbcType(dbType);
            param.Size = size;
            return param;
            }

        private OdbcType _ConvertStringTypeToOdbcType( DbType dbType )
            {
            switch (dbType)
                {
                case DbType.AnsiStringFixedLength:
                    return OdbcType.Char;
                case DbType.StringFixedLength:
                    return OdbcType.NChar;
                case DbType.String:
                    return OdbcType.NVarChar;
                case DbType.AnsiString:
                    return OdbcType.VarChar;
                    default:
                    throw new ArgumentException("Es können nur Zeichenfolgendatentypen konvertiert werden.");
                }
            }

        /// <summary>
        /// Returns the parameters in the order in which ErmittleSqlParameter finds their names in
        /// the statement. A name with no matching parameter throws InvalidDataException, null
        /// entries are skipped, and parameters the statement does not name are dropped.
        /// </summary>
        public IDataParameter[ ] SortiereParameterFuerStatement(string selectStatement, IDataParameter[] parameter)
            {
            IList<String> parameterNamen = selectStatement.ErmittleSqlParameter();
            var sortierteParameter = new List<IDataParameter>();

            foreach (var name in parameterNamen)
                {
                var currentParameter = Array.Find(parameter, x => x != null && x.ParameterName.Equals(name));

                if (currentParameter == null)
                    {
                    throw new InvalidDataException();
                    }

                // A name that occurs more than once in the statement is added only once.
                if (!sortierteParameter.Contains(x => x.ParameterName.Equals(name)))
                    {
                    sortierteParameter.Add(currentParameter);
                    }
                }

            return sortierteParameter.ToArray();
            }

        /// <summary>
        /// The server parameter is ignored, so every connection uses the instance's connection
        /// string.
        /// </summary>
        public IDbConnection HoleConnection(ServerParameter serverParameter)
            {
            return _HoleSqlConnection();
            }

        /// <summary>
        /// Rebuilds the connection string when it is empty and creates _DbConnection lazily with a
        /// double-checked lock. It still returns a new OdbcConnection on every call; that
        /// connection is not stored, so disposing it is up to whoever uses it.
        /// </summary>
        private OdbcConnection _HoleSqlConnection()
            {
            if (string.IsNullOrEmpty(_ConnectionString))
                {
                _ConnectionString = _ErstelleConnectionString();
                }

            if (null == _DbConnection)
                {
                lock (_DbConnectionLock)
                    {
                    if (null == _DbConnection)
                        {
                        _DbConnection = new OdbcConnection(_ConnectionString);
                        }
                    }
                }

            return new OdbcConnection(_ConnectionString);
            }

        public IDbCommand HoleCommand(string selectCommand, IDbConnection connection)
            {
            // The as cast yields null for a connection that is not an OdbcConnection, which gives
            // a command without a connection.
            return new OdbcCommand(selectCommand, connection as OdbcConnection);
            }

        public IDbCommand HoleCommand(ServerParameter serverParameter, String selectCommand)
            {
            return new OdbcCommand(selectCommand, _HoleSqlConnection());
            }

        public IDbCommand HoleCommand(ServerParameter serverParameter, String selectCommand, IDataParameter[] parameter)
            {
            if (parameter != null && parameter.Length > 0)
                {
                // ODBC binds parameters by position, so each name in the statement becomes "?" and
                // the parameters are put in the order they occur and renamed to p1, p2 and so on.
                _PasseParameterlisteUndStatementAn(ref selectCommand, ref parameter);
                }
            var resultSelectCommand = new OdbcCommand(selectCommand, _HoleSqlConnection());

            if (parameter != null && parameter.Length > 0)
                {
                resultSelectCommand.Parameters.AddRange(parameter);
                }
            return resultSelectCommand;
            }

        /// <summary>
        /// The positions must be worked out before any renaming, because the search uses the
        /// original parameter names.
        /// </summary>
        private void _PasseParameterlisteUndStatementAn(ref string selectCommand, ref IDataParameter[] parameter)
            {
            var parameterPositionen = ErzeugeSortierteListeDerParameter(parameter, selectCommand);
            selectCommand = _BenenneParameterInStatementUndParameterlisteUm(ref parameter, selectCommand, parameterPositionen);
            }

        private string _BenenneParameterInStatementUndParameterlisteUm(ref IDataParameter[] parameter, string selectCommand, SortedDictionary<int, int> parameterPositionen)
            {
            var parameterIndex = 1;
            var geordneteParameter = new List<IDataParameter>();
            foreach (var parameterReihenfolge in parameterPositionen)
                {
                // Each occurrence, in the statement's order, becomes "?" and gets its own
                // parameter: a name used again binds a copy. Parameters the statement does not
                // name are left out.
                var aktuellerParameter = parameter[parameterReihenfolge.Value];
                selectCommand = ReplaceFirst(selectCommand, aktuellerParameter.ParameterName, "?");
                geordneteParameter.Add(geordneteParameter.Contains(aktuellerParameter) ? (IDataParameter)((ICloneable)aktuellerParameter).Clone() : aktuellerParameter);
                }
            // Renaming comes after all replacements, because ReplaceFirst searches for the
            // original names.
            foreach (var geordneterParameter in geordneteParameter)
                {
                geordneterParameter.ParameterName = "p" + (parameterIndex++);
                }
            parameter = geordneteParameter.ToArray();
            return selectCommand;
            }

        public string ReplaceFirst(string text, string search, string replace)
            {
            int pos = text.IndexOf(search);

            if (pos < 0)
                {
                return text;
                }

            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
            }

        /// <summary>
        /// Maps the character position of each occurrence to the parameter's index in the array.
        /// The SortedDictionary keeps the keys in ascending order, so enumerating it follows the
        /// statement from left to right.
        /// </summary>
        private SortedDictionary<int, int> ErzeugeSortierteListeDerParameter(IDataParameter[] parameter, string selectCommand)
            {
            var parameterPositionen = new SortedDictionary<int, int>();
            for (int parameterIndex = 0; parameterIndex < parameter.Length; parameterIndex++)
                {
                var aktuellerParameter = parameter[parameterIndex];
                // Every occurrence of the whole name counts, so @a does not match inside @ab.
                foreach (Match treffer in Regex.Matches(selectCommand, Regex.Escape(aktuellerParameter.ParameterName) + @"(?!\w)"))
                    {
                    // For example, in "x=@a", @a matches at index 2.
                    var position = treffer.Index;

                    // A match at position 0 is ignored, since a statement does not begin with a
                    // parameter.
                    if (position > 0)
                        {
                        // The same name twice in the parameter list cannot be told apart.
                        if (parameterPositionen.ContainsKey(position))
                            {
                            throw new InvalidDataException(string.Format("Feldname '{0}' schon in Parameterliste vorhanden.", aktuellerParameter.ParameterName));
                            }
                        parameterPositionen.Add(position, parameterIndex);
                        }
                    }
                }
            return parameterPositionen;
            }

        /// <summary>
        /// The value is not stored, so commands created here keep the driver's default timeout.
        /// </summary>
        public void SetzeCommandTimeout(Int32 commandTimeoutInSekunden)
            {
            }

        public String StandardConnectionString
            {
            get { return _ConnectionString; }
            // Affects only connections created afterwards. A null or empty value makes
            // _HoleSqlConnection rebuild the string from the configuration.
            set { _ConnectionString = value; }
            }

        /// <summary>
        /// Uses the configuration when all four keys are set, and otherwise returns the current
        /// value of _ConnectionString.
        /// </summary>
        private String _ErstelleConnectionString()
            {
            if (_IstEineConfigDateiVorhanden())
                {
                return _ErmittleConnectionStringAusConfigDatei();
                }

            return _GibDenStandardConnectionStringZurueck();
            }

        /// <summary>
        /// All four keys must be non-empty, even when VertrauteVerbindung makes the user name and
        /// password irrelevant.
        /// </summary>
        private Boolean _IstEineConfigDateiVorhanden()
            {
            return
                !string.IsNullOrEmpty(ConfigurationManager.AppSettings["DataSource"]) &&
                !string.IsNullOrEmpty(ConfigurationManager.AppSettings["InitialCatalog"]) &&
                !string.IsNullOrEmpty(ConfigurationManager.AppSettings["UserName"]) &&
                !string.IsNullOrEmpty(ConfigurationManager.AppSettings["Password"]);
            }

        private String _GibDenStandardConnectionStringZurueck()
            {
            return _ConnectionString;
            }

        /// <summary>
        /// Both forms turn pooling off. With integrated security the user name and password are not
        /// put into the string.
        /// </summary>
        private static String _ErmittleConnectionStringAusConfigDatei()
            {
            string connectionString;
            if (_VertrauteVerbindungNutzen())
                {
                connectionString = string.Format("DSN=WinWa;Server={0};Database={1};Integrated Security=SSPI;Pooling=false",
                    ConfigurationManager.AppSettings["DataSource"],
                    ConfigurationManager.AppSettings["InitialCatalog"]);
                }
            else
                {
                connectionString = string.Format("DSN=WinWa;Server={0};Database={1};Uid={2};Pwd={3};Pooling=false",
                    ConfigurationManager.AppSettings["DataSource"],
                    ConfigurationManager.AppSettings["InitialCatalog"],
                    ConfigurationManager.AppSettings["UserName"],
                    ConfigurationManager.AppSettings["Password"]);
                }
            return connectionString;
            }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "True" or "JA" selects the user and
        /// password form.
        /// </summary>
        private static Boolean _VertrauteVerbindungNutzen()
            {
            var appSetting = ConfigurationManager.AppSettings["VertrauteVerbindung"];
            return "true" == appSetting || "ja" == appSetting;
            }

        /// <summary>
        /// Matches on the full type name. Any type not listed, such as string, DBNull or Guid,
        /// becomes VarChar.
        /// </summary>
        private OdbcType _TranslateType(Type columnType)
            {
            switch (columnType.UnderlyingSystemType.ToString())
                {
                case "System.Boolean":
                    return OdbcType.Bit;
                case "System.Byte[]":
                    return OdbcType.VarBinary;
                case "System.Byte":
                    return OdbcType.TinyInt;
                case "System.Char":
                    return OdbcType.Char;
                case "System.DateTime":
                    return OdbcType.DateTime;
                case "System.Decimal":
                    return OdbcType.Decimal;
                case "System.Double":
                    return OdbcType.Double;
                case "System.Int16":
                    return OdbcType.SmallInt;
                case "System.Int32":
                    return OdbcType.Int;
                case "System.Int64":
                    return OdbcType.BigInt;
                case "System.SByte":
                    return OdbcType.TinyInt;
                case "System.Single":
                    return OdbcType.Real;
                case "System.UInt16":
                    return OdbcType.SmallInt;
                case "System.UInt32":
                    return OdbcType.Int;
                case "System.UInt64":
                    return OdbcType.BigInt;
                default:
                    return OdbcType.VarChar;
                }
            }

        public void TransaktionStartet()
            {
            _OffeneTransaktionen++;
            }

        public void TransaktionBeendet()
            {
            _OffeneTransaktionen--;
            }

        public bool IstInTransaktion
            {
            get { return _OffeneTransaktionen > 0; }
            }

        /// <summary>
        /// Returns the statement unchanged.
        /// </summary>
        public string PasseStatementFuerListenverarbetungAn(string sqlStat)
            {
            return sqlStat;
            }

        /// <summary>
        /// Releases only _DbConnection; connections handed out by _HoleSqlConnection are not
        /// touched.
        /// </summary>
        public void Dispose()
            {
            if (_DbConnection == null)
                {
                return;
                }

            _DbConnection.Dispose();
            _DbConnection = null;
            }
        }
    }
