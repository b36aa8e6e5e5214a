using System;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// Outcome of a service call: success, an expected failure with its message, or an
    /// unexpected (fatal) failure.
    /// </summary>
    public class Ergebnis
    {
        protected bool _Fehlerhaft;
        protected bool _FatalFehlerhaft;

        public string Fehler { get; protected set; }

        public bool Fehlerhaft()
        {
            return _Fehlerhaft;
        }

        public bool FatalFehlerhaft()
        {
            return _FatalFehlerhaft;
        }

        public static Ergebnis Fehlschlag(string fehler)
        {
            return new Ergebnis { Fehler = fehler, _Fehlerhaft = true };
        }

        public static Ergebnis UnerwarteterFehler(string fehler)
        {
            return new Ergebnis { Fehler = fehler, _Fehlerhaft = true, _FatalFehlerhaft = true };
        }
    }

    public class Ergebnis<T> : Ergebnis
    {
        public T Wert { get; private set; }

        public static Ergebnis<T> Fehlschlag(string fehler, T wert)
        {
            return new Ergebnis<T> { Fehler = fehler, Wert = wert, _Fehlerhaft = true };
        }

        public new static Ergebnis<T> UnerwarteterFehler(string fehler)
        {
            return new Ergebnis<T> { Fehler = fehler, _Fehlerhaft = true, _FatalFehlerhaft = true };
        }
    }

    /// <summary>
    /// Thrown to end a service call with a failure whose message the caller may see.
    /// </summary>
    public class ErgebnisException : Exception
    {
        private readonly bool _Fatal;

        public ErgebnisException(string fehler, bool fatal = false)
            : base(fehler)
        {
            _Fatal = fatal;
        }

        public string Fehler
        {
            get { return Message; }
        }

        public bool FatalFehlerhaft()
        {
            return _Fatal;
        }
    }

    /// <summary>
    /// An expected failure, such as an unknown sort key.
    /// </summary>
    public class ErgebnisFehler : ErgebnisException
    {
        public ErgebnisFehler(string fehler)
            : base(fehler)
        {
        }
    }

    /// <summary>
    /// A CSV record that can carry its original line and the error of that line.
    /// </summary>
    public interface IStandardImportZeile
    {
        string Original { get; set; }

        string Fehler { get; set; }
    }
}
