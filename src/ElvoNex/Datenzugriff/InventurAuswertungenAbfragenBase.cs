/*
 * Maps the name of a sort criterion to the column that derived query classes order inventory
 * reports by.
 */
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Datenzugriff
    {
    public class InventurAuswertungenAbfragenBase : AbfragenBase
        {
        /// <summary>
        /// Matching is exact and case-sensitive. An unknown key, including null, reaches the
        /// default branch and throws ErgebnisFehler. For example, "Farbe" gives aaus_farbbez.
        /// </summary>
        protected string _ErmittleSortierungSpalteAnhandEnum(string key)
            {
            switch (key)
                {
                case "Artikelnr":
                    return "agru_anr";
                case "Bestellnummer":
                    return "aaus_lianr";
                case "Modell":
                    return "agru_libez";
                case "Erlebnis":
                    return "agru_erlebnis";
                case "Filiale":
                    return "insb_key_inbe";
                case "Saison":
                    return "agru_saisbez";
                case "Farbe":
                    return "aaus_farbbez";
                case "Weite":
                    return "aaus_weite";
                case "Hersteller":
                    return "lief_kurz";
                case "Handelsmarke":
                    return "trmk_Bez";
                case "Warengruppe":
                    return "wgru_bez";
                default:
                    {
                    throw new ErgebnisFehler
                        (string.Format
                             ("Fehler in InventurAuswertungenAbfragenBase - _ErmittleSortierungSpalteAnhandEnum - SortierkriterienEnum '{0}' nicht verfügbar.",
                              key));
                    }
                }
            }
        }
    }
