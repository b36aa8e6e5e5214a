/*
 * Runs a console demonstration against MySQL. After checking that the connection setting exists,
 * it switches the global data access to MySQL and builds one ServerParameter. It then passes that
 * parameter to three services in turn (options, macros, request log) and prints each result. Each
 * service is created with its parameterless constructor, so all they share is the global
 * connection choice and the parameter object. Save calls return a FehlerObjekt, which _Ergebnis
 * turns into "ok" or into its error text.
 */
using System;
using System.Configuration;
using System.Linq;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Implementationen;

namespace Beispiel
{
    /// <summary>
    /// Does the host's part: takes the settings, chooses the MySQL access, creates the services
    /// through their parameterless constructors and calls them.
    /// </summary>
    public static class Programm
    {
        public static int Main()
        {
            // IsNullOrEmpty treats an empty setting like a missing one. Either way the program
            // ends with exit code 1 before any service is created.
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["MySqlConnection"]))
            {
                Console.Error.WriteLine("Die Einstellung MySqlConnection fehlt in Beispiel.exe.config.");
                return 1;
            }

            // The global choice is set before the first service is constructed.
            Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
            var parameter = new ServerParameter { UserId = "beispiel", Editor = 1, Mandant = 1, Sprache = "de" };

            var optionen = new OptiImplementation();
            var option = new Opti { opti_mandant = 1, opti_option = 1000, opti_pcname = string.Empty, opti_bezeichnung = "Beispiel", opti_typ = "S", opti_wert = "Hallo" };
            Console.WriteLine("Option 1000 anlegen: " + _Ergebnis(optionen.SpeichereNeueOption(parameter, option)));
            Console.WriteLine("Option 1000 lesen: " + optionen.HoleStringWert(parameter, 1000));
            // The second Opti carries only the option number and the value "Welt". The read after
            // it shows which of the two stored values HoleStringWert returns for this parameter.
            Console.WriteLine("Option 1000 für User 1 speichern: " + _Ergebnis(optionen.Speichere(parameter, new Opti { opti_option = 1000, opti_wert = "Welt" })));
            Console.WriteLine("Option 1000 lesen: " + optionen.HoleStringWert(parameter, 1000));

            var makros = new MakroImplementation();
            makros.AktualisiereMakroEintrag(parameter, "Beispiel", "Ansicht", "<controls/>");
            Console.WriteLine("Makro Beispiel/Ansicht: " + makros.LadeMakroEintrag(parameter, "Beispiel", "Ansicht"));

            var requests = new ReqlImplementation();
            var reql = new Reql { reql_id = Guid.NewGuid(), reql_datum = DateTime.Now, reql_method = "POST", reql_controller = "Beispiel", reql_action = "Start" };
            Console.WriteLine("Request speichern: " + _Ergebnis(requests.Speichere(parameter, reql)));
            // Uses the Guid generated above to address the request that was just saved.
            requests.UpdateRequestLogForAcceptedResponse(parameter, reql.reql_id, "angenommen");
            // Asks for at most one search result with an empty search text. FirstOrDefault gives
            // null when nothing is found, and that is printed as a dash.
            var letzter = requests.HoleSuchergebnis(parameter, string.Empty, 1).FirstOrDefault();
            Console.WriteLine("Neuester Request: " + (letzter == null ? "-" : letzter.reql_statuscode + " " + letzter.reql_exception));
            return 0;
        }

        /// <summary>
        /// Reduces a FehlerObjekt to "ok" when HatFehler is false, and otherwise to its text.
        /// </summary>
        private static string _Ergebnis(FehlerObjekt fehler)
        {
            return fehler.HatFehler() ? fehler.ToString() : "ok";
        }
    }
}
