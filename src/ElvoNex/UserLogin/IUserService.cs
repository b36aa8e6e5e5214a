/*
 * User service that returns a User or an Isvr from a domain login string; isvr defaults to null.
 */
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public interface IUserService : IImplementation<User>
    {
        User ErmittleUserFuerDomainlogin(string domainLogin, Isvr isvr = null);

        Isvr ErmittleDatenbank(string domainLogin);
    }
}
