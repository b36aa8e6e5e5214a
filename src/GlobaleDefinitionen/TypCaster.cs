using System;
using System.Globalization;

namespace GlobaleDefinitionen
{
    public static class TypCaster
    {
        /// <summary>
        /// Converts the stored text of an option; "1" and "true" are true, an empty or unreadable
        /// text gives the type's default.
        /// </summary>
        public static T CastStringToT1<T>(string wert)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)wert;
            }

            if (string.IsNullOrWhiteSpace(wert))
            {
                return default(T);
            }

            if (typeof(T) == typeof(bool))
            {
                return (T)(object)(wert.Trim() == "1" || wert.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
            }

            try
            {
                return (T)Convert.ChangeType(wert.Trim(), typeof(T), CultureInfo.GetCultureInfo("de-DE"));
            }
            catch (FormatException)
            {
                return default(T);
            }
        }
    }
}
