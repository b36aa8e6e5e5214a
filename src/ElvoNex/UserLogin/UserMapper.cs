/*
 * Maps isvr and benu rows onto User objects and hands back their Isvr or Benu parts. Both queries
 * are SELECT *, and each row goes through the single ErzeugeDatenObjektAus. After that, only the
 * fields belonging to the queried table are copied into the returned object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public class UserMapper : DatenMapper<User>, IUserMapper
    {
        private string _SqlHolerFuerBenutzer;
        private string _SqlSelectAlleBenu;

        protected override void _DefiniereGenerierteSqlStatements()
        {
            // Matches a dealer row when the login starts with its isvr_haendlerid. For @Benutzer
            // "AB12user" and isvr_haendlerid "AB12", LEN gives 4 and SUBSTRING yields "AB12". LEN
            // ignores trailing spaces, and several dealer ids can match one login.
            _SqlHolerFuerBenutzer = @"SELECT * FROM dbo.isvr WHERE isvr_haendlerid = SUBSTRING(@Benutzer, 1, LEN(isvr_haendlerid))";
            _SqlSelectAlleBenu = @"SELECT * FROM dbo.benu";
        }

        public Isvr HoleServerUndDatenbank(ServerParameter serverParameter, string benutzer)
        {
            IDataParameter[] parameter =
            {
                Abfragen.ErzeugeParameter("@Benutzer", benutzer),
            };

            var ergebnis = _FuehreSqlStatementAus(serverParameter, parameter, _SqlHolerFuerBenutzer);
            // There is no ORDER BY, so with several matching rows the one taken is whichever the
            // database returns first.
            var eintrag = ergebnis.FirstOrDefault();

            if(eintrag == null)
            {
                return null;
            }

            // Only the three isvr fields are copied; the benu fields of the mapped User are not
            // used.
            return new Isvr
            {
                isvr_servername = eintrag.Servername,
                isvr_datenbankname = eintrag.Datenbankname,
                isvr_haendlerid = eintrag.Haendlerid,
            };
        }

        public Benu HoleBenutzer(ServerParameter serverParameter, List<Filterkriterium> filter)
        {
            // The filter is passed with the unfiltered benu select to the base helper, and only
            // the first row is taken.
            var ergebnis = _HoleAlleFuerFilter(serverParameter, filter, _SqlSelectAlleBenu);
            var eintrag = ergebnis.FirstOrDefault();

            if(eintrag == null)
            {
                return null;
            }

            return new Benu
            {
                benu_userid = eintrag.Userid,
                benu_sprache = eintrag.Sprache,
                benu_domainlogin = eintrag.Domainlogin,
            };
        }

        protected override void _PruefeSchluesselFelder(User element)
        {
            // Rejects null, empty or whitespace-only dealer ids, the value User builds its ID
            // from.
            if(string.IsNullOrWhiteSpace(element.Haendlerid))
            {
                throw new ArgumentException();
            }
        }

        public override User ErzeugeDatenObjektAus(IDataRecord datensatz)
        {
            return new User
            {
                Servername = _ErmittleWert<string>(datensatz, "isvr_servername"),
                Datenbankname = _ErmittleWert<string>(datensatz, "isvr_datenbankname"),
                Haendlerid = _ErmittleWert<string>(datensatz, "isvr_haendlerid"),
                Userid = _ErmittleWert<short>(datensatz, "benu_userid"),
                Domainlogin = _ErmittleWert<string>(datensatz, "benu_domainlogin"),
                Sprache = _ErmittleWert<string>(datensatz, "benu_sprache"),
                Status = ElementStatus.Geladen,
            };
        }

        protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(User element)
        {
            throw new System.NotImplementedException();
        }

        protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(User element)
        {
            throw new System.NotImplementedException();
        }
    }
}
