/*
 * Maps rows of the dbo.reql table to Reql objects and supplies the SQL texts and parameter lists
 * that the DatenMapper base class uses to read, save and delete them. The two statement definition
 * methods fill base class fields, and ErzeugeDatenObjektAus turns each record into an object
 * marked as unchanged. ProtokoliereFehlerFuerAcceptedRequest is a separate write path: it stores
 * an exception text on an existing row and sets its status code to 202. It reports failure through
 * AktuelleFehlermeldungen rather than throwing.
 */
using GlobaleDefinitionen;
using System;
using System.Data;

namespace ElvoNex.Datenzugriff
{
	public class ReqlMapper : DatenMapper<Reql>, IReqlMapper
	{
		/// <summary>
		/// Parameterized update of one row by reql_id; it overwrites only the status code and the
		/// exception text and leaves the other columns as they are.
		/// </summary>
		private string _SqlProtokoliereExceptionFuerAcceptedRequest;

		protected override void _DefiniereZusaetzlicheSqlStatements()
		{
			_SqlSelectKurzliste = "SELECT * FROM dbo.reql ";
			// Placeholder {0} takes the row limit for TOP. {1} is inserted right after the GET
			// exclusion and before ORDER BY, so any text put there continues the WHERE clause.
			// Rows come newest first by reql_datum.
			_SqlSelectSuchergebnis = "SELECT TOP {0} * FROM dbo.reql "
				+ "WHERE reql_method<>'GET'{1} ORDER BY reql_datum DESC";
			_SqlProtokoliereExceptionFuerAcceptedRequest = " UPDATE dbo.reql "
				+ "SET reql_statuscode = 202, reql_exception = @ReqlException "
				+ "WHERE reql_id = @ReqlId";
		}

		public void ProtokoliereFehlerFuerAcceptedRequest(ServerParameter serverParameter, Guid reqlId, string reqlException)
		{
			// Clears messages from an earlier call; only the catch block sets them again, so after
			// a successful update the value stays null.
			AktuelleFehlermeldungen = null;

			try
			{
				IDataParameter[] parameter = { Abfragen.ErzeugeParameter("@ReqlId", reqlId),
											   Abfragen.ErzeugeParameter("@ReqlException", reqlException) };
				var sql = _PasseStatementAn(_SqlProtokoliereExceptionFuerAcceptedRequest);
				Abfragen.FuehreStatementAus(serverParameter, sql, parameter, CommandType.Text);
			}
			catch (Exception ex)
			{
				// The exception is logged and turned into a message instead of being rethrown, so
				// a caller notices a failed update only by checking AktuelleFehlermeldungen.
				LogSchreiber.SchreibeException(ex, serverParameter.UserId, "IPOS");
                _ErweitereAktuelleFehlermeldungenUm($"Unbekannter Fehler:\r\n{ex.Message}");
			}
		}

		public override Reql ErzeugeDatenObjektAus(IDataRecord datensatz)
		{
			// reql_id is stored as binary, and new Guid(byte[]) needs exactly 16 bytes. Every
			// record read is marked Unveraendert, so it counts as unchanged until it is edited.
			return new Reql
			{
                reql_id = new Guid(_ErmittleWert<byte[]>(datensatz, "reql_id")),
                reql_datum = _ErmittleWert<DateTime?>(datensatz, "reql_datum"),
                reql_serverparameter = _ErmittleWert<string>(datensatz, "reql_serverparameter"),
				reql_method = _ErmittleWert<string>(datensatz, "reql_method"),
                reql_statuscode = _ErmittleWert<short?>(datensatz, "reql_statuscode"),
                reql_controller = _ErmittleWert<string>(datensatz, "reql_controller"),
				reql_action = _ErmittleWert<string>(datensatz, "reql_action"),
				reql_device_id = _ErmittleWert<string>(datensatz, "reql_device_id"),
				reql_request = _ErmittleWert<string>(datensatz, "reql_request"),
				reql_response = _ErmittleWert<string>(datensatz, "reql_response"),
                reql_exception = _ErmittleWert<string>(datensatz, "reql_exception"),
                Status = ElementStatus.Unveraendert
			};
		}

		protected override void _DefiniereGenerierteSqlStatements()
		{
			_SqlSelectAlle = "SELECT * FROM dbo.reql ";
			_SqlSelectEinen = "SELECT * FROM reql WHERE reql_id = @ReqlId";
			_SqlDelete = "DELETE FROM dbo.reql WHERE reql_id = @ReqlId";
			_SqlUpdate = " UPDATE dbo.reql"
				+ "    SET reql_datum = @ReqlDatum," 
				+ "        reql_serverparameter = @ReqlServerparameter," 
				+ "        reql_method = @ReqlMethod," 
				+ "        reql_statuscode = @ReqlStatuscode,"
				+ "        reql_controller = @ReqlController,"
				+ "        reql_action = @ReqlAction,"
				+ "        reql_device_id = @ReqlDeviceId," 
				+ "        reql_request = @ReqlRequest," 
				+ "        reql_response = @ReqlResponse," 
				+ "        reql_exception = @ReqlException "
				+ "WHERE reql_id = @ReqlId";
			_SqlInsert = "INSERT dbo.reql "
				+ "(reql_id, reql_datum, reql_serverparameter, reql_method, "
				+ "  reql_statuscode, reql_controller, reql_action, reql_device_id, "
				+ "  reql_request, reql_response, reql_exception) VALUES"
				+ " (@ReqlId, @ReqlDatum, @ReqlServerparameter, @ReqlMethod, "
				+ "  @ReqlStatuscode, @ReqlController, @ReqlAction, @ReqlDeviceId, "
				+ "  @ReqlRequest, @ReqlResponse, @ReqlException)";
			_SqlDeleteFuerFilter = "DELETE FROM reql ";
		}

		protected override void _PruefeSchluesselFelder(Reql element)
		{
		}

		protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(Reql element)
		{
			// The names must match the @ placeholders in _SqlUpdate and _SqlInsert. Both
			// statements use all eleven names, and @ReqlId is the WHERE key for updates.
			return new IDataParameter[] {	Abfragen.ErzeugeParameter("@ReqlId", element.reql_id),
												Abfragen.ErzeugeParameter("@ReqlDatum", element.reql_datum),
												Abfragen.ErzeugeParameter("@ReqlServerparameter", element.reql_serverparameter),
												Abfragen.ErzeugeParameter("@ReqlMethod", element.reql_method),
												Abfragen.ErzeugeParameter("@ReqlStatuscode", element.reql_statuscode),
												Abfragen.ErzeugeParameter("@ReqlController", element.reql_controller),
												Abfragen.ErzeugeParameter("@ReqlAction", element.reql_action),
												Abfragen.ErzeugeParameter("@ReqlDeviceId", element.reql_device_id),
												Abfragen.ErzeugeParameter("@ReqlRequest", element.reql_request),
												Abfragen.ErzeugeParameter("@ReqlResponse", element.reql_response),
												Abfragen.ErzeugeParameter("@ReqlException", element.reql_exception) };
		}

		protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(Reql element)
		{
            return new IDataParameter[] {	Abfragen.ErzeugeParameter("@ReqlId", element.reql_id) };
		}

		protected override void _SetzeAktuelleFehlermeldungenFuer(Reql element)
		{
			// Replaces any earlier messages with the result of ReqlPruefung for this element.
			AktuelleFehlermeldungen = new ReqlPruefung().Pruefe(element);
		}
	}
}
