namespace TaltaTix.Log
{
    public enum LogLevel
    {
        Verbose = 10,
        Info = 20,
        Warning = 30,
        Error = 40
    }
}
