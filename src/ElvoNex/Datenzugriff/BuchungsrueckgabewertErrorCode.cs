namespace ElvoNex.Datenzugriff
{
  public class BuchungsrueckgabewertErrorCode : IBuchungsrueckgabewert
  {
    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    /// <value>
    /// The error code.
    /// </value>
    public byte ErrorCode { get; set; }

    /// <summary>
    /// Gets or sets the error text.
    /// </summary>
    /// <value>
    /// The error text.
    /// </value>
    public string ErrorText { get; set; }
  }
}
