namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Base of the query classes of the evaluations.
    /// </summary>
    public abstract class AbfragenBase
    {
    }
}
