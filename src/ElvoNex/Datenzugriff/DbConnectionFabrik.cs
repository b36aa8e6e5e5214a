/*
 * Builds DbConnection instances of a caller-chosen type through their connection-string
 * constructor, either from the server and database name in a ServerParameter or from the
 * DefaultConnection application setting.
 */
using System;
using System.Configuration;
using System.Data.Common;

using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public class DbConnectionFabrik : IDbConnectionFabrik
    {
        /// <summary>
        /// Connects with Windows integrated security and with connection pooling disabled.
        /// </summary>
        public DbConnection Erstelle<T>(ServerParameter serverParameter) where T : DbConnection
        {
            return (T)Activator.CreateInstance(typeof (T),
              string.Format("Data Source={0};" +
                          "initial catalog={1};" +
                          "Integrated Security=SSPI;" +
                          "Persist Security Info=False;" +
                           " Pooling=false",
                          serverParameter.DbServer, serverParameter.DbName));
        }

        public DbConnection ErstelleLogConnection<T>(ServerParameter serverParameter) where T : DbConnection
        {
            // The server parameter is not used here; the connection string comes only from
            // configuration.
            var logConnectionstring = ConfigurationManager.AppSettings["DefaultConnection"];

            return (T) Activator.CreateInstance(typeof (T), logConnectionstring);
        }
    }
}
