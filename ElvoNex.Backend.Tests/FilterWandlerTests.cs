/*
 * Checks how OptiImplementation expresses a key list as Filterkriterium objects, and how
 * FilterWandler turns them into a WHERE text with numbered parameters. The mapper subclass records
 * the filter without touching the database. The assembly attribute switches off parallel runs for
 * the whole test assembly, whose tests share the database and the static connection choice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;
using Implementationen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElvoNex.Backend.Tests
{
    public class FilterWandlerTests
    {
        /// <summary>
        /// Keeps the filter that OptiImplementation hands to its mapper.
        /// </summary>
        private class FilterMerkenderOptiMapper : OptiMapper
        {
            /// <summary>
            /// Set by the last HoleAlleFuerFilter call and null until then.
            /// </summary>
            public IList<Filterkriterium> Filter;

            public override ObservableCollection<Opti> HoleAlleFuerFilter(ServerParameter serverParameter, IList<Filterkriterium> filterkriterien)
            {
                Filter = filterkriterien;
                return new ObservableCollection<Opti>();
            }
        }

        [Fact]
        public void OptiKeyListenFilterWirdZuSqlUndParametern()
        {
            Anwendungsdaten.DbVerbindung = DatenbankVerbindung.MySql;
            var mapper = new FilterMerkenderOptiMapper();
            new OptiImplementation(mapper).HoleOptionenMitKeyListeFuer(new ServerParameter { Editor = 7 }, "5004,5008");

            var wandler = new FilterWandler();
            wandler.Wandle(mapper.Filter);

            // The keys become an IN list, and the user/PC pairs become two alternatives whose
            // parameters are numbered @FP1 to @FP4 in order.
            Assert.Equal("opti_option IN (5004,5008) AND ((opti_userid = @FP1 AND opti_pcname = @FP2) OR (opti_userid = @FP3 AND opti_pcname = @FP4))", wandler.WhereStatement);
            // Editor 7 arrives as a short, and the second pair uses 0 with an empty PC name.
            Assert.Equal(new Dictionary<string, object> { { "@FP1", (short)7 }, { "@FP2", "IPOS_RZ" }, { "@FP3", 0 }, { "@FP4", "" } }, wandler.Parameterliste);
        }
    }
}
