/*
 * Maps a request-log row whose Guid alone serves as Kennzeichen, Schluessel and identity, and
 * checks that this Guid is set. Isvr and Benu are plain holders for a dealer's server and database
 * and for a user's id, language and domain login, with no keys or checks.
 */
using System;
using System.Collections.Generic;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// One row of dbo.reql, the log of web requests.
    /// </summary>
    public class Reql : AbbildungBasis
    {
        public Guid reql_id { get; set; }
        public DateTime? reql_datum { get; set; }
        public string reql_serverparameter { get; set; }
        public string reql_method { get; set; }
        public short? reql_statuscode { get; set; }
        public string reql_controller { get; set; }
        public string reql_action { get; set; }
        public string reql_device_id { get; set; }
        public string reql_request { get; set; }
        public string reql_response { get; set; }
        public string reql_exception { get; set; }

        public override IComparable Kennzeichen => reql_id;

        public override object Schluessel => reql_id;

        /// <summary>
        /// For example, "GET" with controller "Kunde" and action "Liste" gives "GET Kunde/Liste".
        /// Null parts become empty text, so an empty row gives " /".
        /// </summary>
        public override string Bezeichnung => $"{reql_method} {reql_controller}/{reql_action}";

        protected override Dictionary<string, object> _ErmittleID()
        {
            return ErzeugeID("reql_id", reql_id);
        }
    }

    public class ReqlPruefung : PruefungBasis<Reql>
    {
        public override FehlerObjekt FuehrePruefungenDurch(Reql element, string propertyName)
        {
            var fehlerGesamt = new FehlerObjekt();
            // reql_id cannot be null, so an id that was never set holds Guid.Empty, and that is
            // the value this check rejects.
            if ((propertyName == "reql_id" || string.IsNullOrEmpty(propertyName)) && element.reql_id == Guid.Empty)
            {
                fehlerGesamt.Add("Request-Id fehlt!");
            }

            return fehlerGesamt;
        }
    }

    /// <summary>
    /// A row of dbo.isvr: the server and database of a dealer.
    /// </summary>
    public class Isvr
    {
        public string isvr_servername { get; set; }
        public string isvr_datenbankname { get; set; }
        public string isvr_haendlerid { get; set; }
    }

    /// <summary>
    /// A row of dbo.benu: a user of a dealer database.
    /// </summary>
    public class Benu
    {
        public short benu_userid { get; set; }
        public string benu_sprache { get; set; }
        public string benu_domainlogin { get; set; }
    }
}
