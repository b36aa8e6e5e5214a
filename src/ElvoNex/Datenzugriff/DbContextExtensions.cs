/*
 * Adds a DbContext extension that sets the database log to a delegate ignoring every message.
 */
using System.Data.Entity;

namespace ElvoNex.Datenzugriff
{
    public static class DbContextExtensions
    {
        public static void ZeigeSql(this DbContext context)
        {
            context.Database.Log = delegate { return; };
        }
    }
}
