/*
 * Tests FuehreInTransaktionAus on a session from DbSessionFactory. The delegate receives an
 * IDbZugriff, and _Speichere hands it to a ReqlImplementation so the reql row is written inside
 * that transaction. _Aktionen lists the saved actions in sorted order, which shows which
 * transactions were committed and which were rolled back.
 */
using System;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

namespace ElvoNex.Backend.Tests
{
    public class TransaktionTests
    {
        public TransaktionTests()
        {
            Datenbank.Leere("reql");
        }

        private static FehlerObjekt _Speichere(IDbZugriff dbZugriff, string aktion)
        {
            var service = new ReqlImplementation(new ReqlMapper());
            // The service writes through the session's IDbZugriff and so takes part in its
            // transaction.
            service.InitialisiereImplementation(dbZugriff);
            return service.Speichere(Datenbank.Parameter, new Reql { reql_id = Guid.NewGuid(), reql_method = "POST", reql_action = aktion });
        }

        private static object _Aktionen()
        {
            return Datenbank.Wert("SELECT GROUP_CONCAT(reql_action ORDER BY reql_action) FROM reql");
        }

        [Fact]
        public void TransaktionBestaetigtOderVerwirft()
        {
            var session = new DbSessionFactory().CreateSession();

            var ergebnis = session.FuehreInTransaktionAus(db =>
            {
                _Speichere(db, "aussen");
                // The inner call runs inside the outer transaction, and both rows are committed.
                return session.FuehreInTransaktionAus(innen => _Speichere(innen, "innen"));
            });
            Assert.False(ergebnis.HatFehler());
            Assert.Equal("aussen,innen", _Aktionen());

            ergebnis = session.FuehreInTransaktionAus(db =>
            {
                Assert.False(_Speichere(db, "fehler").HatFehler());
                // Returning a FehlerObjekt with a message rolls back the row saved before it, and
                // that message becomes the result.
                return new FehlerObjekt("abgelehnt");
            });
            Assert.Equal("abgelehnt", ergebnis.ToString());

            ergebnis = session.FuehreInTransaktionAus(db =>
            {
                Assert.False(_Speichere(db, "ausnahme").HatFehler());
                // The exception is caught and returned as the result's text, and the row is rolled
                // back.
                throw new InvalidOperationException("kaputt");
            });
            Assert.Contains("kaputt", ergebnis.ToString());

            // Work without errors whose transaction is rolled back before the commit.
            ergebnis = session.FuehreInTransaktionAus(db =>
            {
                _Speichere(db, "abgebrochen");
                // This rolls back the ambient System.Transactions transaction from inside the
                // delegate.
                System.Transactions.Transaction.Current.Rollback();
                return new FehlerObjekt();
            });
            // Although the delegate returned no error, the result reports one, because the commit
            // could not happen.
            Assert.True(ergebnis.HatFehler());
            // Only the rows of the first, nested transaction remain; "fehler", "ausnahme" and
            // "abgebrochen" were all rolled back.
            Assert.Equal("aussen,innen", _Aktionen());
        }
    }
}
