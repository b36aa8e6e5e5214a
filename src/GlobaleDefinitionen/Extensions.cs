using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GlobaleDefinitionen.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text to at most laenge characters; a length below 1 gives an empty text.
        /// </summary>
        public static string KuerzeAuf(this string text, int laenge)
        {
            if (text == null || text.Length <= laenge)
            {
                return text;
            }

            return laenge < 1 ? string.Empty : text.Substring(0, laenge);
        }

        public static string Left(this string text, int laenge)
        {
            return text.KuerzeAuf(laenge);
        }

        /// <summary>
        /// With nurGanzeWoerter only whole words are replaced, so "adre_firma" leaves "adre_firma2"
        /// alone.
        /// </summary>
        public static string SafeReplace(this string text, string suchen, string ersetzen, bool nurGanzeWoerter)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(suchen))
            {
                return text;
            }

            if (!nurGanzeWoerter)
            {
                return text.Replace(suchen, ersetzen);
            }

            return Regex.Replace(text, @"\b" + Regex.Escape(suchen) + @"\b", (ersetzen ?? string.Empty).Replace("$", "$$"));
        }

        /// <summary>
        /// Turns the user's wildcard * into the SQL wildcard %.
        /// </summary>
        public static string ErsetzeSuchplatzhalter(this string suchText)
        {
            return suchText == null ? null : suchText.Replace('*', '%');
        }

        /// <summary>
        /// Names of the @-parameters in the order the statement uses them, repeats included.
        /// </summary>
        public static IList<string> ErmittleSqlParameter(this string statement)
        {
            return Regex.Matches(statement ?? string.Empty, @"(?<!@)@\w+").Cast<Match>().Select(m => m.Value).ToList();
        }
    }

    public static class EnumerableExtensions
    {
        public static bool HatElemente<T>(this IEnumerable<T> liste)
        {
            return liste != null && liste.Any();
        }

        public static bool Contains<T>(this IEnumerable<T> liste, Func<T, bool> bedingung)
        {
            return liste.Any(bedingung);
        }
    }

    public static class ExpressionExtensions
    {
        /// <summary>
        /// The member of an expression such as o => o.opti_option, also when the value is boxed.
        /// </summary>
        public static MemberInfo GetMemberInfo<T>(this Expression<Func<T, object>> ausdruck)
        {
            var rumpf = ausdruck.Body as UnaryExpression;
            var member = (rumpf != null ? rumpf.Operand : ausdruck.Body) as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Der Ausdruck verweist auf kein Feld: " + ausdruck, "ausdruck");
            }

            return member.Member;
        }
    }
}
