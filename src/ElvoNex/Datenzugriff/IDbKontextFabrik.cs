using System.Data.Common;
using System.Data.Entity;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
    /// <summary>
    ///     Schnittstelle für die Erstellung des DB-Kontext
    /// </summary>
    public interface IDbKontextFabrik
    {
        /// <summary> Erstellung DB-Kontext </summary>
        /// <typeparam name="T"> Generischer Typ des gewünschten geforderten DB-Kontext </typeparam>
        /// <param name="serverParameter">Serverparameter</param>
        /// <returns> Der DB-Kontext </returns>
        T Erstelle<T>(ServerParameter serverParameter) where T : DbContext;

        /// <summary> Erstellung DB-Kontext mit einer vorhandenen DB-Verbindung</summary>
        /// <typeparam name="T"> Generischer Typ des gewünschten geforderten DB-Kontext </typeparam>
        /// <param name="serverParameter">Die vorhandene DB-Verbindung</param>
        /// <returns> Der DB-Kontext </returns>
        T Erstelle<T>(DbConnection serverParameter);
    }
}
