/*
 * Implements IDbZugriff for MySQL. Each instance lazily creates one shared MySqlConnection and
 * builds MySqlCommands on it after running statements through StatementKorrekturenMySql,
 * optionally writing them to the debug log. The connection string comes from the constructor or
 * from the MySqlConnection app setting. Transaction nesting is a plain counter that
 * TransaktionStartet and TransaktionBeendet must keep paired. The Max… properties report fixed
 * limits to callers. Dispose releases the connection, and a later HoleConnection creates a new
 * one.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Threading;
using ElvoNex;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;
using MySql.Data.MySqlClient;

namespace ElvoNex.Datenzugriff
{
	public class DbZugriffMySql : IDbZugriff, IDisposable
	{
        /// <summary>
        /// The lock is static and so shared by all instances, while the connection it guards
        /// belongs to one instance.
        /// </summary>
        private static readonly object _SqlConnectionLock = new object();

        private readonly string _ConnectionString;
	    private readonly StatementKorrekturenMySql _StatementKorrekturen;
	    /// <summary>
	    /// volatile lets the double-checked creation in _HoleSqlConnection see a connection
	    /// published by another thread.
	    /// </summary>
	    private volatile MySqlConnection _SqlConnection;

	    private int _OffeneTransaktionen;
		private int _CommandTimeoutInSekunden;

		public DbZugriffMySql(string connectionString)
		{
			_StatementKorrekturen = new StatementKorrekturenMySql();
			_ConnectionString = connectionString;
		}

		public DbZugriffMySql()
		{
			_StatementKorrekturen = new StatementKorrekturenMySql();
			_ConnectionString = _ErstelleConnectionString();
		}

		public DateTime MinDateTime
		{
			get
			{
				return new DateTime(1900, 1, 1);
			}
		}

		public DateTime MaxDateTime
		{
			get
			{
				return new DateTime(2079, 6, 1);
			}
		}

		public int MaxInsertStat
		{
			get { return 40; }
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
			get { return 1; }
		}

        public bool NichtInTransaktionEinschliessen { get; set; }

		/// <summary>
		/// Null becomes DBNull.Value. Dates before MinDateTime are replaced by the current time,
		/// and dates after MaxDateTime are clamped to it, so 3000-01-01 becomes 2079-06-01.
		/// </summary>
		public IDataParameter ErzeugeParameter(string parameterString, object parameterWert)
		{
		    if (parameterWert == null)
		    {
		        parameterWert = DBNull.Value;
		    }
			if (parameterWert is DateTime)
			{
				if ((DateTime)parameterWert < MinDateTime)
				{
					parameterWert = DateTime.Now;
				}
				if ((DateTime)parameterWert > MaxDateTime)
				{
					parameterWert = MaxDateTime;
				}
			}
			return new MySqlParameter(parameterString, parameterWert);
		}

		/// <summary>
		/// dbType and size are ignored, so the result equals that of ErzeugeParameter.
		/// </summary>
		public IDataParameter ErzeugeStringParameter(string parameterString, object parameterWert, DbType dbType, int size)
		{
			return ErzeugeParameter(parameterString, parameterWert);
		}

		/// <summary>
		/// Returns the array as given; the parameter order is not changed.
		/// </summary>
		public IDataParameter[] SortiereParameterFuerStatement(string selectStatement, IDataParameter[] parameter)
		{
			return parameter;
		}

        public string StandardConnectionString { get; set; }

		/// <summary>
		/// serverParameter is ignored, and every call returns the instance's single connection.
		/// </summary>
		public IDbConnection HoleConnection(ServerParameter serverParameter)
		{
			return _HoleSqlConnection();
		}

		/// <summary>
		/// The second null check inside the lock keeps two threads from both creating a connection.
		/// NichtInTransaktionEinschliessen is read only here, so changing it after the first call
		/// does not affect the existing connection. AutoEnlist=False stops the MySQL driver from
		/// enlisting in an ambient transaction.
		/// </summary>
		private MySqlConnection _HoleSqlConnection()
		{
            if (_SqlConnection == null)
            {
                Monitor.Enter(_SqlConnectionLock);
                try
                {
                    if (_SqlConnection == null)
                    {
                        _SqlConnection = NichtInTransaktionEinschliessen ? new MySqlConnection(_ConnectionString + "; AutoEnlist=False") : new MySqlConnection(_ConnectionString);
                    }
                }
                finally
                {
                    Monitor.Exit(_SqlConnectionLock);
                }
            }
			return _SqlConnection;
        }

		/// <summary>
		/// ConfigurationManager.AppSettings returns null when the MySqlConnection entry is missing.
		/// </summary>
		private static string _ErstelleConnectionString()
		{
			return ConfigurationManager.AppSettings["MySqlConnection"];
		}

		public IDbCommand HoleCommand(ServerParameter serverParameter, string selectCommand)
		{
            // The statement is logged as given, before the corrections are applied.
            if (_Statementloggen(selectCommand))
			{
				LogSchreiber.SchreibeLogEintrag(LogLevel.Debug, selectCommand, "", "");
			}

			return _ErzeugeCommand(_StatementKorrekturen.Korrigiere(selectCommand), _HoleSqlConnection());
		}

		public IDbCommand HoleCommand(string selectCommand, IDbConnection connection)
		{
            if (_Statementloggen(selectCommand))
			{
				LogSchreiber.SchreibeLogEintrag(LogLevel.Debug, selectCommand, "", "IPOS");
			}
			// A connection that is not a MySqlConnection becomes null here, which gives a command
			// without a connection.
			return _ErzeugeCommand(_StatementKorrekturen.Korrigiere(selectCommand), connection as MySqlConnection);
		}

		public IDbCommand HoleCommand(ServerParameter serverParameter, string selectCommand, IDataParameter[] parameter)
		{
            if (_Statementloggen(selectCommand))
			{
				// Unlike the other overloads, the log line appends each parameter name and value.
				LogSchreiber.SchreibeLogEintrag(LogLevel.Debug, selectCommand + " " + _ErstelleParameterliste(parameter), "", "IPOS");
			}

			var command = _ErzeugeCommand(selectCommand, _HoleSqlConnection());
			if (parameter != null && parameter.Length > 0)
			{
				command.Parameters.AddRange(parameter);
			}
			return command;
		}

		/// <summary>
		/// The timeout is only ever raised. A configured value at or below the command's default
		/// leaves the default in place, including 0 when SetzeCommandTimeout was never called.
		/// </summary>
		private MySqlCommand _ErzeugeCommand(string selectCommand, MySqlConnection connection)
		{
		    var command = new MySqlCommand(_StatementKorrekturen.Korrigiere(selectCommand), connection);
			if (_CommandTimeoutInSekunden > command.CommandTimeout)
			{
				command.CommandTimeout = _CommandTimeoutInSekunden;
			}
			return command;
		}

		public void SetzeCommandTimeout(int commandTimeoutInSekunden)
		{
			_CommandTimeoutInSekunden = commandTimeoutInSekunden;
		}

		/// <summary>
		/// Calls must be paired, and the counter is not synchronised. An extra TransaktionBeendet
		/// drives it below zero, so IstInTransaktion stays false until enough starts make it
		/// positive again.
		/// </summary>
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

		public string PasseStatementFuerListenverarbetungAn(string sqlStat)
		{
			if (sqlStat.IndexOf("INSERT ", StringComparison.CurrentCultureIgnoreCase) == -1)
			{
				return sqlStat;
			}
			var valuesPos = sqlStat.IndexOf("VALUES (", StringComparison.CurrentCultureIgnoreCase);
			var umformuliert = sqlStat.Substring(valuesPos);
			// The keyword is found in any letter case, so it is replaced by its position.
			umformuliert = "," + umformuliert.Substring("VALUES".Length);
			return umformuliert;
		}

		/// <summary>
		/// Setting the field to null lets a later HoleConnection create a fresh connection.
		/// </summary>
		public void Dispose()
		{
			if (_SqlConnection == null) return;
			_SqlConnection.Dispose();
			_SqlConnection = null;
		}

		private string _ErstelleParameterliste(IDataParameter[] parameter)
		{
			if (parameter == null || parameter.Length == 0) return String.Empty;
			return parameter.Aggregate(String.Empty, (current, p) => current + " " + p.ParameterName + " = " + p.Value);
		}

        /// <summary>
        /// Logs only when MySQL logging is on and the upper-cased statement contains neither ILOG_
        /// nor INSERT.
        /// </summary>
        private static bool _Statementloggen(string selectCommand)
        {
            return LogSchreiber.MySqlLoggingAktiviert && !selectCommand.ToUpper().Contains("ILOG_") && !selectCommand.ToUpper().Contains("INSERT");
        }
	}
}
