using System;

namespace GlobaleDefinitionen
{
    /// <summary>
    /// Describes the caller of a service: user, editor number, Mandant, database and language.
    /// </summary>
    public class ServerParameter
    {
        public string UserId { get; set; }

        public Int16 Editor { get; set; }

        public Byte Mandant { get; set; }

        public string DbServer { get; set; }

        public string DbName { get; set; }

        public string Sprache { get; set; }
    }

    public static class Settings
    {
        /// <summary>
        /// Server name that stands for the default database of the "DefaultConnection" app setting.
        /// </summary>
        public const string DefaultDb = "DefaultDb";
    }

    public enum ComputerRollen
    {
        IPOS,
    }

    public enum Tasks
    {
        Unknown,
        WebCamPrinterDownload,
        InletBildDownload,
    }

    /// <summary>
    /// Message carried by a service; no member is read yet.
    /// </summary>
    public class Nachricht
    {
    }
}
