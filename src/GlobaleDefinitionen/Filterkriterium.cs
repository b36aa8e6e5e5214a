using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using GlobaleDefinitionen.Extensions;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// The FilterWandler handles only And and Or; the other names are the callers' spellings of
    /// them.
    /// </summary>
    public enum Filtertyp
    {
        And = 0,
        Or = 1,
        UND = And,
        Logisch = And,
        FuerTabelle = And,
        GROUP = Or,
    }

    /// <summary>
    /// Comparison of a filter; its text is written into the SQL statement as it is.
    /// </summary>
    public sealed class Operator
    {
        public static readonly Operator Gleich = new Operator("=");
        public static readonly Operator Like = new Operator("LIKE");
        public static readonly Operator SelectIn = new Operator("IN");
        public static readonly Operator SelectNotIn = new Operator("NOT IN");
        public static readonly Operator Between = new Operator("BETWEEN");
        public static readonly Operator IstNull = new Operator("IS NULL");
        public static readonly Operator IstNichtNull = new Operator("IS NOT NULL");

        private readonly string _Sql;

        private Operator(string sql)
        {
            _Sql = sql;
        }

        public override string ToString()
        {
            return _Sql;
        }
    }

    /// <summary>
    /// One condition on a table field, or with a filled FilterListe a bracketed group of
    /// conditions.
    /// </summary>
    public class Filterkriterium
    {
        public Filtertyp Filtertyp { get; set; }

        public Operator Operator { get; set; }

        public string Tabellenfeld { get; set; }

        public object Wert { get; set; }

        public List<Filterkriterium> FilterListe { get; set; }

        public Dictionary<string, object> Parameter { get; set; }

        public static Filterkriterium FilterkriteriumFuer(Filtertyp filtertyp, Operator filterOperator, string tabellenfeld, object wert)
        {
            return new Filterkriterium
            {
                Filtertyp = filtertyp,
                Operator = filterOperator,
                Tabellenfeld = tabellenfeld,
                Wert = wert,
            };
        }

        public static Filterkriterium FilterkriteriumFuer<T>(Filtertyp filtertyp, Operator filterOperator, Expression<Func<T, object>> feld, object wert)
        {
            return FilterkriteriumFuer(filtertyp, filterOperator, feld.GetMemberInfo().Name, wert);
        }

        public static List<Filterkriterium> FilterkriterienFuer<T>(Filtertyp filtertyp, Operator filterOperator, Expression<Func<T, object>> feld, object wert)
        {
            return new List<Filterkriterium> { FilterkriteriumFuer(filtertyp, filterOperator, feld, wert) };
        }
    }
}
