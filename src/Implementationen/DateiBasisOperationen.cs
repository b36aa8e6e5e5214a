using System.IO;

namespace Implementationen
{
    public interface IDateiBasisOperationen
    {
        bool ExistiertDieDatei(string dateiname);

        void DateiLoeschen(string dateiname);

        void DateiKopieren(string quelle, string ziel);
    }

    public interface IVerzeichnisBasisOperationen
    {
        bool ExistiertDasVerzeichnis(string verzeichnis);

        void ErstelleVerzeichnis(string verzeichnis);

        /// <summary>
        /// The folder part of a file name; empty when the name has none.
        /// </summary>
        string BestimmeVerzeichnis(string dateiname);
    }

    public class DateiBasisOperationen : IDateiBasisOperationen
    {
        public bool ExistiertDieDatei(string dateiname)
        {
            return File.Exists(dateiname);
        }

        /// <summary>
        /// A missing file is no error.
        /// </summary>
        public void DateiLoeschen(string dateiname)
        {
            File.Delete(dateiname);
        }

        public void DateiKopieren(string quelle, string ziel)
        {
            File.Copy(quelle, ziel);
        }
    }

    public class VerzeichnisBasisOperationen : IVerzeichnisBasisOperationen
    {
        public bool ExistiertDasVerzeichnis(string verzeichnis)
        {
            // No folder part means the working folder, which exists.
            return string.IsNullOrEmpty(verzeichnis) || Directory.Exists(verzeichnis);
        }

        public void ErstelleVerzeichnis(string verzeichnis)
        {
            Directory.CreateDirectory(verzeichnis);
        }

        public string BestimmeVerzeichnis(string dateiname)
        {
            return Path.GetDirectoryName(dateiname);
        }
    }
}
