/*
 * Data object for one log row: date, thread, level, logger name, entry text, exception text, user
 * and Mandant. Every property except Mandant is set through CheckPropertyChanged under its own
 * name. Equality and hash code are computed from these eight values, so two separately created
 * entries with identical content compare equal.
 */
using System;
using System.Collections.Generic;
using GlobaleDefinitionen;

namespace ElvoNex.Logging
{
    public class Log : AbbildungBasis, IEquatable<Log>
    {
        private DateTime _Datum;
        private string _Thread;
        private string _Level;
        private string _Logger;
        private string _Eintrag;
        private string _Exception;
        private string _User;

        protected override Dictionary<string, object> _ErmittleID()
        {
            // The id is built from the key "Log" and Bezeichnung, i.e. the date, a "-" and the
            // entry text.
            return ErzeugeID("Log", Bezeichnung);
        }

        /// <summary>
        /// Kennzeichen and Schluessel are empty for every entry, so they never tell log rows apart.
        /// </summary>
        public override IComparable Kennzeichen => string.Empty;

        public override object Schluessel => string.Empty;

        public override string Bezeichnung => $"{Datum}-{Eintrag}";

        public byte Mandant { get; set; }

        public DateTime Datum
        {
            get { return _Datum; }
            set { CheckPropertyChanged("Datum", ref _Datum, value); }
        }

        public string Thread
        {
            get { return _Thread; }
            set { CheckPropertyChanged("Thread", ref _Thread, value); }
        }

        public string Level
        {
            get { return _Level; }
            set { CheckPropertyChanged("Level", ref _Level, value); }
        }

        public string Logger
        {
            get { return _Logger; }
            set { CheckPropertyChanged("Logger", ref _Logger, value); }
        }

        public string Eintrag
        {
            get { return _Eintrag; }
            set { CheckPropertyChanged("Eintrag", ref _Eintrag, value); }
        }

        public string Exception
        {
            get { return _Exception; }
            set { CheckPropertyChanged("Exception", ref _Exception, value); }
        }

        public string User
        {
            get { return _User; }
            set { CheckPropertyChanged("User", ref _User, value); }
        }

        public override string ToString() => $"Datum {Datum}, Thread {Thread}, Logger {Logger}, User {User}, Eintrag {Eintrag}, Exception {Exception}";

        public bool Equals(Log other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Compares all seven fields plus Mandant; state held in the base class is not
            // compared.
            return _Datum.Equals(other._Datum) && string.Equals(_Thread, other._Thread) && string.Equals(_Level, other._Level) && string.Equals(_Logger, other._Logger) && string.Equals(_Eintrag, other._Eintrag) && string.Equals(_Exception, other._Exception) && string.Equals(_User, other._User) && Mandant == other.Mandant;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires an exact type match, so an instance of a derived type never equals a plain
            // Log.
            if (obj.GetType() != GetType())
                return false;
            return Equals((Log) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow in the multiply-by-397 chain wraps instead of throwing. Null strings
                // contribute 0, which fits string.Equals treating two nulls as equal.
                var hashCode = _Datum.GetHashCode();
                hashCode = (hashCode * 397) ^ (_Thread != null ? _Thread.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_Level != null ? _Level.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_Logger != null ? _Logger.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_Eintrag != null ? _Eintrag.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_Exception != null ? _Exception.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_User != null ? _User.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Mandant.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false for one null before it calls the
        /// virtual Equals, so these operators accept null operands.
        /// </summary>
        public static bool operator ==(Log left, Log right) => Equals(left, right);

        public static bool operator !=(Log left, Log right) => !Equals(left, right);
    }
}
