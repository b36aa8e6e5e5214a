using System;
using System.Collections.Generic;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// One row of dbo.opti: the value of an option for a Mandant, a user and a computer name.
    /// </summary>
    public class Opti : AbbildungBasis
    {
        public byte opti_mandant { get; set; }
        public short opti_option { get; set; }
        public short opti_userid { get; set; }
        public string opti_pcname { get; set; }
        public string opti_bezeichnung { get; set; }
        public string opti_typ { get; set; }
        public string opti_wert { get; set; }
        public short opti_editor { get; set; }
        public DateTime opti_editdat { get; set; }
        public bool? opti_systemweit { get; set; }

        public override IComparable Kennzeichen => opti_option;

        public override object Schluessel => ID;

        public override string Bezeichnung => opti_bezeichnung;

        protected override Dictionary<string, object> _ErmittleID()
        {
            return ErzeugeID("opti_mandant", opti_mandant, "opti_option", opti_option, "opti_userid", opti_userid, "opti_pcname", opti_pcname);
        }

        /// <summary>
        /// A new option needs its key fields and passes the OptiPruefung.
        /// </summary>
        public bool IstGueltig()
        {
            return opti_mandant > 0 && opti_option > 0 && opti_userid >= 0 && !new OptiPruefung().Pruefe(this).HatFehler();
        }

        public override string ToString()
        {
            return $"Mandant {opti_mandant}, Option {opti_option}, User {opti_userid}, PC {opti_pcname}, Typ {opti_typ}, Wert {opti_wert}";
        }
    }

    public class OptiPruefung : PruefungBasis<Opti>
    {
        public override FehlerObjekt FuehrePruefungenDurch(Opti element, string propertyName)
        {
            var fehlerGesamt = new FehlerObjekt();
            // The computer name is part of the key; the rows of user 0 have an empty one.
            if ((propertyName == "opti_pcname" || string.IsNullOrEmpty(propertyName)) && element.opti_pcname == null)
            {
                fehlerGesamt.Add("PC-Name fehlt!");
            }

            return fehlerGesamt;
        }
    }
}
