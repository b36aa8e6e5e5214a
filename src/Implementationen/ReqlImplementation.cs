/*
 * Service over IReqlMapper that records an optional error text against an accepted request's log
 * entry, found by its id.
 */
using System;
using ElvoNex;
using ElvoNex.Backend.Basis;
using ElvoNex.Datenzugriff;
using ElvoNex.Logging;
using GlobaleDefinitionen;

namespace Implementationen
{
    public class ReqlImplementation : ImplementationenBasis<Reql, IReqlMapper>, IReqlService
    {
        public ReqlImplementation()
            : base(DatenMapperFabrikBackendBasis.Erzeuge<IReqlMapper>())
        {
        }

        public ReqlImplementation(IReqlMapper mapper)
            : base(mapper)
        {
        }

        public ReqlImplementation(IReqlMapper mapper, IDbSessionFactory sessionFactory)
            : base(mapper, sessionFactory)
        {
        }

        public void UpdateRequestLogForAcceptedResponse(ServerParameter parameter, Guid reqlId, string reqlException = null)
        {
            try
            {
                // Prepares the mapper for this parameter before the call that uses it.
                _ErstelleBenoetigtenMapper(parameter);
                Mapper.ProtokoliereFehlerFuerAcceptedRequest(parameter, reqlId, reqlException);
            }
            catch (Exception ausnahme)
            {
                // Failures are logged under the default logger name and swallowed, so the caller
                // gets no signal that the update failed.
                LogSchreiber.SchreibeException(ausnahme, parameter.UserId);
            }
        }
    }
}
