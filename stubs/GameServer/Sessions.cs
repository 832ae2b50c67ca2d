// Stand-in for the game server's connections: a game session answers JSON requests in order,
// a chat session answers the text commands (paramAdd, roomAdd, say) and relays chat events to a room.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// GameSession hands each parsed request to World and writes one reply. Events pushed while a
    /// request is being handled are held back and sent after that reply, 150 ms apart, on a
    /// background thread. ChatSession keeps a static list of every attached chat session and the
    /// rooms each has joined, so Broadcast reaches only sessions in the named room, and a closing
    /// session sends an offline event to each of its rooms.
    /// </summary>
    public class GameSession : ISession
    {
        private readonly World world;
        private readonly List<JObject> pending = new List<JObject>();
        private Peer peer;
        private bool busy;

        public GameSession(World world)
        {
            this.world = world;
        }

        public string PlayerId { get; set; }

        public bool Closed => peer.Closed;

        public void Attach(Peer peer)
        {
            this.peer = peer;
        }

        public void OnLine(string line)
        {
            JObject message;
            try
            {
                message = Json.Parse(line);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Program.Log("game", "unreadable line ignored: " + e.Message);
                return;
            }
            string action = (string)message["action"] ?? "";
            JObject args = message["params"] as JObject ?? new JObject();
            var reply = new JObject { ["action"] = action, ["server_time"] = Program.NowMs() };
            busy = true;
            try
            {
                reply["result"] = world.Handle(this, action, args) ?? new JObject();
                if (action != "keep_alive")
                {
                    world.Save();
                }
            }
            catch (GameError e)
            {
                reply["error"] = new JObject { ["error_code"] = e.Code, ["message"] = e.Message };
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is NullReferenceException
                || e is ArgumentException || e is KeyNotFoundException || e is InvalidOperationException || e is Newtonsoft.Json.JsonException)
            {
                // A request the stand-in cannot follow (bad parameters or data): a non-fatal error, and the reason printed.
                Program.Log("game", $"{action} failed: {e}");
                reply["error"] = new JObject { ["error_code"] = 500, ["message"] = e.Message };
            }
            busy = false;
            peer.Send(reply);
            if (pending.Count > 0)
            {
                // The client reads into a queue of four and takes one message a frame: events come one at a time.
                var events = pending.ToList();
                pending.Clear();
                new System.Threading.Thread(() =>
                {
                    foreach (JObject e in events)
                    {
                        System.Threading.Thread.Sleep(150);
                        peer.Send(e);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        // A server event; while this session's own request is being answered, it follows the reply.
        public void PushEvent(string action, JObject data)
        {
            var message = new JObject { ["action"] = action, ["event"] = data };
            if (busy)
            {
                pending.Add(message);
            }
            else
            {
                peer.Send(message);
            }
        }

        public void OnClosed()
        {
            world.OnSessionClosed(this);
        }
    }

    public class ChatSession : ISession
    {
        private static readonly List<ChatSession> all = new List<ChatSession>();
        private readonly World world;
        private readonly HashSet<string> rooms = new HashSet<string>();
        private Peer peer;

        public ChatSession(World world)
        {
            this.world = world;
        }

        public string PlayerId { get; private set; }

        public void Attach(Peer peer)
        {
            this.peer = peer;
            lock (Program.Gate)
            {
                all.Add(this);
            }
        }

        public void OnLine(string line)
        {
            if (line.StartsWith("{"))
            {
                // keep-alive in the game server's JSON form
                JObject message = Json.Parse(line);
                peer.Send(new JObject { ["action"] = (string)message["action"], ["server_time"] = Program.NowMs(), ["result"] = new JObject() });
                return;
            }
            string[] parts = line.Split(' ', 3);
            switch (parts[0])
            {
                case "paramAdd":
                    foreach (string pair in parts.Skip(1))
                    {
                        if (pair.StartsWith("uuid="))
                        {
                            PlayerId = pair.Substring(5);
                        }
                    }
                    Ok();
                    break;
                case "roomAdd" when parts.Length > 1:
                    rooms.Add(parts[1]);
                    Ok();
                    Broadcast(parts[1], world.ChatOnlineEvent(PlayerId, parts[1]));
                    break;
                case "say" when parts.Length > 2:
                    JObject say = Json.Parse(parts[2]);
                    say["message_id"] = world.NewMessageId();
                    say["timestamp"] = Program.NowMs();
                    Ok();
                    world.RecordChatMessage(parts[1], say);
                    world.Save();
                    Broadcast(parts[1], say);
                    break;
                default:
                    peer.Send(new JObject { ["error"] = new JObject { ["error_code"] = 400, ["message"] = "unknown chat command" } });
                    break;
            }
        }

        private void Ok()
        {
            peer.Send(new JObject { ["status"] = "OK" });
        }

        // Sends a chat event ({"action":...,fields}) to every chat session in the room.
        public static void Broadcast(string room, JObject chatEvent)
        {
            if (chatEvent == null)
            {
                return;
            }
            string text = Json.Line(chatEvent);
            foreach (ChatSession s in all.Where(s => s.rooms.Contains(room)).ToList())
            {
                s.peer.Send(new JObject { ["message"] = text });
            }
        }

        public void OnClosed()
        {
            all.Remove(this);
            foreach (string room in rooms)
            {
                Broadcast(room, world.ChatOfflineEvent(PlayerId, room));
            }
        }
    }
}
