/*
 * Gives tests raw access to the test database, bypassing the services. Each call opens its own
 * MySqlConnection from the MySqlConnection setting, runs one command and closes the connection
 * again. Leere also sets the global connection choice, so test constructors that call it prepare
 * the services as well.
 */
using System.Configuration;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using MySql.Data.MySqlClient;

namespace ElvoNex.Backend.Tests
{
    /// <summary>
    /// Direct access to the MariaDB test database, to arrange rows and to look at what a job wrote.
    /// </summary>
    public static class Datenbank
    {
        /// <summary>
        /// Mandant 1 matches the rows that most tests insert.
        /// </summary>
        public static readonly ServerParameter Parameter = new ServerParameter { UserId = "tester", Editor = 7, Mandant = 1, Sprache = "de" };

        /// <summary>
        /// Empties the given tables and makes the services use DbZugriffMySql.
        /// </summary>
        public static void Leere(params string[] tabellen)
        {
            Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
            foreach (var tabelle in tabellen)
            {
                Fuehre("DELETE FROM " + tabelle);
            }
        }

        public static int Fuehre(string sql, params object[] werte)
        {
            using (var befehl = _Befehl(sql, werte))
            {
                return befehl.ExecuteNonQuery();
            }
        }

        public static object Wert(string sql, params object[] werte)
        {
            using (var befehl = _Befehl(sql, werte))
            {
                return befehl.ExecuteScalar();
            }
        }

        /// <summary>
        /// The caller disposes the command, and the Disposed handler then disposes the connection,
        /// so one using block frees both.
        /// </summary>
        private static MySqlCommand _Befehl(string sql, object[] werte)
        {
            var verbindung = new MySqlConnection(ConfigurationManager.AppSettings["MySqlConnection"]);
            verbindung.Open();
            var befehl = new MySqlCommand(sql, verbindung);
            for (var i = 0; i < werte.Length; i++)
            {
                // The parameter name follows the index, so the first value is @p0.
                befehl.Parameters.AddWithValue("@p" + i, werte[i]);
            }

            befehl.Disposed += (s, e) => verbindung.Dispose();
            return befehl;
        }
    }
}
