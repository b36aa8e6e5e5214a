/*
 * Describes one comma-separated customer row for the FileHelpers library, which maps the columns
 * to the public fields in declaration order, from Kundennummer to Geburtsdatum. Value equality
 * covers all 21 fields, and GetHashCode combines the same fields, so two rows with identical field
 * values compare equal and hash alike.
 */
using System;

using FileHelpers;

/// <summary>
/// Blank lines in the input are skipped rather than read as a record, and adding, removing or
/// reordering fields changes which column feeds which field.
/// </summary>
[DelimitedRecord(",")]
[IgnoreEmptyLines()]
public class KundenDatenImport: IEquatable<KundenDatenImport>
{
	/// <summary>
	/// Each field is quote-enclosed and trimmed on both sides before conversion, so a padded value
	/// such as 42 followed by spaces still reads as the int 42.
	/// </summary>
	[FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
	public int Kundennummer;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
	public int Loeschkennzeichen;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public int Anrede;


	[FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
	public string Titel;

	[FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
	public string Vorname;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Nachname;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Namensvorsatz;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Strasse;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Hausnummer;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Plz;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Stadt;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Land;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Postfach;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string PlzPostfach;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string StadtPostfach;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Telefon;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Mobil;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Fax;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Mail;

    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    public string Internet;

    /// <summary>
    /// The birth date column is read with the format yyyyMMdd, so 19800131 becomes 31 January 1980.
    /// </summary>
    [FieldQuoted()]
    [FieldTrim(TrimMode.Both)]
    [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
	public DateTime? Geburtsdatum;

    /// <summary>
    /// String fields compare ordinally and case-sensitively through string.Equals, with two nulls
    /// counting as equal, so Stadt values Berlin and berlin make rows differ.
    /// </summary>
    public bool Equals(KundenDatenImport other)
    {
        if (ReferenceEquals(null, other)) return false;
        if (ReferenceEquals(this, other)) return true;
        return Kundennummer == other.Kundennummer && Loeschkennzeichen == other.Loeschkennzeichen && Anrede == other.Anrede && string.Equals(Titel, other.Titel) && string.Equals(Vorname, other.Vorname) && string.Equals(Nachname, other.Nachname) && string.Equals(Namensvorsatz, other.Namensvorsatz) && string.Equals(Strasse, other.Strasse) && string.Equals(Hausnummer, other.Hausnummer) && string.Equals(Plz, other.Plz) && string.Equals(Stadt, other.Stadt) && string.Equals(Land, other.Land) && string.Equals(Postfach, other.Postfach) && string.Equals(PlzPostfach, other.PlzPostfach) && string.Equals(StadtPostfach, other.StadtPostfach) && string.Equals(Telefon, other.Telefon) && string.Equals(Mobil, other.Mobil) && string.Equals(Fax, other.Fax) && string.Equals(Mail, other.Mail) && string.Equals(Internet, other.Internet) && Geburtsdatum.Equals(other.Geburtsdatum);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact same runtime type, so an instance of a derived class never equals a
        // base instance, which keeps Equals symmetric.
        if (obj.GetType() != this.GetType()) return false;
        return Equals((KundenDatenImport) obj);
    }

    public override int GetHashCode()
    {
        // Folds the fields in the order Equals compares them, multiplying by 397 and XOR-ing the
        // next value, with null strings adding 0. For Kundennummer 1, Loeschkennzeichen 0 and
        // Anrede 2, the steps give 1, then 397, then 397*397 XOR 2 = 157611. Because the fields
        // are public and mutable, changing one after storing the object in a hash-based collection
        // changes its hash.
        int hashCode = Kundennummer;
        hashCode = (hashCode*397) ^ Loeschkennzeichen;
        hashCode = (hashCode*397) ^ Anrede;
        hashCode = (hashCode*397) ^ (Titel != null ? Titel.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Vorname != null ? Vorname.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Nachname != null ? Nachname.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Namensvorsatz != null ? Namensvorsatz.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Strasse != null ? Strasse.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Hausnummer != null ? Hausnummer.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Plz != null ? Plz.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Stadt != null ? Stadt.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Land != null ? Land.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Postfach != null ? Postfach.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (PlzPostfach != null ? PlzPostfach.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (StadtPostfach != null ? StadtPostfach.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Telefon != null ? Telefon.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Mobil != null ? Mobil.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Fax != null ? Fax.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Mail != null ? Mail.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Internet != null ? Internet.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ Geburtsdatum.GetHashCode();
        return hashCode;
    }
}
