/*
 * Reads named application settings from the appSettings section of the configuration file. Each
 * public accessor passes its key to one shared reader. That reader logs and throws a
 * ConfigurationErrorsException when the value is missing, empty or whitespace, so a caller never
 * receives a blank setting.
 */
using System;
using System.Configuration;

namespace ElvoNex
{
    public class ApplicationSettings : Implementationen.Basisoperationen.IApplicationSettings
    {
        /// <summary>
        /// These keys are looked up in appSettings. They are internal and not readonly, so other
        /// code in the assembly can change which key an accessor reads.
        /// </summary>
        internal string _EintragFuerWebKatalogUri = "WebKatalogUri";
        internal string _EintragFuerTransferPfadFuerEdifact = "TransferPfadFuerEdifact";
        internal string _EintragFuerBildpfadBasis = "BildpfadBasis";
        internal string _EintragFuerSchaufensterUploadUri = "SchaufensterUploadUri";
        internal string _EintragFuerSchaufensterAbrufUri = "SchaufensterAbrufUri";
        internal string _EintragFuerTransferPfad = "TransferPfad";
        internal string _EintragFuerBteFtpTransferPfad = "BteFtpTransferPfad";

        public string WebCatalogUri() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerWebKatalogUri);
        public string TransferPfadFuerEdifact() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerTransferPfadFuerEdifact);

        public string EintragFuerBteFtpTransferPfad() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerBteFtpTransferPfad);
        public string BildpfadBasisFuerEdifact() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerBildpfadBasis);
        public string SchaufensterUploadUri() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerSchaufensterUploadUri);
        public string SchaufensterAbrufUri() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerSchaufensterAbrufUri);
        public string TransferPfad() => _LiesDenWertAusDerKonfigurationsdateiFuer(_EintragFuerTransferPfad);


        /// <summary>
        /// Returns the raw value for the key. A null, empty or whitespace-only value never reaches
        /// the return, because _Logge throws first.
        /// </summary>
        private string _LiesDenWertAusDerKonfigurationsdateiFuer(string eintrag)
        {
            string rueckgabe = ConfigurationManager.AppSettings[eintrag];

            if (string.IsNullOrWhiteSpace(rueckgabe))
            {
                _Logge("Die Anwendungseinstellung \"" + eintrag + "\" wurde nicht gefunden!");
            }

            return rueckgabe;
        }

        /// <summary>
        /// Logs the exception under user "System" and source "ApplicationSettings" before throwing
        /// it, so every missing setting is recorded even if a caller catches the exception.
        /// </summary>
        private void _Logge(string meldung)
        {
            Exception exception = new ConfigurationErrorsException(meldung);
            LogSchreiber.SchreibeException(exception, "System", "ApplicationSettings");
            throw exception;
        }
    }
}
