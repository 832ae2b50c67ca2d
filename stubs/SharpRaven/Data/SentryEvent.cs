// Stand-in for SharpRaven.Data.SentryEvent (Sentry error reporting): a message with its level and extra data.
namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(string message)
        {
            Message = message;
            Level = ErrorLevel.Error;
        }

        public string Message { get; private set; }

        public ErrorLevel Level { get; set; }

        public object Extra { get; set; }
    }
}
