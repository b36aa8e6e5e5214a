/*
 * Declares an executor that takes a T1 and returns a T2, which must be a class with a
 * parameterless constructor.
 */
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    public interface ISpAusfuehrer<T1, T2>
        where T2 : class, new()
    {
        void InitialisiereAusfuehrer(IDbZugriff dbZugriff);

        T2 Execute(ServerParameter serverParameter, T1 parameter);
    }
}
