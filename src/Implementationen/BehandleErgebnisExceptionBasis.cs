/*
 * Turns exceptions caught in service operations into Ergebnis results. A non-fatal
 * ErgebnisException becomes a Fehlschlag carrying its Fehler. Any other exception, or a fatal one,
 * is logged with the caller's user id, or an empty id when no parameters exist, and becomes an
 * unexpected error with an empty message.
 */
using System;
using ElvoNex;
using GlobaleDefinitionen;

namespace Implementationen
{
    public abstract class BehandleErgebnisExceptionBasis
    {
        protected Ergebnis<T> _BehandleTypedException<T>(ServerParameter serverParameter, Exception exception)
        {
            var ergebnisException = exception as ErgebnisException;
            if (ergebnisException == null || ergebnisException.FatalFehlerhaft())
            {
                LogSchreiber.SchreibeException(exception, serverParameter == null ? string.Empty : serverParameter.UserId, "IPOS");
                return Ergebnis<T>.UnerwarteterFehler(string.Empty);
            }

            return Ergebnis<T>.Fehlschlag(ergebnisException.Fehler, default(T));
        }

        protected Ergebnis _BehandleException(ServerParameter serverParameter, Exception exception)
        {
            var ergebnisException = exception as ErgebnisException;
            if (ergebnisException == null || ergebnisException.FatalFehlerhaft())
            {
                LogSchreiber.SchreibeException(exception, serverParameter == null ? string.Empty : serverParameter.UserId, "IPOS");
                return Ergebnis.UnerwarteterFehler(string.Empty);
            }

            return Ergebnis.Fehlschlag(ergebnisException.Fehler);
        }

        /// <summary>
        /// Converts an untyped result into a typed one. A result reporting Fehlerhaft becomes a
        /// Fehlschlag with the same Fehler and default(T), and any other result becomes
        /// UnerwarteterFehler carrying its Fehler.
        /// </summary>
        protected Ergebnis<T> _GibTypedFehlermeldungZurueck<T>(Ergebnis ergebnis)
        {
            return !ergebnis.Fehlerhaft()
                ? Ergebnis<T>.UnerwarteterFehler(ergebnis.Fehler)
                : Ergebnis<T>.Fehlschlag(ergebnis.Fehler, default(T));
        }
    }
}
