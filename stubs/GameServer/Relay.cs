// Stand-in for the Photon server the battle connects to: a plain relay on the photon port, speaking the JSON-lines
// protocol written at the top of stubs/Photon/RelayConnection.cs. Clients join rooms by name (the room id of
// START_MATCH), get actor numbers from 1 and the lowest actor is the master client; events go to the others, to all
// or to the master; events sent with AddToRoomCache are handed to later joiners; a leaving or lost client is
// announced to the others. Lockstep input events (code 199) are counted, not printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Starts one thread that accepts TCP connections and one reading thread per client; every
    /// parsed message is applied under a single shared lock, so room membership, actor numbers and
    /// caches change one message at a time, and each client's writes are serialized by a lock on
    /// its own writer.
    /// </summary>
    public class Relay
    {
        private const int LockstepInputCode = 199;
        private const short GameFull = 32765;

        private readonly object gate = new object();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private readonly TcpListener listener;
        private int connections;

        public Relay(string host, int port)
        {
            listener = new TcpListener(IPAddress.Parse(host), port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient socket = listener.AcceptTcpClient();
                    var client = new Client(socket, "photon#" + Interlocked.Increment(ref connections));
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(Client client)
        {
            Program.Log(client.Tag, "connected");
            try
            {
                using (var reader = new StreamReader(client.Socket.GetStream(), Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length > 0)
                        {
                            Handle(client, Json.Parse(line), line);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is Newtonsoft.Json.JsonException)
            {
            }
            lock (gate)
            {
                Leave(client);
            }
            client.Close();
            Program.Log(client.Tag, $"closed ({client.Inputs} lockstep inputs relayed)");
        }

        private void Handle(Client client, JObject message, string line)
        {
            string op = (string)message["op"];
            if (op != "event" || (int)message["code"] != LockstepInputCode)
            {
                Program.Log(client.Tag, "-> " + line);
            }
            lock (gate)
            {
                switch (op)
                {
                    case "connect":
                        client.Send(new JObject { ["op"] = "connected" });
                        break;
                    case "joinOrCreate":
                        Join(client, (string)message["room"], (int?)message["maxPlayers"] ?? 0);
                        break;
                    case "event":
                        Raise(client, message);
                        break;
                    case "leave":
                        if (Leave(client))
                        {
                            client.Send(new JObject { ["op"] = "left" });
                        }
                        break;
                }
            }
        }

        private void Join(Client client, string name, int maxPlayers)
        {
            Leave(client);
            if (!rooms.TryGetValue(name, out Room room))
            {
                room = new Room { Name = name, MaxPlayers = maxPlayers };
                rooms[name] = room;
            }
            if (room.MaxPlayers > 0 && room.Players.Count >= room.MaxPlayers)
            {
                client.Send(new JObject { ["op"] = "joinFailed", ["code"] = GameFull, ["message"] = "Game full" });
                return;
            }
            client.Actor = room.NextActor++;
            client.Room = room;
            room.Players.Add(client);
            client.Send(new JObject
            {
                ["op"] = "joined", ["room"] = name, ["actor"] = client.Actor, ["master"] = room.Master,
                ["players"] = new JArray(room.Players.Select(p => p.Actor))
            });
            foreach (JObject cached in room.Cache)
            {
                client.Send(cached);
            }
            foreach (Client other in room.Players.Where(p => p != client))
            {
                other.Send(new JObject { ["op"] = "playerJoined", ["actor"] = client.Actor });
            }
        }

        private void Raise(Client client, JObject message)
        {
            Room room = client.Room;
            if (room == null)
            {
                return;
            }
            var relayed = new JObject { ["op"] = "event", ["code"] = message["code"], ["content"] = message["content"], ["sender"] = client.Actor };
            if ((string)message["caching"] == "AddToRoomCache")
            {
                room.Cache.Add(relayed);
            }
            if ((int)message["code"] == LockstepInputCode)
            {
                client.Inputs++;
            }
            string receivers = (string)message["receivers"];
            foreach (Client other in room.Players.ToList())
            {
                if (receivers == "All" || (receivers == "MasterClient" ? other.Actor == room.Master : other != client))
                {
                    other.Send(relayed);
                }
            }
        }

        // Takes the client out of its room; the others hear of it with the (maybe new) master. False when it was in none.
        private bool Leave(Client client)
        {
            Room room = client.Room;
            if (room == null)
            {
                return false;
            }
            room.Players.Remove(client);
            client.Room = null;
            if (room.Players.Count == 0)
            {
                rooms.Remove(room.Name);
                return true;
            }
            room.Cache.RemoveAll(e => (int)e["sender"] == client.Actor);
            foreach (Client other in room.Players)
            {
                other.Send(new JObject { ["op"] = "playerLeft", ["actor"] = client.Actor, ["master"] = room.Master });
            }
            return true;
        }

        private class Room
        {
            public readonly List<Client> Players = new List<Client>();
            public readonly List<JObject> Cache = new List<JObject>();
            public string Name;
            public int MaxPlayers;
            public int NextActor = 1;

            /// <summary>
            /// The master is always the lowest actor number still in the room; Photon also lets a
            /// client hand the master role to another player, but this relay has no message for
            /// that.
            /// </summary>
            public int Master => Players.Count > 0 ? Players.Min(p => p.Actor) : 0;
        }

        private class Client
        {
            public readonly TcpClient Socket;
            public readonly string Tag;
            public Room Room;
            public int Actor;
            public int Inputs;
            private readonly StreamWriter writer;

            public Client(TcpClient socket, string tag)
            {
                Socket = socket;
                Tag = tag;
                writer = new StreamWriter(socket.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }

            public void Send(JObject message)
            {
                string line = Json.Line(message);
                if ((string)message["op"] != "event" || (int)message["code"] != LockstepInputCode)
                {
                    Program.Log(Tag, "<- " + line);
                }
                lock (writer)
                {
                    try
                    {
                        writer.WriteLine(line);
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                    {
                        // the reading thread sees the broken connection and takes the client out of its room
                    }
                }
            }

            public void Close()
            {
                Socket.Close();
            }
        }
    }
}
