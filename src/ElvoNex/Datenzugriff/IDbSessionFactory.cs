/*
 * Declares a factory whose CreateSession returns an IDbSession.
 */
namespace ElvoNex.Datenzugriff
{
    public interface IDbSessionFactory
    {
        IDbSession CreateSession();
    }
}
