/*
 * Builds Entity Framework queries from filter criteria. LINQ filter lists become AND-combined,
 * non-tracking queries. Filterkriterium lists are turned by a FilterWandler into a SQL condition
 * that replaces a placeholder in raw SQL. For raw SQL, CreateSqlQuery runs the steps in this
 * order: build the FilterWandler, collect the caller's parameters followed by the filter
 * parameters, substitute the placeholder, then hand the text and parameters to DbSet.SqlQuery.
 * _ErstelleParameter is where FilterWert values become fixed-length string parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Datenzugriff
{
    public static class DbQueryExtensions
    {
        /// <summary>
        /// Applies every expression with Where on a no-tracking query, so the conditions combine
        /// with AND and returned entities are not attached to the context. An empty list yields the
        /// unfiltered query.
        /// </summary>
        public static IQueryable<T> ErstelleAbfrageFuer<T>(this DbQuery<T> query, List<Expression<Func<T, bool>>> filterListe)
        {
            IQueryable<T> result = query.AsNoTracking();

            filterListe.ForEach( x => result = result.Where(x));

            return result;
        }

        /// <summary>
        /// Works like the DbQuery overload but for any IQueryable. The class constraint is required
        /// by the AsNoTracking extension.
        /// </summary>
        public static IQueryable<T> ErstelleAbfrageFuer<T>(this IQueryable<T> query, List<Expression<Func<T, bool>>> filterListe) where T : class
        {
            var result = query.AsNoTracking();

            filterListe.ForEach(x => result = result.Where(x));

            return result;
        }

        /// <summary>
        /// A null or empty criteria list yields a FilterWandler whose WhereStatement was never set,
        /// so the statement comes back unchanged and the placeholder text stays in it.
        /// </summary>
        public static string AendereSqlStatementAnhandFilterkriterien(string sqlStatement, List<Filterkriterium> listeFilterKriterium, string platzhalter)
        {
            var filterWandler = listeFilterKriterium != null && listeFilterKriterium.Count > 0 ? ErstelleFilterWandler(listeFilterKriterium, 0) : new FilterWandler();
            return AendereSqlStatementAnhandFilterWandler(sqlStatement, filterWandler, platzhalter);
        }

        /// <summary>
        /// Replaces every occurrence of the placeholder with the bare condition. The fragment holds
        /// no WHERE keyword, so the placeholder must sit where a condition fits. A null or empty
        /// placeholder or condition returns the input as is.
        /// </summary>
        public static string AendereSqlStatementAnhandFilterWandler(string sqlStatement, FilterWandler filterWandler, string platzhalter)
        {
            if (string.IsNullOrEmpty(platzhalter) || string.IsNullOrEmpty(filterWandler.WhereStatement)) return sqlStatement;

            if (!string.IsNullOrEmpty(platzhalter) && !string.IsNullOrEmpty(filterWandler.WhereStatement))
            {
                sqlStatement = sqlStatement.Replace(platzhalter, filterWandler.WhereStatement);
            }

            return sqlStatement;
        }

        /// <summary>
        /// The shorter overloads fill in null criteria, a null placeholder and an empty parameter
        /// list, and end in the four-argument version.
        /// </summary>
        public static DbSqlQuery<T> CreateSqlQuery<T>(this DbSet<T> dbSet, string sqlStatement) where T : class
        {
            return dbSet.CreateSqlQuery(sqlStatement, null);
        }

        public static DbSqlQuery<T> CreateSqlQuery<T>(this DbSet<T> dbSet, string sqlStatement, List<Filterkriterium> listeFilterKriterium) where T : class
        {
            return dbSet.CreateSqlQuery(sqlStatement, listeFilterKriterium, null);
        }

        public static DbSqlQuery<T> CreateSqlQuery<T>(this DbSet<T> dbSet, string sqlStatement, List<Filterkriterium> listeFilterKriterium, string platzhalter) where T : class
        {
            return dbSet.CreateSqlQuery(sqlStatement, listeFilterKriterium, platzhalter, new List<IDataParameter>());
        }

        public static DbSqlQuery<T> CreateSqlQuery<T>(this DbSet<T> dbSet, string sqlStatement, List<Filterkriterium> listeFilterKriterium, string platzhalter, IEnumerable<IDataParameter> sqlParameter) where T : class
        {
            // Parameter numbering starts at offset 0, so the filter uses @FP1, @FP2 and so on, in
            // the order the criteria produce them.
            var filterWandler = listeFilterKriterium != null && listeFilterKriterium.Count > 0 ? ErstelleFilterWandler(listeFilterKriterium, 0) : new FilterWandler();
		    // Caller parameters come first, then the filter's, and everything is converted to the
		    // object[] that DbSet.SqlQuery takes.
		    var parameter = WandleIDataParameterZuObjektParameter(ErstelleSqlParameter(filterWandler, sqlParameter));
            var newSql = AendereSqlStatementAnhandFilterWandler(sqlStatement, filterWandler, platzhalter);
            // With an object[] argument this binds to Entity Framework's DbSet.SqlQuery instance
            // method, not to the extension below.
            return dbSet.SqlQuery(newSql, parameter);
        }

        /// <summary>
        /// Converts the IDataParameter sequence and passes it to Entity Framework's own SqlQuery; a
        /// null sequence runs the statement without parameters.
        /// </summary>
        public static DbSqlQuery<T> SqlQuery<T>(this DbSet<T> dbSet, string sqlStatement, IEnumerable<IDataParameter> sqlParameter) where T : class
        {
            var parameter = WandleIDataParameterZuObjektParameter(sqlParameter);
            return dbSet.SqlQuery(sqlStatement, parameter);
        }

        public static FilterWandler ErstelleFilterWandler(List<Filterkriterium> listeFilterKriterium, int parameternummeroffset = 0)
        {
            var filterWandler = new FilterWandler();
            filterWandler.Wandle(listeFilterKriterium, parameternummeroffset);
            return filterWandler;
        }

        public static IDataParameter[] ErstelleSqlParameter(List<FilterWandler> listeFilterWandler, IEnumerable<IDataParameter> sqlParameter = null)
        {
            if (sqlParameter == null)
            {
                sqlParameter = new List<IDataParameter>();
            }
            var ergebnisListe = sqlParameter.ToList();
            foreach (var filterWandler in listeFilterWandler)
            {
                ergebnisListe.AddRange(ErstelleSqlParameter(filterWandler));
            }
            return ergebnisListe.ToArray();
        }

        public static IDataParameter[] ErstelleSqlParameter(FilterWandler filterWandler, IEnumerable<IDataParameter> sqlParameter = null)
        {
            if (sqlParameter == null)
            {
                sqlParameter = new List<IDataParameter>();
            }
            var ergebnisListe = sqlParameter.ToList();

            // Parameterliste stays null on a FilterWandler whose Wandle was never called, as for
            // an empty criteria list, so only the caller parameters are returned.
            if (filterWandler.Parameterliste == null) return ergebnisListe.ToArray();

            ergebnisListe.AddRange(filterWandler.Parameterliste.Select(parameter => _ErstelleParameter(parameter.Key, parameter.Value)));

		    return ergebnisListe.ToArray();
        }

        /// <summary>
        /// Each parameter is created anew from its name and value alone, so other settings on the
        /// incoming object, such as DbType or Size, are not carried over. Null gives an empty
        /// array.
        /// </summary>
        public static object[] WandleIDataParameterZuObjektParameter(IEnumerable<IDataParameter> sqlParameter)
        {
            if (sqlParameter == null) sqlParameter = new IDataParameter[0];

		    return sqlParameter.Select(parameter => _ErstelleParameter(parameter.ParameterName, parameter.Value)).Cast<object>().ToArray();
        }

        private static IDataParameter _ErstelleParameter(string name, object value)
	    {
		    if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.MySql)
		    {
			    return new SqlParameter(name, value);
		    }

		    var filterwert = value as FilterWert;
		    if (filterwert == null)
		    {
                return new SqlParameter(name, value);
            }
            // FilterWandler wraps only string values in FilterWert, which lets the string cast
            // hold. Size equals the text length (for example "abc" gives 3), and the type is
            // StringFixedLength when NChar is set and AnsiStringFixedLength otherwise.
            var newParameter = new SqlParameter(name, filterwert.Wert) { Size = ((string)filterwert.Wert).Length };
		    if (filterwert.NChar)
		    {
			    newParameter.DbType = DbType.StringFixedLength;
		    }
		    else
		    {
			    newParameter.DbType = DbType.AnsiStringFixedLength;
		    }
		    return newParameter;
	    }
    }
}
