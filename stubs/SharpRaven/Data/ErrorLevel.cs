// Stand-in for SharpRaven.Data.ErrorLevel (Sentry error reporting): the level of a captured event.
namespace SharpRaven.Data
{
    public enum ErrorLevel
    {
        Fatal,
        Error,
        Warning,
        Info,
        Debug
    }
}
