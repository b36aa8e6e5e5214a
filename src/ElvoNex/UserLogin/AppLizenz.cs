/*
 * Data object for an app licence count per Mandant. Its id is built only from Mandant, and
 * Kennzeichen, Schluessel and Bezeichnung are always empty.
 */
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public class AppLizenz : AbbildungBasis
    {
        public byte AnzahlUmsatzapp { get; set; }
        public byte Mandant { get; set; }
        public string Modulname { get; set; }
        public string Uuid { get; set; }
        protected override System.Collections.Generic.Dictionary<string, object> _ErmittleID() => ErzeugeID("Mandant", Mandant);
        public override System.IComparable Kennzeichen => string.Empty;
        public override object Schluessel => string.Empty;
        public override string Bezeichnung => string.Empty;
    }
}
