/*
 * Rewrites SQL filter text so that encrypted columns are compared in decrypted form: each listed
 * column name is replaced by a DECRYPTBYKEY call cast to a character type. Replace matches plain,
 * case-sensitive substrings, so a name inside a longer identifier is rewritten too, and names in a
 * different letter case are left alone.
 */
using System;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace ElvoNex.Datenzugriff
{
    public static class FilterEncWandler
    {
        /// <summary>
        /// adre_firma is the one listed name that is a prefix of another (adre_firma2), and it goes
        /// through SafeReplace instead of Replace. The output still contains the column names, so
        /// passing it through again would wrap them a second time.
        /// </summary>
        public static string WandleFilter(string tabellenFeld)
        {
            return tabellenFeld.Replace("kund_kurz", "CAST(DECRYPTBYKEY(kund_kurz) AS CHAR(12))")
                               .Replace("kdap_name", "CAST(DECRYPTBYKEY(kdap_name) AS nvarchar(120))")
                               .Replace("adre_email", "CAST(DECRYPTBYKEY(adre_email) AS char(80))")
                               .Replace("adre_telefon", "CAST(DECRYPTBYKEY(adre_telefon) AS char(16))")
                               .SafeReplace("adre_firma", "CAST(DECRYPTBYKEY(adre_firma) AS varchar(60))", true)
                               .Replace("adre_firma2", "CAST(DECRYPTBYKEY(adre_firma2) AS varchar(60))")
                               .Replace("adre_name1", "CAST(DECRYPTBYKEY(adre_name1) AS varchar(60))")
                               .Replace("adre_name2", "CAST(DECRYPTBYKEY(adre_name2) AS varchar(60))")
                               .Replace("adre_strasse", "CAST(DECRYPTBYKEY(adre_strasse) AS char(30))")
                               .Replace("adre_plz", "CAST(DECRYPTBYKEY(adre_plz) AS char(8))")
                               .Replace("adre_ort", "CAST(DECRYPTBYKEY(adre_ort) AS CHAR(30))");
        }

        /// <summary>
        /// Yields the decrypted postcode, trimmed and with dots removed, when ISNUMERIC accepts it,
        /// and NULL otherwise, so non-numeric postcodes match no comparison.
        /// </summary>
        public static string WandleFilterAdrePlzKundSuch(string tabellenFeld)
        {
            return tabellenFeld
                .Replace("adre_plz", "(CASE WHEN ISNUMERIC(CAST(DECRYPTBYKEY(adre_plz) AS char(8))) = 1 THEN LTRIM(RTRIM(REPLACE( CAST(DECRYPTBYKEY(adre_plz) AS char(8)), '.', ''))) ELSE null END)");
        }
    }
}
