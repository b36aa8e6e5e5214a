/*
 * Runs one stored procedure per Execute call. The arguments are checked for null, a subclass
 * builds the parameter array, and the call goes through an IAbfragenAusfuehrer using the procedure
 * name that each subclass sets in _SetzeSpAufruf. Every constructor calls _SetzeSpAufruf before
 * the subclass constructor body runs, so an override cannot rely on fields that body assigns.
 * Exceptions raised inside _FuehreSpAus are logged and turned into a result by _VerarbeiteFehler,
 * so the caller gets a result object instead of an exception.
 */
using System;
using System.Data;
using ElvoNex.Backend.Basis;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public abstract class SpAusfuehrerBasis<T1, T2> : ISpAusfuehrer<T1, T2>
		where T2 : class, new()
	{
		protected string _SpAufruf;
		protected IAbfragenAusfuehrer _Abfrage;
		protected IDbZugriff _DbZugriff;
		protected ServerParameter _ServerParameter;

		protected SpAusfuehrerBasis()
		{
			_Abfrage = DatenMapperFabrikBackendBasis._AbfragenAusfuehrer();
			_SetzeSpAufruf();
		}

		protected SpAusfuehrerBasis(IDbZugriff dbZugriff)
		{
			_DbZugriff = dbZugriff;
			_Abfrage = DatenMapperFabrikBackendBasis._AbfragenAusfuehrer();
			_Abfrage.Initialisiere(dbZugriff);
			_SetzeSpAufruf();
		}

		protected SpAusfuehrerBasis(IAbfragenAusfuehrer abfrage)
		{
			_Abfrage = abfrage;
			_SetzeSpAufruf();
		}

		protected abstract void _SetzeSpAufruf();

		public void InitialisiereAusfuehrer(IDbZugriff dbZugriff)
		{
			_DbZugriff = dbZugriff;
			_Abfrage.Initialisiere(_DbZugriff);
		}

		public virtual T2 Execute(ServerParameter serverParameter, T1 parameter)
		{
			_PruefeParameter(serverParameter, parameter);

			var spParameter = _ErzeugeParameter(serverParameter, parameter);

			return _FuehreAufrufDurch(serverParameter, spParameter);
		}

		protected void _PruefeParameter(ServerParameter serverParameter, T1 parameter)
		{
			if (serverParameter == null)
				throw new ArgumentNullException("serverParameter");

			if (parameter == null)
				throw new ArgumentNullException("parameter");
			// Kept so that subclasses can use the current server parameters while building the
			// result; the error code translation is one example. Each call to Execute overwrites
			// it.
			_ServerParameter = serverParameter;
		}

		protected T2 _FuehreAufrufDurch(ServerParameter serverParameter, IDataParameter[] spParameter)
		{
			T2 anwendungsergebnis;
			try
			{
				anwendungsergebnis = _FuehreSpAus(serverParameter, spParameter);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, serverParameter.UserId, "IPOS");
				anwendungsergebnis = _VerarbeiteFehler(ex);
			}
			return anwendungsergebnis;
		}

		protected virtual T2 _FuehreSpAus(ServerParameter serverParameter, IDataParameter[] spParameter)
		{
			_Abfrage.FuehreStatementAus(serverParameter, _SpAufruf, spParameter, CommandType.StoredProcedure);

			return _ErzeugeRueckgabewert();
		}

		protected abstract IDataParameter[] _ErzeugeParameter(ServerParameter serverParameter, T1 buchungsparameter);
		protected abstract T2 _VerarbeiteFehler(Exception exception);
		protected abstract T2 _ErzeugeRueckgabewert();
	}
}
