using System.Collections.ObjectModel;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    /// Das Interface für den DB-Zugriff auf die Tabelle Makro.
    /// </summary>
    public interface IMakroMapper : IDatenMapper<Makro>
    {
        /// <summary>
        /// Returns macros used as data filters.
        /// </summary>
        ObservableCollection<Makro> HoleFuerDatenfilter(ServerParameter serverParameter);

        Makro HoleEinenFilter(ServerParameter serverParameter, string makroBezeichnung);
        
        /// <summary>
        /// Deletes the entry for the given form and name.
        /// </summary>
        void LoescheMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung);

        /// <summary>
        /// Diese Methode liefert die speziellen Makro-Filter für ein Formular.
        /// </summary>
        /// <param name="serverParameter"> Serverparameter</param>
        /// <param name="makroFormular"> Name des Formular, z.B. "App_Stammdatenfilter"</param>
        /// <returns> Einzeiler im makro-Record alle Filter für ein Formular.</returns>
        ObservableCollection<Makro> HoleBezeichungenFuerEinFormular(ServerParameter serverParameter, string makroFormular);
    }
}
