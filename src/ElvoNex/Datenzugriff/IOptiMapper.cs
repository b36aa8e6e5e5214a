/*
 * Extends the Opti data mapper with a lookup by an integer option.
 */
using System.Collections.Generic;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public interface IOptiMapper : IDatenMapper<Opti>
    {
        IList<Opti> HoleFuerOption(ServerParameter parameter, int optiOption);
    }
}
