/*
 * Gets the next key for a Mandant and a table by running the stored procedure dbo.sp_Ref_Key
 * through an IAbfragenAusfuehrer and casting the single returned value to int. HoleSchluesselFuer
 * stores the server parameters and the table name in fields that _ErzeugeParameter reads
 * afterwards. Those fields must therefore be set before the query runs, and each call overwrites
 * them.
 */
using GlobaleDefinitionen;
using System;
using System.Data;
using System.Data.SqlClient;
using ElvoNex.Backend.Basis;

namespace ElvoNex.Datenzugriff
{
	public class SchluesselGeneratorBasis : ISchluesselGeneratorBasis
	{
		private const string _SqlStatement = "exec dbo.sp_Ref_Key @Mandant, @Tabelle";

		private readonly IAbfragenAusfuehrer _Abfrage;
		private string _Tabellenname;
		private ServerParameter _AktuelleServerParameter;

	    public SchluesselGeneratorBasis(IAbfragenAusfuehrer abfrage)
	    {
	        _Abfrage = abfrage;
	    }

	    public SchluesselGeneratorBasis(IDbZugriff dbZugriff)
	    {
	        _Abfrage = new AbfragenAusfuehrer(dbZugriff);
	    }

        public void Initialisiere(IDbZugriff dbZugriff)
        {
            _Abfrage.Initialisiere(dbZugriff);
        }

        public SchluesselGeneratorBasis()
	    {
	        _Abfrage = DatenMapperFabrikBackendBasis.Erzeuge<IAbfragenAusfuehrer>();
	    }

        public int HoleSchluesselFuer(ServerParameter parameter, string tabelle)
		{
			_AktuelleServerParameter = parameter;
			if (string.IsNullOrEmpty(tabelle))
				throw new ArgumentException("Tabelle wurde nicht angegeben.");

			_Tabellenname = tabelle;
			return _HoleSchluessel(parameter);
		}

		private int _HoleSchluessel(ServerParameter serverParameter)
		{
			try
			{
				var wert = _HoleWertAusDatenbank(serverParameter);

				// The value is unboxed directly, so the procedure has to return a boxed int; a
				// value of any other type, or null, raises an exception here.
				return (int) wert;
			}
			catch (SqlException ex)
			{
				// Only an SQL error with exactly this message text becomes an ArgumentException
				// that names the table; every other SQL error is passed on unchanged.
				if (ex.Message == "Tabelle nicht vorhanden")
					throw new ArgumentException("Tabelle nicht vorhanden: " + _Tabellenname, ex);
				throw;
			}
		}

		private object _HoleWertAusDatenbank(ServerParameter serverParameter)
		{
			return _Abfrage.ErmittleWertAusStatement(serverParameter, _SqlStatement, _ErzeugeParameter(),
				CommandType.Text);
		}

		private IDataParameter[] _ErzeugeParameter()
		{
			return new[]
			{
				_Abfrage.ErzeugeParameter("@Mandant", _AktuelleServerParameter.Mandant),
				_Abfrage.ErzeugeParameter("@Tabelle", _Tabellenname)
			};
		}
	}
}
