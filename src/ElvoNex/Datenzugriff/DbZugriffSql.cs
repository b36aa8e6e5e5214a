/*
 * Implements database access over SqlClient and keeps one cached SqlConnection per instance, which
 * is recreated when a call names a different server or database. When the requested server equals
 * Settings.DefaultDb, the connection string comes from the DefaultConnection appSetting. Otherwise
 * it is built for integrated security from the server parameter, with "Enlist=false" added when
 * NichtInTransaktionEinschliessen is set. Parameters bind by name, so the statement and the list
 * are used as given. Dates are clamped to a fixed range, and string values become VarChar
 * parameters.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using GlobaleDefinitionen;
using Implementationen;

namespace ElvoNex.Datenzugriff
    {
    public class DbZugriffSql : IDbZugriff, IDisposable
        {
        /// <summary>
        /// _ErzeugeCommand only ever raises a command's timeout. With SqlCommand's default of 30
        /// seconds and 1200 here, commands wait 20 minutes, and a configured value below 30 has no
        /// effect.
        /// </summary>
        private Int32 _CommandTimeoutInSekunden = 1200;
        /// <summary>
        /// Static, so the lock is shared by all instances and guards creation of the cached
        /// connection.
        /// </summary>
        private static readonly object _SqlConnectionLock = new object();
        private string _ConnectionString;
        private volatile SqlConnection _SqlConnection;
        private int _OffeneTransaktionen;
        /// <summary>
        /// Server and database of the cached connection, compared on each call to detect a switch.
        /// </summary>
        private String _DbServer;
        private String _DbName;

        public DateTime MinDateTime
            {
            get { return new DateTime(1900, 1, 1); }
            }

        public DateTime MaxDateTime
            {
            get { return new DateTime(2079, 6, 1); }
            }

        public Int32 MaxInsertStat
            {
            get { return 30; }
            }
        public Int32 MaxUpdateStat
            {
            get { return 30; }
            }
        public Int32 MaxParameter
            {
            get { return 2000; }
            }
        public Int32 MaxVersuche
            {
            get { return 1; }
            }
        public bool NichtInTransaktionEinschliessen { get; set; }

        /// <summary>
        /// Unlike the ODBC version, this keeps milliseconds and has no special case for byte
        /// arrays.
        /// </summary>
        public IDataParameter ErzeugeParameter(string parameterString, object parameterWert)
            {
            // ReSharper disable ExpressionIsAlwaysNull
            if (null == parameterWert)
            // ReSharper restore ExpressionIsAlwaysNull
                {
                parameterWert = DBNull.Value;
                }

            if (parameterWert is DateTime)
                {
                if ((DateTime) parameterWert <= MinDateTime)
                    {
                    parameterWert = DateTime.Now;
                    }

                if ((DateTime) parameterWert > MaxDateTime)
                    {
                    parameterWert = MaxDateTime;
                    }
                }

            // SqlParameter infers the database type from the value, including DBNull for null.
            var sqlDataParameter = new SqlParameter(parameterString, parameterWert);

            // Replaces the NVarChar that SqlParameter infers for a string with VarChar.
            if (parameterWert is string)
                {
                sqlDataParameter.SqlDbType = SqlDbType.VarChar;
                }

            return sqlDataParameter;
            }

        public IDataParameter ErzeugeStringParameter
            (
            string parameterString,
            object parameterWert,
            DbType dbType,
            Int32 size
            )
            {
            var param = (SqlParameter)ErzeugeParameter(parameterString, parameterWert);
            param.SqlDbType = _ConvertStringTypeToSqlDbType(dbType);

            // Eigenschaft Size setzen
            param.Size = size;

            return param;
            }

        private SqlDbType _ConvertStringTypeToSqlDbType(DbType dbType)
            {
            switch ( dbType )
                {
                case DbType.AnsiStringFixedLength:
                    return SqlDbType.Char;
                case DbType.StringFixedLength:
                    return SqlDbType.NChar;
                case DbType.String:
                    return SqlDbType.NVarChar;
                case DbType.AnsiString:
                    return SqlDbType.VarChar;
                default:
                    throw new ArgumentException
                        (
                        "Es können nur Zeichenfolgendatentypen konvertiert werden."
                        );
                }
            }

        /// <summary>
        /// SqlClient binds parameters by name, so the order does not matter and the array is
        /// returned unchanged.
        /// </summary>
        public IDataParameter[] SortiereParameterFuerStatement
            (string selectStatement, IDataParameter[] parameter)
            {
            return parameter;
            }

        public string StandardConnectionString
            {
            get;
            set;
            }

        public IDbConnection HoleConnection(ServerParameter serverParameter)
            {
            return _HoleSqlConnection(serverParameter);
            }

        /// <summary>
        /// Disposes the cached connection when the server or database differs. The new values are
        /// stored before the check for a missing connection, so the next connection is built for
        /// the requested database.
        /// </summary>
        private SqlConnection _HoleSqlConnection(ServerParameter serverParameter)
            {
            if (null != _SqlConnection)
                {
                if (_DbServer != serverParameter.DbServer
                    || _DbName != serverParameter.DbName)
                    {
                    LogSchreiber.SchreibeLogEintrag(LogLevel.Info,
                        "Neue Connection zu Server: " + serverParameter.DbServer +
                        " Datenbank: " + serverParameter.DbName,
                        serverParameter.UserId, "DbZugriff", null);
                    _SqlConnection.Dispose();
                    _SqlConnection = null;
                    }
                }

            _DbServer = serverParameter.DbServer;
            _DbName = serverParameter.DbName;

            if (null == _SqlConnection)
                {
                lock (_SqlConnectionLock)
                    {
                    if (null == _SqlConnection)
                        {
                        // The connection string is rebuilt only when a connection is actually
                        // created.
                        _ErstelleConnectionString(serverParameter);
                        _SqlConnection =
                            NichtInTransaktionEinschliessen
                                ? new SqlConnection(_ConnectionString + "; Enlist=false")
                                : new SqlConnection(_ConnectionString);
                        }
                    }
                }
            return _SqlConnection;
            }

        private void _ErstelleConnectionString(ServerParameter serverParameter)
            {

            // The default configuration is selected by comparing the server name with
            // Settings.DefaultDb.
            if (serverParameter.DbServer == Settings.DefaultDb)
                {
                _ConnectionString = _ErmittleDefaultConnection();
                }
            else
                {
                // Connections to any other server use integrated security with pooling turned off.
                _ConnectionString = string.Format(
                @"Data Source={0};initial catalog={1};Integrated Security=SSPI;Persist Security Info=False; Pooling=false",
                    serverParameter.DbServer,
                    serverParameter.DbName);
                }
            }

        private string _ErmittleDefaultConnection()
            {
            var connectionString = ConfigurationManager.AppSettings["DefaultConnection"];

            // A missing or blank setting makes _Logge throw, so this method returns only a
            // non-blank string.
            if (string.IsNullOrWhiteSpace(connectionString))
                {
                _Logge("Die Anwendungseinstellung \"DefaultConnection\" wurde nicht gefunden!");
                }
            return connectionString;
            }

        /// <summary>
        /// Logs a ConfigurationErrorsException and then throws it, so this method never returns
        /// normally.
        /// </summary>
        private void _Logge(string meldung)
            {
            var exception = new ConfigurationErrorsException(meldung);
            LogSchreiber.SchreibeException(exception, "System", "DatenbankServerErmittler");
            throw exception;
            }


        public IDbCommand HoleCommand(string selectCommand, IDbConnection connection)
            {
            // The as cast yields null for a connection that is not a SqlConnection.
            return _ErzeugeCommand(selectCommand, connection as SqlConnection);
            }

        public IDbCommand HoleCommand(ServerParameter serverParameter, String selectCommand)
            {
            return _ErzeugeCommand(selectCommand, _HoleSqlConnection(serverParameter));
            }

        public IDbCommand HoleCommand(ServerParameter serverParameter, String selectCommand
            , IDataParameter[] parameter)
            {
            // Only this overload rejects an empty or whitespace statement.
            if (string.IsNullOrWhiteSpace(selectCommand))
                {
                throw new Exception("Statement ist leer!");
                }

            var resultSelectCommand = _ErzeugeCommand(selectCommand, _HoleSqlConnection(serverParameter));

            if (parameter != null && parameter.Length > 0)
                {
                resultSelectCommand.Parameters.AddRange(parameter);
                }
            return resultSelectCommand;
            }

        private SqlCommand _ErzeugeCommand(string select, SqlConnection sqlConnection)
            {
            var sqlCommand = new SqlCommand(select, sqlConnection);
            if (_CommandTimeoutInSekunden > sqlCommand.CommandTimeout)
                {
                sqlCommand.CommandTimeout = _CommandTimeoutInSekunden;
                }

            return sqlCommand;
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

        public void SetzeCommandTimeout(Int32 commandTimeoutInSekunden)
            {
            // Affects only commands created afterwards, and only when the value exceeds the
            // command's default.
            _CommandTimeoutInSekunden = commandTimeoutInSekunden;
            }

        public string PasseStatementFuerListenverarbetungAn(string sqlStat)
            {
            return sqlStat;
            }

        /// <summary>
        /// Clearing the field makes the next _HoleSqlConnection call create a new connection.
        /// </summary>
        public void Dispose()
            {
            if (_SqlConnection == null)
                {
                return;                
                }
            
            _SqlConnection.Dispose();
            _SqlConnection = null;
            }
        }
    }
