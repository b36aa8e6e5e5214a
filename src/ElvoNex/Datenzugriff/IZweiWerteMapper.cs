using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Mapper für Mapping vom Resultset in die ZweiWerteAbbildung.
    /// </summary>
    public interface IZweiWerteMapper
    {
        /// <summary>
        /// Runs the select with its parameters and maps each row into a pair of values.
        /// </summary>
        IList<ZweiWerteAbbildung> HoleAlleFuer(ServerParameter serverParameter, IDataParameter[] parameters, string sqlSelect);
    }
}
