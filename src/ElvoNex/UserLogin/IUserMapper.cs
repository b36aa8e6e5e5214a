/*
 * Data mapper for User that also returns an Isvr for a benutzer name and a Benu from a filter
 * list.
 */
using System.Collections.Generic;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public interface IUserMapper : IDatenMapper<User>
    {
        Isvr HoleServerUndDatenbank(ServerParameter serverParameter, string benutzer);
        Benu HoleBenutzer(ServerParameter serverParameter, List<Filterkriterium> filter);
    }
}
