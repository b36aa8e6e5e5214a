/*
 * Runs a function against a database access object inside a System.Transactions scope and returns
 * an error object instead of letting an exception escape. The outermost call opens the scope,
 * creates the access object and stores both in the session's fields. A nested call made while that
 * call is running finds _TransactionCount above zero and reuses the stored access object, without
 * a new scope or a commit of its own. An error result or an exception skips Complete, so the scope
 * rolls back. The error is logged, and the finally block resets the shared state.
 */
using System;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
    {
    public class DbSession : IDbSession
        {
        /// <summary>
        /// Access object of the running outer transaction. Nested calls pass it to their function,
        /// and the outer call's finally clears it.
        /// </summary>
        private IDbZugriff _DbZugriff;
        /// <summary>
        /// Above zero while an outer call holds an open scope. Only the new-transaction path
        /// changes it, and it balances the change in its finally block.
        /// </summary>
        private int _TransactionCount;

        public IDbZugriff ErzeugeDbZugriff()
            {
            // Each outer transaction gets a fresh access object from the factory and disposes it
            // when the using block ends.
            return DatenzugriffFabrik.Erzeuge<IDbZugriff>();
            }

        public FehlerObjekt FuehreInTransaktionAus(Func<IDbZugriff, FehlerObjekt> func)
            {
            if (_TransactionCount > 0)
                {
                // In a nested call an error result is simply handed back to the enclosing
                // function; only the outermost call turns it into a rollback.
                return _FuehreMethodeInBestehenderTransaktionAus(func);
                }
            
            return _FuehreMethodeInNeuerTransaktionAus(func);
            }

        protected virtual FehlerObjekt _FuehreMethodeInBestehenderTransaktionAus(Func<IDbZugriff, FehlerObjekt> func)
            {
            return func(_DbZugriff);
            }

        // ReSharper disable once FunctionComplexityOverflow
        protected virtual FehlerObjekt _FuehreMethodeInNeuerTransaktionAus(Func<IDbZugriff, FehlerObjekt> func)
            {
            FehlerObjekt result = null;

            try
                {
                try
                    {
                    // Counted before the scope is created, so the finally below balances it on
                    // every path.
                    _TransactionCount++;
                    using (var transaction = _CreateTransactionScope())
                        {
                        using (var dbZugriff = ErzeugeDbZugriff())
                            {
                            _DbZugriff = dbZugriff;
                            // Raises the access object's own counter so that its IstInTransaktion
                            // is true while func runs; the finally block lowers it again.
                            _DbZugriff.TransaktionStartet();
                            result = func(dbZugriff);

                            // Throwing here skips transaction.Complete, so disposing the scope
                            // rolls back everything func did.
                            if (result != null && result.HatFehler())
                                {
                                throw new Exception(result.ToString());
                                }
                            }

                        // Reached only without an error result. The scope commits when it is
                        // disposed after Complete, and the access object has already been disposed
                        // by then.
                        transaction.Complete();
                        }
                    return result;
                    }
                catch (Exception exception)
                    {
                    LogSchreiber.SchreibeLogEintrag(LogLevel.Error, "Es ist ein Fehler in einer Transaktion aufgetreten.", "IPOS", "", exception);

                    // An error result from func takes precedence over a generic error object built
                    // from the exception; a result without errors does not, as the work was rolled
                    // back.
                    if (result != null && result.HatFehler())
                        return result;

                    return _ErzeugeFehlerObjektFuer(exception);
                    }
                }
            finally
                {
                _TransactionCount--;
                // Null when the scope or the database access could not be created.
                _DbZugriff?.TransaktionBeendet();
                _DbZugriff = null;
                }
            }

        private FehlerObjekt _ErzeugeFehlerObjektFuer(Exception exception)
            {
            // Wraps the exception in a single Fehler whose message includes exception.ToString(),
            // so the stack trace is part of the text.
            return new FehlerObjekt(new System.Collections.Generic.List<Fehler>()
                {
                    new Fehler()
                    {
                    Fehlermeldung =
                            string.Format("Es ist ein Fehler in einer Transaktion aufgetreten.\r\n{0}",
                                exception)
                    }
                });
            }

        /// <summary>
        /// Required joins an ambient transaction if one exists and otherwise starts a new one. It
        /// uses ReadCommitted isolation and the largest timeout the transaction manager allows.
        /// </summary>
        private System.Transactions.TransactionScope _CreateTransactionScope()
            {
            var options = new System.Transactions.TransactionOptions
                {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, 
                Timeout = System.Transactions.TransactionManager.MaximumTimeout
                };
            return new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, options);
            }
        }
    }
