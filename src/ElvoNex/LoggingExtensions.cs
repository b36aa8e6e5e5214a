/*
 * Helpers for log text. ErmittleStackTrace builds a readable call stack without needing an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace ElvoNex
{
    public static class LoggingExtensions
    {
        public static string ErzeugeAusgabe<T>(this IEnumerable<T> liste)
        {
            if (liste == null)
                return string.Empty;
            var ausgabe = string.Empty;
            foreach (var parameter in liste)
            {
            }
            return ausgabe;
        }

        public static string ErmittleStackTrace()
        {
            try
            {
                var stackFrameIndex = 0;
                // Index 0 is this method itself, so it appears as the first line of the result.
                var stackFrame = new StackFrame(stackFrameIndex, true);
                var zeilen = new List<string>();
                // Walks up one frame at a time and stops at the first frame whose text is
                // "<null>".
                while (stackFrame.ToString().Trim() != "<null>")
                {
                    var method = stackFrame.GetMethod();
                    var line = stackFrame.GetFileLineNumber();
                    var zeile = $"{method.Name} --> {method.DeclaringType?.FullName ?? string.Empty} at line {line}";
                    zeilen.Add(zeile);
                    stackFrame = new StackFrame(++stackFrameIndex, true);
                }
                return string.Join("," + Environment.NewLine, zeilen);
            }
            catch (Exception ausnahme)
            {
                // Any failure returns a German error text with the exception message instead of a
                // stack trace.
                return "Fehler in LoggingExtensions --> ErmittleStackTrace. Der StackTrace konnte nicht ermittelt werden. " + ausnahme.Message;
            }
        }
    }
}
