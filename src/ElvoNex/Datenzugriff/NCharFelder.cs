/*
 * Keeps a fixed set of column names treated as NChar fields and derives from it the matching SQL
 * parameter names, then answers whether a given field or parameter name belongs to either set.
 * Both sets are static, so all instances share them, and every constructor call rebuilds and
 * reassigns them through _FuelleListe. Field lookups accept exact matches or, for longer prefixed
 * names, any name containing a listed field; parameter lookups accept listed field names or
 * derived parameter names.
 */
using System.Collections.Generic;


namespace ElvoNex.Datenzugriff
{
    public class NCharFelder : INCharFelder
    {
        /// <summary>
        /// These are static and replaced by each new instance, so every instance sees the sets
        /// built last.
        /// </summary>
        private static HashSet<string> _Feldliste;

        private static HashSet<string> _Parameterliste;

        #region Eigenschaften

        /// <summary>
        /// Returns the shared set itself, so changes made by a caller affect every instance.
        /// </summary>
        public HashSet<string> Feldliste
        {
            get { return _Feldliste; }
            private set { _Feldliste = value; }
        }

        public HashSet<string> Parameterliste
        {
            get { return _Parameterliste; }
            private set { _Parameterliste = value; }
        }

        #endregion

        #region Konstruktoren

        public NCharFelder()
        {
            _FuelleListe();
        }

        #endregion

        #region öffentliche Methoden
        /// <summary>
        /// The exact match is case-sensitive, because the set uses the default comparer. If the
        /// first '_' sits before index 5, or there is none (IndexOf gives -1), the name counts as a
        /// short name and is rejected. For example, "x.aein_typ" has '_' at index 6, so the
        /// substring loop finds "aein_typ" and returns true, while "a_typ" returns false.
        /// </summary>
        public bool IstDasFeldEinNChar(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (_Feldliste.Contains(name))
                return true;

            //Kurzname
            if (name.IndexOf('_') < 5)
                return false;

            // Linear scan over all entries, used only for names whose first underscore is at index
            // 5 or later.
            foreach (var ncharFeld in _Feldliste)
            {
                if (name.Contains(ncharFeld))
                    return true;
            }

            return false;
        }

        public bool IstDerParameterEinNChar(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            //Wenn der Feldname auch als ParameterName genutzt wird
            if (_Feldliste.Contains(name))
                return true;

            return _Parameterliste.Contains(name);

        }
        #endregion

        #region geschützte Methoden

        /// <summary>
        /// Builds the parameter names from the field list, so the field list must be filled first.
        /// </summary>
        private static void _FuelleListe()
        {
            _Feldliste = new HashSet<string>
                {
                    "aein_attribut", "aein_bereich", "aein_kategorie", "aein_key_aein", "aein_kontext", "aein_spalten", "aein_typ",
                    "aetg_groesse_eu", "aetg_groesse_uk", "aetg_groesse_us", "akzu_etikett", "alah_Lagerplatz", "attr_eveinheit",
                    "attr_farb_bez", "attr_farb_eas", "attr_farb_id", "attr_herst_artnr", "attr_katalog_bez", "attr_lief_artnr",
                    "attr_matr_bez", "attr_matr_id", "attr_noei_eigenschaft", "attr_oeas", "attr_ofedas", "attr_prospekt",
                    "attr_vers_vers", "attr_vland", "attr_wwsident", "aube_key_berechtigung", "bero_bez", "blan_kdap_name",
                    "blan_kdap_position", "blan_pofa_ort", "blga_bez", "blgp_bezeichnung", "blsk_bemerkung", "blze_buchtext",
                    "blze_infotext", "bute_bez", "cein_formular", "cein_kategorie", "cein_konstante", "dadk_auftragsnummer_kunde",
                    "dadk_auftragsnummer_lieferant", "dadk_dateiname", "dadk_gln_empfaenger", "dadk_gln_ersteller",
                    "dadk_gln_filiale", "dadk_gln_hersteller", "dadk_gln_kaeufer", "dadk_gln_lieferant",
                    "dadk_gln_rechnungsempfaenger", "dadk_gln_zentralregulierer", "dadk_lieferscheinnummer", "dadk_nachrichtenid",
                    "dadk_nachrichtentyp", "dadk_referenznummer", "dadk_version", "dadk_vertragsnummer",
                    "dadp_auftragsnummer_kunde", "dadp_auftragsnummer_lieferant", "dadp_lieferscheinnummer", "dadp_paketnummer",
                    "dadp_referenznummer", "daee_sortierung", "dauf_fehler", "desp_Kundenreferenz", "dsvr_feldliste",
                    "dsvr_rechnername", "dsvr_reportname", "eccl_bez", "eccl_gln", "eccl_id", "einst_bez", "einst_control",
                    "etgr_bez", "etgr_groesse", "etgr_kategorie", "exli_empfaenger", "exlo_empfaenger", "exlo_lieferant",
                    "exzl_lieferant", "fein_controltyp", "fein_datentyp", "fein_kategorie", "fein_key_fein", "fein_operator",
                    "fein_resourcekey", "ferg_bereich", "ferg_bezeichnung", "ferg_listentyp", "FERL_web_bez", "FHPT_web_bez",
                    "FKAT_web_bez", "fobe_key_berechtigung", "fobe_key_formular", "FUNT_web_bez", "impa_aktion",
                    "impa_gln_hersteller", "impa_lianr", "impa_libez", "impa_sais_bez", "impa_trademark", "impa_trademark_bez",
                    "impa_warengrp", "impa_warengrp_bez", "impg_ek_waehrung", "impg_groesse", "impg_vk_waehrung",
                    "impk_dateiname", "impk_empfaenger", "impk_ersteller", "impk_format", "impk_nachrichtennr",
                    "ivod_abrechnungsnummer", "ivod_dateiname", "ivod_kennzeichen", "ivod_version", "ivok_gln_lieferant",
                    "ivok_lief_name", "ivok_rechnungsnr", "ivok_rechnungsnr_lief", "ivok_waehrung", "ivom_rechnungsnr",
                    "ivop_artikelnr", "ivop_artikelspezifikation", "ivop_auftragsnummer", "ivop_bestellnummer", "ivop_bezeichnung",
                    "ivop_kommision", "ivop_lieferaderesse", "ivop_lieferschein_nr", "ivop_mengeneinheit", "ivop_rechnungsnr",
                    "ivor_kennzeichen", "ivor_rabattkenner", "ivor_rabatttext",  "ivor_rechnungsnr", "kdap_mail", "kdap_name",
                    "kdap_position", "kdap_telefon",  "kdat_bez", "kdat_gruppe", "kdte_bez", "kdzt_text", "lein_default_farb",
                    "lein_default_matr", "lein_default_wgru", "noei_eigenschaft", "ordk_auftragsnummer_haendler",
                    "ordk_auftragsnummer_lieferant", "ordk_dateiname", "ordk_dokumentencode", "ordk_empfaenger", "ordk_ersteller",
                    "ordk_format", "ordk_gln_kunde", "ordk_gln_lieferant", "ordk_gln_lieferort", "ordk_gln_rechnungsempfaenger",
                    "ordk_gln_verbundgruppe", "ordk_gln_warenempfaenger", "ordk_gln_zentralregulierung",
                    "ordk_interne_kundennummer", "ordk_katalognr", "ordk_nachrichtenid", "ordk_nachrichtentyp", "ordk_version",
                    "ordk_vertragsnummer_haendler", "ordk_vertragsnummer_lieferant", "ordp_aktion", "ordp_ek_waer",
                    "ordp_katalognr", "ordp_vk_waer", "osor_Meldung", "osor_ordernr", "osor_waehrung", "osor_xml",
                    "osvr_domainlogin", "osvr_login", "osvr_passwort", "pmak_bez", "pmak_filialen",
                    "pmak_memo", "prak_Bez", "prap_bez", "repo_id", "reql_action", "reql_controller",
                    "reql_device_id", "reql_exception", "reql_method", "reql_request", "reql_serverparameter", "rvwp_bemerkung",
                    "rvwp_bezeichnung", "stand_bez", "stand_control", "stand_wert", "sybe_key_berechtigung", "wezi_rechnungsnr_lief",
                    "lfkn_kundennummer"
                };

            _Parameterliste = _ErstelleParameterliste(_Feldliste);
        }

        /// <summary>
        /// A null input gives an empty set, and names that map to the same parameter collapse into
        /// one entry.
        /// </summary>
        private static HashSet<string> _ErstelleParameterliste(IEnumerable<string> feldliste)
        {
            var paraList = new HashSet<string>();
            if (feldliste == null)
                return paraList;

            foreach (var feld in feldliste)
            {
                paraList.Add(_ErstelleParameterName(feld));
            }

            return paraList;
        }

        private static string _ErstelleParameterName(string feldName)
        {
            string paraName = "";
            var teilListe = feldName.Split('_');

            foreach (var teil in teilListe)
            {
                paraName += teil.Substring(0, 1).ToUpper() + teil.Substring(1);
            }

            return string.Format("@{0}", paraName);
        }

        #endregion
    }
}
