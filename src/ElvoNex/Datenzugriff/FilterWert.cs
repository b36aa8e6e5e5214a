/*
 * Gives a filter value value equality: two instances with an equal Wert and the same NChar flag
 * are equal and share a hash code, so they behave as equal dictionary keys or set members.
 */
using System;

namespace ElvoNex.Datenzugriff
    {
    public class FilterWert : IEquatable<FilterWert>
        {
        public object Wert { get; set; }

        public bool NChar { get; set; }

        public bool Equals(FilterWert other)
            {
            if (ReferenceEquals(null, other))
                {
                return false;
                }

            if (ReferenceEquals(this, other))
                {
                return true;
                }

            // The static object.Equals treats two null values as equal and compares other values
            // with Equals.
            return Equals(Wert, other.Wert) && NChar.Equals(other.NChar);
            }

        public override bool Equals(object obj)
            {
            if (ReferenceEquals(null, obj))
                {
                return false;
                }

            if (ReferenceEquals(this, obj))
                {
                return true;
                }

            // Compares exact runtime types, so an instance of a subclass never equals an instance
            // of the base class.
            if (obj.GetType() != GetType())
                {
                return false;
                }

            return Equals((FilterWert)obj);
            }

        public override int GetHashCode()
            {
            unchecked
                {
                // Both properties are settable, so changing one after the instance has been used
                // as a hash key changes its hash.
                return ((Wert != null ? Wert.GetHashCode() : 0) * 397) ^ NChar.GetHashCode();
                }
            }
        }
    }
