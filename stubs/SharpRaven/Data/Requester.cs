// Stand-in for SharpRaven.Data.Requester (Sentry error reporting): what RavenClient.BeforeSend may amend.
namespace SharpRaven.Data
{
    public class Requester
    {
        public Requester(JsonPacket packet)
        {
            Packet = packet;
        }

        public JsonPacket Packet { get; private set; }
    }
}
