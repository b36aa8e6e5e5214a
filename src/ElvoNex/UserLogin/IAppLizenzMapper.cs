/*
 * Data mapper for AppLizenz records that returns licence collections and a count, and filters them
 * by a module name.
 */
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using System.Collections.ObjectModel;

namespace ElvoNex.UserLogin
{
    public interface IAppLizenzMapper : IDatenMapper<AppLizenz>
    {
        ObservableCollection<AppLizenz> ErmittleAppLizenzen(ServerParameter parameter);

        /// <summary>
        /// The count is a byte, so it can only report values from 0 to 255.
        /// </summary>
        byte ErmittleAnzahlAppLizenzen(ServerParameter parameter);

        ObservableCollection<AppLizenz> ErmittleAktivierteLizenzen(ServerParameter serverParameter, string modulname);
    }
}
