using System.Collections.Generic;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary> Wandlet unsere standardisierten Filterkriterien in ein Filter-Statement und ein passendes Parameterdictionary um.</summary>
    public interface IFilterWandler
    {
        /// <summary>
        /// Filled by Wandle together with Parameterliste.
        /// </summary>
        string WhereStatement { get; set; }
        
        Dictionary<string, object> Parameterliste { get; }

        bool Wandle(IList<Filterkriterium> filterkriterien);

        /// <summary>
        /// The offset shifts parameter numbers so they do not clash with others in the same
        /// statement.
        /// </summary>
        bool Wandle(IList<Filterkriterium> filterkriterien, int parameternummeroffset);
    }
}
