/*
 * Reads values from appSettings, including an integer variant that falls back to a default.
 */
using System;
using System.Configuration;

namespace ElvoNex.Datenzugriff
    {
    public static class KonfigurationsManager
        {
        public static int Lies( string name, int standardwert )
            {
            var result = Lies( name );
            Int32 wert = 0;

            if( !string.IsNullOrEmpty( result ) )
                {
                Int32.TryParse( result, out wert );
                }

            // Zero stands for missing, unparsable or zero, so a configured "0" or "abc" both give
            // standardwert.
            if( !wert.Equals( 0 ) )
                {
                return wert;
                }

            return standardwert;
            }

        public static string Lies(string name)
            {
            // Returns null when the key is missing.
            return ConfigurationManager.AppSettings[name];
            }

        }
    }
