/*
 * Converts a list of Filterkriterium objects, which may be nested, into a SQL condition string in
 * WhereStatement and a name-to-value map of its parameters in Parameterliste. Wandle resets the
 * state, appends each criterion followed by its own AND/OR connector, strips the trailing
 * connector, and then merges parameters already attached to top-level criteria. Values are bound
 * as @FP parameters numbered from 1 plus an offset. Outside MySQL, string values are wrapped in
 * FilterWert so DbQueryExtensions can build fixed-length parameters. Results stay until the next
 * Wandle call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public class FilterWandler : IFilterWandler
    {
		/// <summary>
		/// Written after LIKE comparisons as ESCAPE '~', so a ~ in the value makes the following
		/// wildcard character literal.
		/// </summary>
		private const char                       _EscapeZeichenFuerLikeAbfragen = '~';

		private readonly INCharFelder _NCharFelder;
	    private          int          _AnzahlParameter;
	    private          int          _Parameternummeroffset;

		public FilterWandler() : this(new NCharFelder())
		{
		}

		public FilterWandler(INCharFelder nCharFelder)
		{
			_NCharFelder = nCharFelder;
		}

		public string Platzhalter { get; set; }
		public string WhereStatement { get; set; }
		public Dictionary<string, object> Parameterliste { get; private set; }

		public bool Wandle(IList<Filterkriterium> filterkriterien)
		{
			_Parameternummeroffset = 0;
			return _Wandle(filterkriterien);
		}

		public bool Wandle(IList<Filterkriterium> filterkriterien, int parameternummeroffset)
		{
			// A negative offset is treated as 0.
			if (parameternummeroffset < 0) parameternummeroffset = 0;
			_Parameternummeroffset = parameternummeroffset;
			return _Wandle(filterkriterien);
		}

		protected bool _Wandle(IList<Filterkriterium> filterkriterien)
		{
			_SetzeStatusZurueck();

			// For an empty list, WhereStatement and Parameterliste are left empty and the method
			// returns false.
			if (filterkriterien.Count == 0) return false;

			foreach (var wert in filterkriterien)
			{
				_ErweitereFilterUm(wert);
			}

			_EntferneAbschliessendesAndOderOr();
			// Pre-built parameters are added after the generated ones, and only from top-level
			// criteria, not from entries in a nested FilterListe.
			_ErweitereParameterlisteUm(filterkriterien);

            return true;
		}

		private void _ErweitereParameterlisteUm(IEnumerable<Filterkriterium> filterkriterien)
		{
			foreach (var filter in filterkriterien.Where(_ParameterlisteIstNichtLeer))
			{
				_ErweitereListeUmParameterAus(filter);
			}
		}

	    private void _ErweitereListeUmParameterAus(Filterkriterium filter)
	    {
			foreach (KeyValuePair<string, object> parameter in filter.Parameter)
			{
			    // On MySQL the values go in unchanged; otherwise strings get the FilterWert
			    // wrapper.
			    if (Anwendungsdaten.DbVerbindung != DatenbankVerbindung.MySql)
			    {
			        _FuegeParameterHinzu(filter, parameter);
			    }
			    else
			    {
                    Parameterliste.Add(parameter.Key, parameter.Value);
			    }
			}
		}

		private void _FuegeParameterHinzu(Filterkriterium filter, KeyValuePair<string, object> parameter)
		{
			object wert = parameter.Value;
			if (parameter.Value is String)
			{
				wert = new FilterWert
				{
					Wert = parameter.Value,
					NChar = _NCharFelder.IstDasFeldEinNChar(filter.Tabellenfeld)
				};
			}
			Parameterliste.Add(parameter.Key, wert);
		}

		private bool _ParameterlisteIstNichtLeer(Filterkriterium filter)
		{
			return filter.Parameter != null && filter.Parameter.Any();
		}

	    protected virtual void _SetzeStatusZurueck()
		{
			Parameterliste = new Dictionary<string, object>();
			WhereStatement = string.Empty;
			_AnzahlParameter = 0;
		}

		/// <summary>
		/// Only And and Or are accepted, and any other Filtertyp throws. A criterion's Filtertyp is
		/// the connector placed after it, which links it to the next criterion.
		/// </summary>
		protected void _ErweitereFilterUm(Filterkriterium wert)
		{
			switch (wert.Filtertyp)
			{
			case Filtertyp.And:
			case Filtertyp.Or:
				var verknuepfung = _Filtertyp(wert);
				if (_IstDieFilterListeGefuellt(wert))
				{
					_HaengeFilterkriterienListeAn(wert, verknuepfung);
				}
				else
				{
					_HaengeFilterkriteriumAn(wert, verknuepfung);
				}
				break;

			default:
				throw new NotImplementedException("Filtertyp nicht definiert: " + wert.Filtertyp);
			}
		}

	    protected virtual void _HaengeFilterkriterienListeAn(Filterkriterium wert, string verknuepfung)
		{
			WhereStatement += "(";
			_ErzeugeFilterFuer(wert.FilterListe);
			_EntferneAbschliessendesAndOderOr();
			WhereStatement += ")" + verknuepfung;
		}

		protected virtual void _HaengeFilterkriteriumAn(Filterkriterium wert, string verknuepfung)
		{
			// For SelectIn or SelectNotIn with a non-array value, the value's text is written into
			// the statement in brackets and no parameter is created.
			if ((wert.Operator == Operator.SelectIn || wert.Operator == Operator.SelectNotIn) && !(wert.Wert is Array))
			{
				WhereStatement += wert.Operator == Operator.IstNull || wert.Operator == Operator.IstNichtNull
					? wert.Tabellenfeld + " " + wert.Operator + verknuepfung
					: wert.Tabellenfeld + " " + wert.Operator + " " + _SetzeKlammer(wert, "(") + wert.Wert + _SetzeKlammer(wert, ")") + verknuepfung;
				return;
			}

			// IstNull and IstNichtNull take no value; other operators bind parameters. For
			// example, a first Like criterion with And and offset 0 gives "feld <operator> @FP1
			// ESCAPE '~' AND ".
			WhereStatement += wert.Operator == Operator.IstNull || wert.Operator == Operator.IstNichtNull
				? wert.Tabellenfeld + " " + wert.Operator + verknuepfung
				: wert.Tabellenfeld + " " + wert.Operator + " " + _ErzeugeParameter(wert) + _ErzeugeEscapeZeichen(wert) + verknuepfung;
		}

		protected string _SetzeKlammer(Filterkriterium wert, string klammer)
		{
			return wert.Operator == Operator.SelectIn || wert.Operator == Operator.SelectNotIn
				? klammer
				: string.Empty;
		}

		protected string _ErzeugeEscapeZeichen(Filterkriterium wert)
		{
			return wert.Operator == Operator.Like
				? " ESCAPE '" + _EscapeZeichenFuerLikeAbfragen + "'"
				: string.Empty;
		}

		protected bool _IstDieFilterListeGefuellt(Filterkriterium wert)
		{
			return wert.FilterListe != null && wert.FilterListe.Count > 0;
		}

		/// <summary>
		/// Strips each child's connector and re-appends it from the child's Filtertyp; the caller
		/// removes the last one after the loop.
		/// </summary>
		private void _ErzeugeFilterFuer(IEnumerable<Filterkriterium> listeOderFilter)
		{
			foreach (var wert in listeOderFilter)
			{
				_ErweitereFilterUm(wert);
				_EntferneAbschliessendesAndOderOr();
				WhereStatement += _Filtertyp(wert);
			}
		}

		protected string _Filtertyp(Filterkriterium filterkriterium)
		{
			return filterkriterium.Filtertyp == Filtertyp.Or ? " OR " : " AND ";
		}

	    /// <summary>
	    /// Removes one trailing " OR " and then one trailing " AND ".
	    /// </summary>
	    protected virtual void _EntferneAbschliessendesAndOderOr()
		{
			if (!String.IsNullOrEmpty(WhereStatement) && WhereStatement.Substring(WhereStatement.Length - 4, 4) == " OR ")
			{
				WhereStatement = WhereStatement.Substring(0, WhereStatement.Length - 4);
			}
			if (!String.IsNullOrEmpty(WhereStatement) && WhereStatement.Substring(WhereStatement.Length - 5, 5) == " AND ")
			{
				WhereStatement = WhereStatement.Substring(0, WhereStatement.Length - 5);
			}
		}

		protected virtual string _ErzeugeParameter(Filterkriterium wert)
		{
			if (wert.Operator == Operator.IstNull || wert.Operator == Operator.IstNichtNull)
			{
				return null;
			}
			if ((wert.Operator == Operator.SelectIn || wert.Operator == Operator.SelectNotIn) && wert.Wert is Array)
			{
				return _ErzeugeInParameter(wert);
			}
			if (wert.Operator == Operator.Between && wert.Wert is Array)
			{
				return _ErzeugeBetweenParameter(wert);
			}

			// The pre-increment makes numbering start at 1, so with offset 10 the first name is
			// @FP11.
			var paramterString = "@FP" + (++_AnzahlParameter + _Parameternummeroffset);
			if (Anwendungsdaten.DbVerbindung != DatenbankVerbindung.MySql)
			{
				_FuegeParameterHinzu(wert, new KeyValuePair<string, object>(paramterString, wert.Wert));
			}
			else
			{
                Parameterliste.Add(paramterString, wert.Wert);
			}
			return paramterString;
		}

	    protected virtual string _ErzeugeInParameter(Filterkriterium wert)
		{
			return string.Format("({0})", _ErzeugeParameterAus(",", (Array)wert.Wert));
		}

		private string _ErzeugeBetweenParameter(Filterkriterium wert)
		{
			return _ErzeugeParameterAus(" AND ", (Array)wert.Wert);
		}

		/// <summary>
		/// Each array element gets its own name in array order. Outside MySQL, strings are wrapped
		/// in FilterWert without the NChar lookup done for single values.
		/// </summary>
		private string _ErzeugeParameterAus(string separator, Array wert)
		{
			var parameterListe = new List<string>();
			foreach (var einzelwert in wert)
			{
				var paramterString = "@FP" + (++_AnzahlParameter + _Parameternummeroffset);
				if (Anwendungsdaten.DbVerbindung != DatenbankVerbindung.MySql)
				{
					Parameterliste.Add(paramterString, einzelwert is String ? new FilterWert {Wert = einzelwert} : einzelwert);
				}
				else
				{
                    Parameterliste.Add(paramterString, einzelwert);
				}
				parameterListe.Add(paramterString);
			}
			return string.Join(separator, parameterListe);
		}
    }
}
