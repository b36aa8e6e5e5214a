/*
 * Static factory for the database access object and the query executor, each produced by a
 * replaceable delegate. Erzeuge picks the delegate by the requested interface and throws
 * NotSupportedException for any other type. Reset restores both defaults.
 */
using System;

namespace ElvoNex.Datenzugriff
{
    public static class DatenzugriffFabrik
    {
        public static void Reset() {
            _AbfragenAusfuehrer = () => new AbfragenAusfuehrer();
             // Reads _DbZugriff at call time, so replacing _DbZugriff alone also changes what
             // Erzeuge returns.
             _ErzeugeDbZugriffsobjekt = () => _DbZugriff();
        }

        public static T Erzeuge<T>()  {
            if (typeof(T) == typeof(IDbZugriff)) {
                return (T)(object)_ErzeugeDbZugriffsobjekt();
            }
            if (typeof(T) == typeof(IAbfragenAusfuehrer))
            {
                return (T)(object)_AbfragenAusfuehrer();                
            }

            throw new NotSupportedException(typeof(T).ToString());
        }

        internal static Func<IAbfragenAusfuehrer> _AbfragenAusfuehrer = () => new AbfragenAusfuehrer();
        internal static Func<IDbZugriff> _ErzeugeDbZugriffsobjekt= () => _DbZugriff();
        /// <summary>
        /// Chooses the implementation from Anwendungsdaten.DbVerbindung on every call; any other
        /// value throws.
        /// </summary>
        internal static Func<IDbZugriff> _DbZugriff = () =>
        {
            if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.SqlServer) {
                return new DbZugriffSql();
            }
            if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.MySql)
            {
                return new DbZugriffMySql();
            }
            if (Anwendungsdaten.DbVerbindung == DatenbankVerbindung.Odbc)
            {
                return new DbZugriffOdbc { StandardConnectionString = Anwendungsdaten.OdbcStandardConnectionString};
            }
            throw new NotImplementedException();
        };
    }
}
