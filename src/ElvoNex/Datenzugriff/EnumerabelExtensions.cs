/*
 * Creates one database parameter per list element, named @FP10, @FP11 and so on by index, adds
 * each to the caller's list, and returns the names for use in an IN clause.
 */
using System.Collections.Generic;
using System.Data;

namespace ElvoNex.Datenzugriff
{
    public static class EnumerabelExtensions
    {
        public static IList<string> ErzeugeInFilterParameter<T>(this IList<T> enumerable, IDbZugriff dbZugriff, List<IDataParameter> dataParameter)
        {
	        var liste = new List<string>();
	        for (int i = 0; i < enumerable.Count; i++)
	        {
		        var wert = enumerable[i];
		        // Numbering restarts at 10 on every call, whatever dataParameter already holds.
		        var paramterString = string.Format("@FP{0}", i + 10);
		        dataParameter.Add(dbZugriff.ErzeugeParameter(paramterString, wert));
		        liste.Add(paramterString);
	        }
	        return liste;
        }
    }
}
