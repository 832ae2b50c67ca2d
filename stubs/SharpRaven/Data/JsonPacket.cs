// Stand-in for SharpRaven.Data.JsonPacket and its user and context parts (Sentry error reporting): the event
// as it would be sent, filled from this machine and amended by BeforeSend.
using System;
using System.Text.Json;

namespace SharpRaven.Data
{
    public class JsonPacket
    {
        private readonly string eventId;
        private readonly SentryEvent sentryEvent;

        public JsonPacket(string eventId, SentryEvent sentryEvent)
        {
            this.eventId = eventId;
            this.sentryEvent = sentryEvent;
            User = new SentryUser { Id = Environment.UserName };
            Contexts = new Contexts();
            Contexts.OperatingSystem.Version = Environment.OSVersion.VersionString;
        }

        public SentryUser User { get; private set; }

        public Contexts Contexts { get; private set; }

        /// <summary>
        /// Gives a one-line summary for logs, where SharpRaven's ToString gives the packet
        /// serialised as JSON.
        /// </summary>
        public override string ToString()
        {
            string extra;
            try
            {
                extra = sentryEvent.Extra == null ? "null" : JsonSerializer.Serialize(sentryEvent.Extra);
            }
            catch (Exception e) when (e is NotSupportedException || e is JsonException)
            {
                extra = sentryEvent.Extra.ToString();
            }
            return string.Format("{0} {1}: {2} | user {3} version {4} build {5} | device {6}/{7}/{8} os {9} | extra {10}",
                eventId, sentryEvent.Level, sentryEvent.Message, User.Id, User.GameVersion, User.BuildNumber,
                Contexts.Device.Platform, Contexts.Device.Family, Contexts.Device.Model, Contexts.OperatingSystem.Version, extra);
        }
    }

    public class SentryUser
    {
        public string Id { get; set; }

        public string GameVersion { get; set; }

        public string BuildNumber { get; set; }
    }

    public class Contexts
    {
        public Device Device { get; } = new Device();

        public OperatingSystem OperatingSystem { get; } = new OperatingSystem();
    }

    public class Device
    {
        public string Platform { get; set; }

        public string Family { get; set; }

        public string Model { get; set; }
    }

    public class OperatingSystem
    {
        public string Version { get; set; }
    }
}
