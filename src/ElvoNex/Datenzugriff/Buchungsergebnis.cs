using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
  public class Buchungsergebnis : IBuchungsergebnis
  {
    /// <summary>
    /// Gets or sets the buchungsfehler.
    /// </summary>
    /// <value>
    /// The buchungsfehler.
    /// </value>
    public FehlerObjekt Buchungsfehler { get; set; }
  }
}
