/*
 * Gathers the error entries of an operation, each a message with an optional key and number;
 * HatFehler tells whether any entry exists, AddRange merges another object's entries, and ToString
 * joins the messages for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GlobaleDefinitionen
{
    public enum FehlerNummer
    {
        Keine = 0,
        Fehler_aus_Datenbank = 1,
    }

    public class Fehler
    {
        public string Schluessel { get; set; }

        public string Fehlermeldung { get; set; }

        public FehlerNummer Nummer { get; set; }
    }

    /// <summary>
    /// Collects the error messages of an operation; an empty object means success.
    /// </summary>
    public class FehlerObjekt
    {
        public FehlerObjekt()
        {
            Fehlermeldungen = new List<Fehler>();
        }

        public FehlerObjekt(string fehlermeldung)
            : this(fehlermeldung, null, FehlerNummer.Keine)
        {
        }

        public FehlerObjekt(string fehlermeldung, string schluessel, FehlerNummer nummer)
            : this()
        {
            // A single message makes an object that already counts as failed.
            Fehlermeldungen.Add(new Fehler { Schluessel = schluessel, Fehlermeldung = fehlermeldung, Nummer = nummer });
        }

        public FehlerObjekt(List<Fehler> fehler)
        {
            // The given list is kept, not copied, so later changes to it show here; null gives an
            // empty list.
            Fehlermeldungen = fehler ?? new List<Fehler>();
        }

        public List<Fehler> Fehlermeldungen { get; private set; }

        public int Count
        {
            get { return Fehlermeldungen.Count; }
        }

        public bool HatFehler()
        {
            return Fehlermeldungen.Any();
        }

        public void Add(Fehler fehler)
        {
            Fehlermeldungen.Add(fehler);
        }

        public void Add(string fehlermeldung)
        {
            Add(null, fehlermeldung);
        }

        public void Add(string schluessel, string fehlermeldung)
        {
            // Nummer stays Keine, the enum's zero value.
            Fehlermeldungen.Add(new Fehler { Schluessel = schluessel, Fehlermeldung = fehlermeldung });
        }

        public void AddRange(FehlerObjekt fehler)
        {
            // A null object adds nothing.
            if (fehler != null)
            {
                Fehlermeldungen.AddRange(fehler.Fehlermeldungen);
            }
        }

        public override string ToString()
        {
            // Keys and numbers are left out; there is one line per message, and no entries give an
            // empty string.
            return string.Join(Environment.NewLine, Fehlermeldungen.Select(f => f.Fehlermeldung));
        }
    }
}
