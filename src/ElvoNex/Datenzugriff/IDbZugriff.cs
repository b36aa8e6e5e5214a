using System;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Der Zugriff auf eine Datenbank (SQL Server, MySQL oder ODBC).
    /// </summary>
    public interface IDbZugriff : IDisposable
    {
        /// <summary>
        /// Limits for batches of statements.
        /// </summary>
        int MaxInsertStat { get; }

        int MaxUpdateStat { get; }

        int MaxParameter { get; }

        int MaxVersuche { get; }

        /// <summary>
        /// Keeps the connection out of an ambient transaction.
        /// </summary>
        bool NichtInTransaktionEinschliessen { get; set; }

        bool IstInTransaktion { get; }

        IDataParameter ErzeugeParameter(string parameterString, object parameterWert);

        IDataParameter ErzeugeStringParameter(string parameterString, object parameterWert, DbType dbType, int size);

        IDataParameter[] SortiereParameterFuerStatement(string selectStatement, IDataParameter[] parameter);

        IDbCommand HoleCommand(ServerParameter serverParameter, string selectCommand, IDataParameter[] parameter);

        void TransaktionStartet();

        void TransaktionBeendet();

        string PasseStatementFuerListenverarbetungAn(string sqlStat);
    }
}
