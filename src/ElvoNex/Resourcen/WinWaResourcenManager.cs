/*
 * Looks up texts by key in one shared resource set, each instance with its own culture taken from
 * a language code and falling back to German. StaticsResourcen holds a single instance, so a
 * culture set on it holds for every caller that reads through it.
 */
using System.Globalization;
using System.Resources;

namespace ElvoNex.Resourcen
{
    public interface IWinWaResourcenManager
    {
        /// <summary>
        /// Chooses the language of later lookups; null or an unknown language means German.
        /// </summary>
        void SetzeKulturAusSprache(string sprache);

        string this[string schluessel] { get; }
    }

    /// <summary>
    /// Looks texts up in the library's resource file WinWaResourcenManager.resx (German).
    /// </summary>
    public class WinWaResourcenManager : IWinWaResourcenManager
    {
        private static readonly ResourceManager _ResourceManager = new ResourceManager(typeof(WinWaResourcenManager));
        private CultureInfo _Kultur = CultureInfo.GetCultureInfo("de-DE");

        public static WinWaResourcenManager ErstelleResourcenManager(string sprache)
        {
            var resourcenManager = new WinWaResourcenManager();
            resourcenManager.SetzeKulturAusSprache(sprache);
            return resourcenManager;
        }

        public void SetzeKulturAusSprache(string sprache)
        {
            try
            {
                // Blank input means German; an unknown name throws CultureNotFoundException, which
                // falls back to German as well.
                _Kultur = CultureInfo.GetCultureInfo(string.IsNullOrWhiteSpace(sprache) ? "de-DE" : sprache);
            }
            catch (CultureNotFoundException)
            {
                _Kultur = CultureInfo.GetCultureInfo("de-DE");
            }
        }

        public string this[string schluessel]
        {
            // ResourceManager gives null when neither this culture nor its fallbacks hold the key.
            get { return _ResourceManager.GetString(schluessel, _Kultur); }
        }
    }

    public static class StaticsResourcen
    {
        public static readonly IWinWaResourcenManager Resourcen = new WinWaResourcenManager();
    }
}
