/*
 * Data mapper for Log entries that also returns a string for a userId, looked up with
 * ServerParameter.
 */
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace ElvoNex.Logging
{
    public interface ILogMapper : IDatenMapper<Log>
    {
       string HoleAktuellenFehlerFuerBenutzer(ServerParameter serverParameter, string userId);
    }
}
