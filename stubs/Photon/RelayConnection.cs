// Stand-in for Photon's client connection (part of Photon PUN 1.x): a TCP connection to the Photon address from
// the server settings, speaking one JSON object per line with the relay of the server stand-in. It connects to
// loopback addresses only. Everything it receives, and its failures, are posted for the main thread.
// Client to relay: {"op":"connect","appId","appVersion","userId"}, {"op":"joinOrCreate","room","maxPlayers",
// "isVisible","playerTtl","emptyRoomTtl"}, {"op":"event","code","content","receivers":"Others|All|MasterClient",
// "caching":"DoNotCache|AddToRoomCache","reliable"}, {"op":"leave","becomeInactive"}.
// Relay to client: {"op":"connected"}, {"op":"joined","room","actor","master","players":[actor...]},
// {"op":"joinFailed","code","message"}, {"op":"playerJoined","actor"}, {"op":"playerLeft","actor","master"},
// {"op":"event","code","content","sender"}, {"op":"left"}. Content is {"type":"int|int[]|object[]|...","value"}.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

internal class RelayConnection
{
    private const int connectTimeoutMs = 5000;

    private readonly ConcurrentQueue<Action> inbox;
    private readonly object writeLock = new object();
    private TcpClient client;
    private StreamWriter writer;
    private volatile bool closed;

    public RelayConnection(ConcurrentQueue<Action> inbox)
    {
        this.inbox = inbox;
    }

    public void Open(string host, int port, Action opened, Action<string> failed, Action<JsonElement> received, Action lost)
    {
        Task.Run(async () =>
        {
            try
            {
                var address = (await Dns.GetHostAddressesAsync(host)).FirstOrDefault(IPAddress.IsLoopback);
                if (address == null)
                {
                    Post(() => failed(host + " is not a loopback address; the headless client only connects to this machine"));
                    return;
                }
                client = new TcpClient(address.AddressFamily);
                using (var timeout = new CancellationTokenSource(connectTimeoutMs))
                {
                    await client.ConnectAsync(address, port, timeout.Token);
                }
                var stream = client.GetStream();
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                var reader = new Thread(() => Read(new StreamReader(stream, Encoding.UTF8), received, lost)) { IsBackground = true, Name = "Photon relay" };
                reader.Start();
                Post(opened);
            }
            catch (Exception e) when (e is SocketException || e is OperationCanceledException || e is IOException || e is ArgumentException)
            {
                client?.Close();
                Post(() => failed(e.Message));
            }
        });
    }

    public void Send(JsonObject message)
    {
        lock (writeLock)
        {
            if (closed || writer == null)
            {
                return;
            }
            try
            {
                writer.WriteLine(message.ToJsonString());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // the reader sees the broken connection and reports it
            }
        }
    }

    public void Close()
    {
        closed = true;
        client?.Close();
    }

    private void Read(StreamReader reader, Action<JsonElement> received, Action lost)
    {
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0)
                {
                    continue;
                }
                var message = JsonDocument.Parse(line).RootElement;
                Post(() => received(message));
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is JsonException)
        {
        }
        Post(lost);
    }

    private void Post(Action action)
    {
        if (!closed)
        {
            inbox.Enqueue(action);
        }
    }
}
