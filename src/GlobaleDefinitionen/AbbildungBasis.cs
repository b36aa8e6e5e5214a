using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// Spellings with and without umlauts are the same status, as are Not_updated and Neu (to be
    /// inserted) and Updated and Geändert (to be updated).
    /// </summary>
    public enum ElementStatus
    {
        Neu = 0,
        Not_updated = Neu,
        Unverändert = 1,
        Unveraendert = Unverändert,
        Geändert = 2,
        Geaendert = Geändert,
        Updated = Geändert,
        Geloescht = 3,
        Geladen = 4,
        Nicht_zu_aktualisieren_oder_einzufuegen = 5,
    }

    /// <summary>
    /// An object that a DatenMapper reads from and writes to a table.
    /// </summary>
    public interface IAbbildung
    {
        Dictionary<string, object> ID { get; }

        IComparable Kennzeichen { get; }

        object Schluessel { get; }

        string Bezeichnung { get; }

        ElementStatus Status { get; set; }

        byte Mandant { get; set; }
    }

    public abstract class AbbildungBasis : IAbbildung, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Dictionary<string, object> ID
        {
            get { return _ErmittleID(); }
        }

        public abstract IComparable Kennzeichen { get; }

        public abstract object Schluessel { get; }

        public abstract string Bezeichnung { get; }

        public ElementStatus Status { get; set; }

        public byte Mandant { get; set; }

        protected abstract Dictionary<string, object> _ErmittleID();

        /// <summary>
        /// Takes names and values in turn, for example ErzeugeID("Mandant", 1, "Option", 5).
        /// </summary>
        protected Dictionary<string, object> ErzeugeID(params object[] namenUndWerte)
        {
            var id = new Dictionary<string, object>();
            for (var i = 0; i + 1 < namenUndWerte.Length; i += 2)
            {
                id[namenUndWerte[i].ToString()] = namenUndWerte[i + 1];
            }

            return id;
        }

        protected bool CheckPropertyChanged<T>(string propertyName, ref T feld, T wert)
        {
            return CheckPropertyChanged(propertyName, ref feld, ref wert);
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged only when the value differs.
        /// </summary>
        protected bool CheckPropertyChanged<T>(string propertyName, ref T feld, ref T wert)
        {
            if (EqualityComparer<T>.Default.Equals(feld, wert))
            {
                return false;
            }

            feld = wert;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public abstract class PruefungBasis<T>
    {
        /// <summary>
        /// Runs every check of the element.
        /// </summary>
        public FehlerObjekt Pruefe(T element)
        {
            return FuehrePruefungenDurch(element, null);
        }

        /// <summary>
        /// Runs the checks of one property, or all of them when propertyName is null or empty.
        /// </summary>
        public abstract FehlerObjekt FuehrePruefungenDurch(T element, string propertyName);
    }
}
