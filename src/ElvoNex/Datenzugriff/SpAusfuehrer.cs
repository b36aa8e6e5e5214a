/*
 * Completes the stored procedure executor for results that implement IBuchungsergebnis. The normal
 * result is a new T2 holding a new FehlerObjekt. On failure the result is built the same way, and
 * the exception message is added to that FehlerObjekt.
 */
using GlobaleDefinitionen;
using System;

namespace ElvoNex.Datenzugriff
{
	public abstract class SpAusfuehrer<T1, T2> : SpAusfuehrerBasis<T1, T2>
		where T1 : IBuchungsparameter
		where T2 : class, IBuchungsergebnis, new()
	{
		protected SpAusfuehrer(IDbZugriff dbZugriff) : base(dbZugriff)
		{
		}

		protected SpAusfuehrer()
		{
		}

		protected SpAusfuehrer(IAbfragenAusfuehrer ausfuehrer)
			: base(ausfuehrer)
		{
			
		}

		protected override T2 _ErzeugeRueckgabewert()
		{
			var anwendungsergebnis = new T2();
			anwendungsergebnis.Buchungsfehler = new FehlerObjekt();
			return anwendungsergebnis;
		}

		protected override T2 _VerarbeiteFehler(Exception exception)
		{
			var anwendungsergebnis = _ErzeugeRueckgabewert();
			anwendungsergebnis.Buchungsfehler.Add(exception.Message);
			return anwendungsergebnis;
		}
	}
}
