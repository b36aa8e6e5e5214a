using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace ElvoNex
{
    public static class LoggingExtensions
    {
        public static string ErzeugeAusgabe<IDbParameter>(this IEnumerable<IDbParameter> liste)
        {
            if (liste == null)
                return string.Empty;
            var ausgabe = string.Empty;
            foreach (var parameter in liste)
            {
            }
            return ausgabe;
        }

        /// <summary>
        /// Lists the method, declaring type and line for every frame, starting with frame 0, which
        /// is this method. The line is 0 when no symbol information is present. On failure it
        /// returns a message text instead of throwing.
        /// </summary>
        public static string ErmittleStackTrace()
        {
            try
            {
                var abfrageIndex = 0;
                var abfrage = new StackFrame(abfrageIndex, true);
                var strings = new List<string>();
                // A frame beyond the top of the stack prints as "<null>", which ends the loop.
                while (abfrage.ToString().Trim() != "<null>")
                {
                    var method = abfrage.GetMethod();
                    var line = abfrage.GetFileLineNumber();
                    var zeile = $"{method.Name} --> {method.DeclaringType?.FullName ?? string.Empty} at line {line}";
                    strings.Add(zeile);
                    abfrage = new StackFrame(++abfrageIndex, true);
                }
                return string.Join("," + Environment.NewLine, strings);
            }
            catch (Exception ausnahme)
            {
                return "Fehler in LoggingExtensions --> ErmittleStackTrace. Der StackTrace konnte nicht ermittelt werden. " + ausnahme.Message;
            }
        }
    }
}
