/*
 * Reads app licences from the lize and licl tables and inserts licl rows on top of the generic
 * DatenMapper base. _DefiniereGenerierteSqlStatements fills the two select strings and the insert.
 * The two Ermittle methods that take only a ServerParameter check it and call _Initialisiere
 * before they run a select through the base helpers. Every result row, from either table, goes
 * through ErzeugeDatenObjektAus, so one AppLizenz shape carries both the licence count and the
 * module entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public class AppLizenzMapper : DatenMapper<AppLizenz>, IAppLizenzMapper
    {
        /// <summary>
        /// Select strings are assigned in _DefiniereGenerierteSqlStatements and stay null until
        /// that has run.
        /// </summary>
        private string _SqlSelectLize;
        private string _SqlSelectLicl;

        public ObservableCollection<AppLizenz> ErmittleAppLizenzen(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();

            return _FuehreSqlStatementAus(parameter, _SqlSelectLicl);
        }

        public byte ErmittleAnzahlAppLizenzen(ServerParameter parameter)
        {
            _PruefeServerParameter(parameter);
            _Initialisiere();

            var liste = _FuehreSqlStatementAus(parameter, _SqlSelectLize);
            // The lize select has no WHERE clause, so only the first returned row counts; an empty
            // table yields 0.
            var rows = liste.FirstOrDefault();
            
            if(rows == null)
            {
                return 0;
            }

            return rows.AnzahlUmsatzapp;
        }

        public ObservableCollection<AppLizenz> ErmittleAktivierteLizenzen(ServerParameter serverParameter, string modulname)
        {
            // Builds one Logisch equality criterion on licl_modulname for the given module name,
            // passed with the licl select to the base helper.
            IList<Filterkriterium> filter = new List<Filterkriterium>
            {
                new Filterkriterium
                {
                    Filtertyp = Filtertyp.Logisch,
                    Operator = Operator.Gleich,
                    Tabellenfeld = "licl_modulname",
                    Wert = modulname,
                },
            };

            return _HoleAlleFuerFilter(serverParameter, filter, _SqlSelectLicl);
        }

        public override AppLizenz ErzeugeDatenObjektAus(IDataRecord datensatz)
        {
            // The licl select aliases licl_mandant as Mandant, which is why Mandant is read under
            // that name; rows of the lize select carry only lize_anzahl_umsatzapp.
            return new AppLizenz
                   {
                       AnzahlUmsatzapp = _ErmittleWert<byte>(datensatz, "lize_anzahl_umsatzapp"),
                       Mandant = _ErmittleWert<byte>(datensatz, "Mandant"),
                       Modulname = _ErmittleWert<string>(datensatz, "licl_modulname"),
                       Uuid = _ErmittleWert<string>(datensatz, "licl_id"),
                       Status = ElementStatus.Geladen,
                   };
        }

        protected override void _DefiniereGenerierteSqlStatements()
        {
            _SqlSelectLize = @"SELECT lize_anzahl_umsatzapp FROM dbo.lize";
            _SqlSelectLicl = @"SELECT licl_mandant AS 'Mandant', licl_modulname, licl_id FROM dbo.licl";
            // Parameter names here must match those built in
            // _ErstelleParameterListeFuerSpeicherung.
            _SqlInsert = @"INSERT dbo.licl (licl_mandant, licl_modulname, licl_id) VALUES(@LiclMandant, @LiclModulname, @LiclId)";
        }

        protected override void _PruefeSchluesselFelder(AppLizenz element)
        {
            // Mandant is a byte, so this rejects only 0.
            if(element.Mandant < 1)
            {
                throw new ArgumentException();
            }
        }

        protected override void _SetzeAktuelleFehlermeldungenFuer(AppLizenz element)
        {
            // Replaces the error object with an empty one each time, so no errors carry over
            // between elements.
            AktuelleFehlermeldungen = new FehlerObjekt();
        }

        protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(AppLizenz element)
        {
            throw new System.NotImplementedException();
        }

        protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(AppLizenz element)
        {
            // Mandant, Modulname and Uuid feed the licl_mandant, licl_modulname and licl_id
            // columns of the insert.
            IDataParameter[] parameter =
            {
                Abfragen.ErzeugeParameter("@LiclMandant", element.Mandant),
                Abfragen.ErzeugeParameter("@LiclModulname", element.Modulname),
                Abfragen.ErzeugeParameter("@LiclId", element.Uuid),
            };

            return parameter;
        }
    }
}
