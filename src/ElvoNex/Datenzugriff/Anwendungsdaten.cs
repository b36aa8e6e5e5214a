/*
 * Mutable settings shared across the whole process and read statically by the other data-access
 * classes.
 */
namespace ElvoNex.Datenzugriff
{
  public static class Anwendungsdaten
  {
    /// <summary>
    /// Setting this to MySql makes AbfragenAusfuehrer skip NChar and FilterWert handling when it
    /// builds parameters.
    /// </summary>
    public static DatenbankVerbindung DbVerbindung = DatenbankVerbindung.SqlServer;
    public static string OdbcStandardConnectionString = "DSN=WinWa;";
    public static string Laenderkennzeichen = "";
  }
}
