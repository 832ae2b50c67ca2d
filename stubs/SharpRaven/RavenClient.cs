// Stand-in for SharpRaven's RavenClient (Sentry error reporting): headless, sends nothing over the network;
// each captured event goes through BeforeSend like a real send and is then printed with UnityEngine.Debug.Log.
using System;
using System.Threading;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private static long eventCount;

        public RavenClient(string dsn)
        {
        }

        public Func<Requester, Requester> BeforeSend { get; set; }

        public string Capture(SentryEvent @event)
        {
            var id = Interlocked.Increment(ref eventCount).ToString("x32");
            var requester = new Requester(new JsonPacket(id, @event));
            if (BeforeSend != null)
            {
                requester = BeforeSend(requester);
            }
            UnityEngine.Debug.Log("[Sentry] " + requester.Packet);
            return id;
        }
    }
}
