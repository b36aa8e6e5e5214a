namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Marks the input of a stored procedure run by an SpAusfuehrer.
    /// </summary>
    public interface IBuchungsparameter
    {
    }

    /// <summary>
    /// Marks one result row of a stored procedure.
    /// </summary>
    public interface IBuchungsrueckgabewert
    {
    }
}
