/*
 * Creates a new DbSession on each call, so sessions share no transaction state.
 */
namespace ElvoNex.Datenzugriff
    {
    public class DbSessionFactory : IDbSessionFactory
        {
        public IDbSession CreateSession()
            {
            return new DbSession();
            }
        }
    }
