/*
 * Extends the stored procedure executor to procedures that return rows. _FuehreSpAus opens a
 * reader, turns each row into a T1 and passes the list to the abstract _ErzeugeRueckgabewert
 * overload, which builds the T3 result. For each row, _ErzeugeDatenObjektAus creates the object
 * and _AktualisiereDatenobjektAus may then adjust it from the same record; by default it returns
 * the object unchanged.
 */
using System.Collections.Generic;
using System.Data;
using ElvoNex.Backend.Basis;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public abstract class SpAusfuehrerMitErgebnisBasis<T1, T2, T3> : SpAusfuehrerBasis<T2, T3>
        where T1 : class, new()
		where T3 : class, new()
	{
		protected SpAusfuehrerMitErgebnisBasis()
		{
			
		}

		protected SpAusfuehrerMitErgebnisBasis(IDbZugriff dbZugriff) : base(dbZugriff)
		{
			
		}

		protected SpAusfuehrerMitErgebnisBasis(IAbfragenAusfuehrer abfrage) : base(abfrage)
		{
			
		}

		protected override T3 _FuehreSpAus(ServerParameter serverParameter, IDataParameter[] spParameter)
		{
			// This runs inside the try block of _FuehreAufrufDurch, so exceptions from opening the
			// reader or building rows are logged and become an error result.
			var reader = _Abfrage.ErstelleReader(serverParameter, _SpAufruf, spParameter, CommandType.StoredProcedure);
			IList<T1> dataList = new List<T1>();
			// Reads all rows before the reader is closed, also when reading a row fails. An empty
			// result set yields an empty list, not null.
			try
			{
				_LiesDatenInListeAus(reader, dataList);
			}
			finally
			{
				reader.Close();
			}
			return _ErzeugeRueckgabewert(dataList);
		}

		protected abstract T3 _ErzeugeRueckgabewert(IList<T1> liste);

		protected virtual void _LiesDatenInListeAus(IDataReader reader, IList<T1> ergebnisliste)
		{
			while (reader.Read())
			{
				ergebnisliste.Add(_ErzeugeUndAktualisiereDatenObjektAus(reader));
			}
		}

		private T1 _ErzeugeUndAktualisiereDatenObjektAus(IDataReader reader)
		{
			var element = _ErzeugeDatenObjektAus(reader);
			return _AktualisiereDatenobjektAus(reader, element);
		}

		/// <summary>
		/// Lets subclasses read typed field values through the executor held in _Abfrage.
		/// </summary>
		protected T4 _ErmittleWert<T4>(IDataRecord datensatz, string feldname)
		{
			return _Abfrage.ErmittleWert<T4>(datensatz, feldname);
		}

		protected abstract T1 _ErzeugeDatenObjektAus(IDataRecord datensatz);

		protected virtual T1 _AktualisiereDatenobjektAus(IDataRecord datensatz, T1 element)
		{
			return element;
		}
	}
}
