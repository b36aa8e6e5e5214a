/*
 * Handles stored procedures that report their outcome as rows with ErrorCode and ErrorText
 * columns. Each row becomes a BuchungsrueckgabewertErrorCode, and only the first row decides the
 * outcome. A non-zero code is translated, using the current server parameters, into a filled
 * FehlerObjekt. No rows, or a code of 0, give an empty FehlerObjekt.
 */
using GlobaleDefinitionen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ElvoNex.Datenzugriff
{
	public abstract class SpAusfuehrerMitErgebnisErrorCode<T2, T3> : SpAusfuehrerMitErgebnis<BuchungsrueckgabewertErrorCode, T2, T3>
		where T2: IBuchungsparameter
		where T3 : class, IBuchungsergebnis, new()
	{
		private readonly IErrorCodeUebersetzer _ErrorCodeUebersetzer;

		protected SpAusfuehrerMitErgebnisErrorCode()
		{
			_ErrorCodeUebersetzer = new ErrorCodeUebersetzer();
		}

		protected SpAusfuehrerMitErgebnisErrorCode(IDbZugriff dbZugriff) : this(dbZugriff, new ErrorCodeUebersetzer())
		{
		}

		protected SpAusfuehrerMitErgebnisErrorCode(IDbZugriff dbZugriff, IErrorCodeUebersetzer uebersetzer) : base(dbZugriff)
		{
			_ErrorCodeUebersetzer = uebersetzer;
		}

		protected SpAusfuehrerMitErgebnisErrorCode(IAbfragenAusfuehrer abfrage) : this(abfrage, new ErrorCodeUebersetzer())
		{
		}

		protected SpAusfuehrerMitErgebnisErrorCode(IAbfragenAusfuehrer abfrage, IErrorCodeUebersetzer uebersetzer) : base(abfrage)
		{
			_ErrorCodeUebersetzer = uebersetzer;
		}

		protected override BuchungsrueckgabewertErrorCode _ErzeugeDatenObjektAus(IDataRecord datensatz)
		{
			return new BuchungsrueckgabewertErrorCode
			{
				ErrorCode = _ErmittleWert<byte>(datensatz, "ErrorCode"),
				ErrorText = _ErmittleWert<string>(datensatz, "ErrorText")
			};
		}

		protected override T3 _ErzeugeRueckgabewert(IList<BuchungsrueckgabewertErrorCode> liste)
		{
			return new T3 {Buchungsfehler = _ErstelleFehlerObjekt(liste)};
		}

		private FehlerObjekt _ErstelleFehlerObjekt(IList<BuchungsrueckgabewertErrorCode> liste)
		{
			if (_EsIstEinFehlerAufgetreten(liste))
			{
				// _ServerParameter was set by _PruefeParameter during Execute before this runs.
				// For example, a first row with ErrorCode 3 leads here and any later rows are
				// ignored.
				return new FehlerObjekt(_ErrorCodeUebersetzer.Uebersetze(_ServerParameter, liste.FirstOrDefault()));
			}

			return new FehlerObjekt();
		}

		private bool _EsIstEinFehlerAufgetreten(IList<BuchungsrueckgabewertErrorCode> liste)
		{
			if (liste == null  ||  liste.Count.Equals(0))
				return false;

			var element = liste.FirstOrDefault();
			if (element == null  ||  element.ErrorCode.Equals(0))
				return false;
			return true;
		}
	}
}
