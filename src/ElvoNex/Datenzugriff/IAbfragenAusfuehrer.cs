using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Diese Schnittstelle ermöglicht die Ausführung von SQL-Statements mit Parametern gegen die Datenbank.
    /// </summary>
    public interface IAbfragenAusfuehrer
    {
        /// <summary>
        /// Creates a parameter for the current provider.
        /// </summary>
        IDataParameter ErzeugeParameter(string parameterString, object parameterWert);

        /// <summary>
        /// Fixes type and size, needed where length or type matter.
        /// </summary>
        IDataParameter ErzeugeStringParameter(string parameterString, object parameterWert, DbType dbType, int size);

        IDataReader ErstelleReader(ServerParameter serverParameter, string selectStatement, IDataParameter[] parameters,
            CommandType commandTyp = CommandType.Text);

        IDataReader ErstelleReader(ServerParameter serverParameter, string selectStatement, Dictionary<string, object> parameter, CommandType commandTyp = CommandType.Text);

        /// <summary> Führt ein Statement mit Parametern aus.</summary>
        /// <param name="serverParameter">Serverparameter</param>
        /// <param name="statement">SQL-Statement</param>
        /// <param name="parameter">
        ///     Parameter die zur Ausführung benötigt werden.
        /// </param>
        int FuehreStatementAus(ServerParameter serverParameter, string statement, IDataParameter[] parameter, CommandType commandTyp = CommandType.Text);

        int FuehreStatementAus(ServerParameter serverParameter, string statement, Dictionary<string, object> parameter, CommandType commandTyp = CommandType.Text);

        /// <summary> Ruft einen skalaren Wert eines Statements.</summary>
        /// <param name="serverParameter">Serverparameter</param>
        /// <param name="statement">SQL-Statement</param>
        /// <param name="erzeugeParameter">
        ///     Parameter die zur Ausführung benötigt werden.
        /// </param>
        /// <returns> Der skalare Wert. </returns>
        object ErmittleWertAusStatement(ServerParameter serverParameter, string statement, IDataParameter[] erzeugeParameter, CommandType commandTyp = CommandType.Text);

        object ErmittleWertAusStatement(ServerParameter serverParameter, string statement, Dictionary<string, object> parameter, CommandType commandTyp = CommandType.Text);

        /// <summary>
        /// limit caps the number of rows; null means no cap.
        /// </summary>
        List<T> ErmittleObjektAusStatement<T>(ServerParameter serverParameter, string statement, Dictionary<string, object> parameter, CommandType commandTyp = CommandType.Text,
            int? limit = null);

        /// <summary> Ermittelt eine Liste typisierter Objekte aus einem Statement.</summary>
        /// <param name="serverParameter">Serverparameter</param>
        /// <param name="statement">SQL-Statement</param>
        /// <param name="erzeugeParameter">
        ///     Parameter die zur Ausführung benötigt werden.
        /// </param>
        /// <returns> typisierte Rückgabe. </returns>
        List<T> ErmittleObjektAusStatement<T>(ServerParameter serverParameter, string statement, IDataParameter[] erzeugeParameter, CommandType commandTyp = CommandType.Text,
            int? limit = null);

        /// <summary>
        ///     Erstellt für einen DB-Reader einen gefüllten Datentyp.
        /// </summary>
        /// <param name="reader"> Der Reader welcher alle Daten enthält </param>
        /// <returns> Die Klasse welche aus allen Werten des Readers erzeugt wurde. </returns>
        T ErzeugeDatenObjektAus<T>(IDataRecord reader);

        /// <summary>
        /// Reads a typed value from the named column.
        /// </summary>
        T2 ErmittleWert<T2>(IDataRecord datensatz, string feldname);

        bool IstDieSpalteEnthalten(string feldname);

        /// <summary> Initialisiert den Dienst. Benötigt zwingend für die Verwendung. </summary>
        /// <param name="dbZugriff">Der Datenbankzugriff</param>
        void Initialisiere(IDbZugriff dbZugriff);

        /// <summary>
        /// Converts a name-to-value dictionary into provider parameters.
        /// </summary>
        IDataParameter[] ErzeugeParameterAus(Dictionary<string, object> parameter);

        /// <summary>
        /// Adapts a statement for batched list processing.
        /// </summary>
        string PasseStatementFuerListenverarbetungAn(string sqlStat);

        /// <summary>
        /// Limits used for batches.
        /// </summary>
        int MaxInsertStat { get; }
        int MaxUpdateStat { get; }
        int MaxParameter { get; }
        int MaxVersuche { get; }
    }

    /// <summary> 
    /// Erweiterung um typisierte Reader. 
    /// </summary>
    public interface IAbfragenAusfuehrerExtended : IAbfragenAusfuehrer
    {
        /// <summary> Erstellt einen DB-Reader für ein Statement.</summary>
        /// <typeparam name="T">Der Datentyp welcher bei der Arbeit mit Reader im DB Zugriff benötigt wird</typeparam>
        /// <param name="parameters">Parameter des Statements</param>
        /// <param name="serverParameter">Serverparameter</param>
        /// <param name="selectStatement">SQL-Statement</param>
        IDataReader ErstelleReader<T>(ServerParameter serverParameter, string selectStatement, IDataParameter[] parameters, CommandType commandTyp = CommandType.Text);

        /// <summary> Erstellt einen DB-Reader für ein Statement.</summary>
        /// <typeparam name="T">Der Datentyp welcher bei der Arbeit mit Reader im DB Zugriff benötigt wird</typeparam>
        /// <param name="parameter">Parameter des Statements</param>
        /// <param name="serverParameter">Serverparameter</param>
        /// <param name="selectStatement">SQL-Statement</param>
        IDataReader ErstelleReader<T>(ServerParameter serverParameter, string selectStatement, Dictionary<string, object> parameter, CommandType commandTyp = CommandType.Text);
    }
}
