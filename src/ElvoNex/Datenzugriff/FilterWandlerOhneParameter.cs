/*
 * Turns filter criteria into SQL literals written straight into the statement instead of bound
 * parameters. IstNull and IstNichtNull give the literal null, and SelectIn or SelectNotIn with an
 * array value give a parenthesised, comma-separated list. Any other value becomes a single literal
 * through _Wandel, which quotes dates and strings, doubles single quotes, writes decimals with a
 * point and writes booleans as 0 or 1.
 */
using System;
using System.Collections.Generic;

namespace ElvoNex.Datenzugriff
    {
    using GlobaleDefinitionen = global::GlobaleDefinitionen;

    public class FilterWandlerOhneParameter : FilterWandler
        {
        protected override string _ErzeugeParameter( GlobaleDefinitionen.Filterkriterium wert )
            {
            if ( wert.Operator == GlobaleDefinitionen.Operator.IstNull
                || wert.Operator == GlobaleDefinitionen.Operator.IstNichtNull )
                {
                return "null";
                }

            if (wert.Operator == GlobaleDefinitionen.Operator.SelectIn
                || wert.Operator == GlobaleDefinitionen.Operator.SelectNotIn)
                {
                // A SelectIn value that is not an array falls through and becomes a single
                // literal.
                if ( wert.Wert is Array )
                    {
                    return _ErzeugeInParameter(wert);
                    }
                }

            return _Wandel(wert.Wert);
            }

        protected override string _ErzeugeInParameter(GlobaleDefinitionen.Filterkriterium wert)
            {
            var parameterListe = new List<string>();
            foreach (var item in (Array)wert.Wert)
                {
                parameterListe.Add(_Wandel(item));
                }

            // For example, an array { 1, "a" } gives "(1,'a')", and an empty array gives "()".
            return string.Format("({0})", string.Join(",", parameterListe));
            }

        private string _Wandel(object wert)
            {
            if (null == wert)
                {
                return "null";
                }

            // The as DateTime? conversion succeeds for a boxed DateTime and yields no value for
            // any other type.
            var zeitWert = (wert as DateTime?);
            if (zeitWert.HasValue)
                {
                // The invariant culture keeps "/" as the date separator whatever the current culture.
                return string.Format("'{0}'", zeitWert.Value.ToString("yyyy/MM/ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }

            var zeichenketteWert = (wert as String);
            if (null != zeichenketteWert)
                {
                // Doubling quotes keeps the literal closed: O'Brien becomes 'O''Brien'.
                return string.Format("'{0}'", zeichenketteWert.Replace("'", "''"));
                }

            if(wert is decimal || wert is double || wert is float)
                {
                // A culture that formats 3.5 as "3,5" would give an SQL list separator, so the
                // comma becomes a point.
                return wert.ToString().Replace(',','.');
                }

            if (wert is bool)
                {
                // For example, true gives 1 and false gives 0.
                return (false == ((bool)wert)) ? "0" : "1";
                }

            // Integers and any other type use ToString with the current culture, so 42 gives 42.
            return wert.ToString();
            }
        }
    }
