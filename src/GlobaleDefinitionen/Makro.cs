/*
 * Maps one saved form macro and checks it before use. Makro exposes its name as Kennzeichen and
 * Bezeichnung, its ID as Schluessel, and builds its identity from four columns. MakroPruefung
 * checks a single property, or every property when propertyName is null or empty, and reports a
 * blank name.
 */
using System;
using System.Collections.Generic;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// One row of dbo.makro: the saved controls of a form under a name, per editor and Mandant.
    /// </summary>
    public class Makro : AbbildungBasis
    {
        public string makro_bezeichnung { get; set; }
        public string makro_formular { get; set; }
        public short makro_editor { get; set; }
        public byte makro_mandant { get; set; }
        public string makro_formularcaption { get; set; }
        public string makro_controls { get; set; }
        public string makro_includes { get; set; }
        public string makro_excludes { get; set; }
        public DateTime makro_editdat { get; set; }

        public override IComparable Kennzeichen => makro_bezeichnung;

        public override object Schluessel => ID;

        public override string Bezeichnung => makro_bezeichnung;

        protected override Dictionary<string, object> _ErmittleID()
        {
            // The identity is given as column-name and value pairs: name, form, editor and
            // Mandant.
            return ErzeugeID("makro_bezeichnung", makro_bezeichnung, "makro_formular", makro_formular, "makro_editor", makro_editor, "makro_mandant", makro_mandant);
        }
    }

    public class MakroPruefung : PruefungBasis<Makro>
    {
        public override FehlerObjekt FuehrePruefungenDurch(Makro element, string propertyName)
        {
            var fehlerGesamt = new FehlerObjekt();
            // A name made only of spaces counts as missing, just like null or "".
            if ((propertyName == "makro_bezeichnung" || string.IsNullOrEmpty(propertyName)) && string.IsNullOrWhiteSpace(element.makro_bezeichnung))
            {
                fehlerGesamt.Add("Makrobezeichnung fehlt!");
            }

            return fehlerGesamt;
        }
    }
}
