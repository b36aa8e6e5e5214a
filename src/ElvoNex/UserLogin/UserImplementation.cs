/*
 * Resolves a domain login to a User in two steps through IUserMapper. The first step finds the
 * isvr entry that names the server, database and dealer id, looked up on the server in
 * Settings.DefaultDb unless the caller passes one. The second step reads the benu row for that
 * login on that server and database. If either lookup returns null the result is null; otherwise
 * both results are merged into one User.
 */
using System.Collections.Generic;
using GlobaleDefinitionen;
using Implementationen;

namespace ElvoNex.UserLogin
{
    public class UserImplementation : ImplementationenBasis<User, IUserMapper>, IUserService
    {
        /// <summary>
        /// Parameterless construction wires in a concrete UserMapper.
        /// </summary>
        public UserImplementation()
            : this(new UserMapper())
        {
        }

        public UserImplementation(IUserMapper mapper) : base(mapper)
        {
        }

        public UserImplementation(IUserMapper mapper, Datenzugriff. IDbSessionFactory sessionFactory)
            : base(mapper, sessionFactory)
        {
        }

        /// <summary>
        ///     Ermittelt den Benutzer zu dem Domainlogin wenn vorhanden. Wird er nur in einer Datenbank gefunden wird er als Erg.
        ///     zurück gegeben. Gibt es in keiner Datenbank einen User wird null zurück gegeben.
        /// </summary>
        public User ErmittleUserFuerDomainlogin(string domainLogin, Isvr isvr = null)
        {
            // A caller-supplied Isvr skips the lookup on the default server.
            var erg = isvr ?? ErmittleDatenbank(domainLogin);

            if(erg == null)
            {
                return null;
            }

            var benutzer = _ErmittleBenutzer(erg, domainLogin);

            if(benutzer == null)
            {
                return null;
            }

            return _ErstelleUserAus(erg, benutzer);
        }

        private User _ErstelleUserAus(Isvr db, Benu benutzer)
        {
            // Mandant is not set here and keeps its default of 0.
            return new User
            {
                Servername = db.isvr_servername,
                Datenbankname = db.isvr_datenbankname,
                Haendlerid = db.isvr_haendlerid,
                Userid = benutzer.benu_userid,
                Domainlogin = benutzer.benu_domainlogin,
                Sprache = benutzer.benu_sprache
            };
        }

        private Benu _ErmittleBenutzer(Isvr db, string domainLogin)
        {
            var filter = _ErstelleFilterFuerBenu(domainLogin);
            // The benu query runs on the server and database named in the isvr entry, not on the
            // default server.
            return Mapper.HoleBenutzer(new ServerParameter
            {
                DbServer = db.isvr_servername,
                DbName = db.isvr_datenbankname
            }, filter);
        }

        public Isvr ErmittleDatenbank(string domainLogin)
        {
            // Only DbServer is set; DbName keeps its default.
            return Mapper.HoleServerUndDatenbank(new ServerParameter
            {
                DbServer = Settings.DefaultDb
            }, domainLogin);
        }

        private List<Filterkriterium> _ErstelleFilterFuerBenu(string domainLogin)
        {
            return Filterkriterium.FilterkriterienFuer<Benu>(Filtertyp.Logisch, Operator.Gleich, b => b.benu_domainlogin, domainLogin);
        }
    }
}
