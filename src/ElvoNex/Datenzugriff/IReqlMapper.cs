/*
 * Extends the Reql data mapper with recording an exception text for a request given by Guid.
 */
using System;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <seealso cref="IDatenMapper{T}" />
    public interface IReqlMapper : IDatenMapper<Reql>
    {
        void ProtokoliereFehlerFuerAcceptedRequest(ServerParameter serverParameter, Guid reqlId, string reqlException);
    }
}
