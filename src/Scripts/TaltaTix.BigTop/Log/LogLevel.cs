/*
 * Orders log levels by number, from Verbose at 10 to Error at 40, so a higher value means a more
 * severe level.
 */
namespace TaltaTix.Log
{
    public enum LogLevel
    {
        Verbose = 10,
        Debug = 15,
        Info = 20,
        Warning = 30,
        Error = 40
    }
}
