/*
 * Holds one login's server, database, dealer id, user id, domain login and language, plus a
 * Mandant byte. Each string property and Userid passes its new value through CheckPropertyChanged
 * from AbbildungBasis along with its property name, while Mandant is a plain auto-property. The
 * base identity comes from Haendlerid, but Kennzeichen and Schluessel both return Domainlogin.
 * Equality, hashing and the == and != operators all compare the same seven values.
 */
using System;
using System.Collections.Generic;
using GlobaleDefinitionen;

namespace ElvoNex.UserLogin
{
    public class User : AbbildungBasis, IEquatable<User>
    {
        private string _Servername;
        private string _Datenbankname;
        private string _Haendlerid;
        private short _Userid;
        private string _Domainlogin;
        private string _Sprache;

        protected override Dictionary<string, object> _ErmittleID()
        {
            // The base ID dictionary is built from the name "Haendlerid" paired with its current
            // value.
            return ErzeugeID(new object[] {"Haendlerid", Haendlerid});
        }

        public byte Mandant { get; set; }
        

        public string Servername {
            get { return _Servername; }
            set { CheckPropertyChanged("Servername", ref _Servername, ref value); }
        }

        public string Datenbankname {
            get { return _Datenbankname; }
            set { CheckPropertyChanged("Datenbankname", ref _Datenbankname, ref value); }
        }

        public string Haendlerid {
            get { return _Haendlerid; }
            set { CheckPropertyChanged("Haendlerid", ref _Haendlerid, ref value); }
        }

        public short Userid {
            get { return _Userid; }
            set { CheckPropertyChanged("Userid", ref _Userid, ref value); }
        }

        public string Domainlogin {
            get { return _Domainlogin; }
            set { CheckPropertyChanged("Domainlogin", ref _Domainlogin, ref value); }
        }

        public string Sprache {
            get { return _Sprache; }
            set { CheckPropertyChanged("Sprache", ref _Sprache, ref value); }
        }

        public override IComparable Kennzeichen
        {
            get { return Domainlogin; }
        }
        
        public override object Schluessel
        {
            get { return Domainlogin; }
        }

        public override string Bezeichnung
        {
            // Example: Servername "S1" and Datenbankname "D1" give "Server S1, Datenbank D1".
            get { return $"Server {Servername}, Datenbank {Datenbankname}"; }
        }

        
        public override string ToString()
        {
            return $"Server {Servername}, Datenbank {Datenbankname}, HändlerId {Haendlerid}, Domainlogin {Domainlogin}, UserId {Userid}, Sprache {Sprache}";
        }

        public bool Equals(User other)
        {
            if(ReferenceEquals(null, other)) return false;
            if(ReferenceEquals(this, other)) return true;
            // string.Equals compares ordinally and case-sensitively and treats two nulls as equal;
            // Mandant is compared through its property.
            return string.Equals(_Servername, other._Servername) && string.Equals(_Datenbankname, other._Datenbankname) && string.Equals(_Haendlerid, other._Haendlerid) && _Userid == other._Userid && string.Equals(_Domainlogin, other._Domainlogin) && string.Equals(_Sprache, other._Sprache) && Mandant == other.Mandant;
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj)) return false;
            if(ReferenceEquals(this, obj)) return true;
            // Exact runtime type check, so a User and an instance of a subclass never compare
            // equal through this overload.
            if(obj.GetType() != this.GetType()) return false;
            return Equals((User) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication by 397 wrap on overflow instead of throwing, and
            // null strings contribute 0. Using the same seven values as Equals keeps equal users
            // on equal hashes. Changing any of them while the object sits in a hash-based
            // collection changes its hash.
            unchecked
            {
                var hashCode = (_Servername != null ? _Servername.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_Datenbankname != null ? _Datenbankname.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_Haendlerid != null ? _Haendlerid.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ _Userid.GetHashCode();
                hashCode = (hashCode*397) ^ (_Domainlogin != null ? _Domainlogin.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_Sprache != null ? _Sprache.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ Mandant.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(User left, User right)
        {
            // Resolves to the static object.Equals, which is true for two nulls, false for one
            // null, and otherwise calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(User left, User right)
        {
            return !Equals(left, right);
        }
    }
}
