/*
 * Creates Entity Framework contexts of a caller-chosen type through the constructor that takes a
 * connection and an ownership flag.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public class DbKontextFabrik : IDbKontextFabrik
    {
        /// <summary>
        /// Passes true, so the context owns and disposes the new SqlConnection, which uses
        /// integrated security with pooling off.
        /// </summary>
        public T Erstelle<T>(ServerParameter serverParameter) where T : System.Data.Entity.DbContext
        {
            return (T) Activator.CreateInstance(typeof (T),
                new SqlConnection(string.Format("Data Source={0};" +
                                                "initial catalog={1};" +
                                                "Integrated Security=SSPI;" +
                                                "Persist Security Info=False;" +
                                                " Pooling=false",
                                                serverParameter.DbServer, serverParameter.DbName)), true);
        }

        /// <summary>
        /// Passes false, so the caller keeps ownership of the connection and remains responsible
        /// for disposing it.
        /// </summary>
        public T Erstelle<T>(DbConnection connection)
        {
            return (T) Activator.CreateInstance(typeof (T), connection, false);
        }
    }
}
