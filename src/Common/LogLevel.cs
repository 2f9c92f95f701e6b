/*
 * Severity levels for logging, ordered from Debug 0 to Error 4.
 */
namespace Keysight.XFramework.Common
{
    public enum LogLevel
    {
        Debug,
        Npi,
        Info,
        Warning,
        Error
    }
}
