/*
 * Severity passed to Logger.Log; numbering starts at 1, so no level equals zero.
 */
namespace supervisionUI
{
    public enum LogLevel
    {
        INFO = 1,
        ERROR,
        WARNING,
        EXCEPTION
    }
}
