/*
 * Orders log severities from Debug at 1 up to Immer at 6.
 */
namespace ElvoNex
{
    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        FatalError = 5,
        Immer = 6,
    }
}
