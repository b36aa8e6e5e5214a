/*
 * Wraps any SQL statement so that the batch first opens a certificate-protected symmetric key,
 * runs the statement and then closes the key again.
 */
namespace ElvoNex.Backend.Basis
{
    public static class EncryptionMapperHelper
    {
        public static string SqlKeyOpen = "OPEN SYMMETRIC KEY [KEY_FENNEBEX_DSGVO] DECRYPTION BY CERTIFICATE CERT_FENNEBEX_DSGVO;";
        public static string SqlKeyClose = "CLOSE SYMMETRIC KEY [KEY_FENNEBEX_DSGVO];";

        public static string PasseStatementAn(string statement)
        {
            return $"{SqlKeyOpen} {statement}; {SqlKeyClose}";
        }
    }
}
