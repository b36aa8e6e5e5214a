/*
 * Names the database connection kinds, with None at 0 as default.
 */
namespace ElvoNex.Datenzugriff
{
    public enum DatenbankVerbindung
    {
        None = 0,
        SqlServer = 1,
        Odbc = 2,
        MySql = 3,
    }
}
