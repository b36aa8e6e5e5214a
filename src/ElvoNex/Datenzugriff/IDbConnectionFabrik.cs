/*
 * Declares creation of a DbConnection subtype from ServerParameter, with a separate method for the
 * log connection.
 */
using System.Data.Common;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Erstellt die Verbindung zur Datenbank
    /// </summary>
    public interface IDbConnectionFabrik
    {
        DbConnection Erstelle<T>(ServerParameter serverParameter) where T : DbConnection;

        DbConnection ErstelleLogConnection<T>(ServerParameter serverParameter) where T : DbConnection;
    }
}
