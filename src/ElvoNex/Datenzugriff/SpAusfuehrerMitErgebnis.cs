/*
 * Fixes the result type of SpAusfuehrerMitErgebnisBasis to an IBuchungsergebnis.
 * _ErzeugeRueckgabewert returns a T3 with a new FehlerObjekt, and _VerarbeiteFehler returns the
 * same with the exception message added. The overload that takes the list of read rows is left to
 * subclasses.
 */
using System;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public abstract class SpAusfuehrerMitErgebnis<T1, T2, T3> : SpAusfuehrerMitErgebnisBasis<T1, T2, T3>
		where T1 : class, IBuchungsrueckgabewert, new()
		where T2 : IBuchungsparameter
		where T3 : class, IBuchungsergebnis, new()
	{
		protected SpAusfuehrerMitErgebnis()
		{
			
		}

		protected SpAusfuehrerMitErgebnis(IDbZugriff dbZugriff) : base(dbZugriff)
		{
			
		}

		protected SpAusfuehrerMitErgebnis(IAbfragenAusfuehrer abfrage) : base(abfrage)
		{
			
		}

		protected override T3 _ErzeugeRueckgabewert()
		{
			return new T3() {Buchungsfehler = new FehlerObjekt()};
		}

		protected override T3 _VerarbeiteFehler(Exception exception)
		{
			var anwendungsergebnis = new T3() {Buchungsfehler = new FehlerObjekt()};
			anwendungsergebnis.Buchungsfehler.Add(exception.Message);
			return anwendungsergebnis;
		}
	}
}
