using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Hope.Tests
{
    // A connection of a test's own to the server stand-in's game port (another player, or a request the game makes no
    // way to send): raw request lines, their replies and the events the server pushes to it.
    public sealed class GameServerClient : IDisposable
    {
        private readonly TcpClient client;
        private readonly StreamReader reader;

        public GameServerClient(int port)
        {
            client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 20000 };
            reader = new StreamReader(client.GetStream());
            reader.ReadLine();
        }

        // One request on a connection of its own, and its reply.
        public static JObject Send(GameSession game, string action, JObject parameters)
        {
            using (GameServerClient client = new GameServerClient(game.GamePort))
            {
                return client.Request(action, parameters);
            }
        }

        // A clan that the player founds (type 0 open to all, 1 taking requests), sent as the clan creation dialog sends it; its id.
        public static string CreateClan(GameSession game, string playerId, string clanName, int type = 0)
        {
            JObject reply = Send(game, "create_clan", new JObject
            {
                ["player_id"] = playerId, ["clan_name"] = clanName, ["clan_description"] = "",
                ["clan_badge"] = "{\"badge_crest\":\"crest-01\",\"badge_color\":\"color-01\"}", ["clan_country"] = "US",
                ["clan_pvp_rating_required"] = "0", ["clan_type"] = type.ToString()
            });
            Assert.True(reply["result"]?["clan"] != null, reply.ToString());
            return (string)reply["result"]["clan"]["clan_id"];
        }

        // The request's reply, error or result.
        public JObject Request(string action, JObject parameters)
        {
            byte[] line = Encoding.UTF8.GetBytes(new JObject { ["action"] = action, ["params"] = parameters }.ToString(Formatting.None) + "\r\n");
            client.GetStream().Write(line, 0, line.Length);
            return Next(action, false);
        }

        // The request's result, which must be no error.
        public JToken Call(string action, JObject parameters)
        {
            JObject reply = Request(action, parameters);
            Assert.Null(reply["error"]);
            return reply["result"];
        }

        // The next server event of that action sent to this connection.
        public JObject Event(string action)
        {
            return (JObject)Next(action, true)["event"];
        }

        private JObject Next(string action, bool isEvent)
        {
            while (true)
            {
                JObject line = JObject.Parse(reader.ReadLine());
                if ((string)line["action"] == action && (line["event"] != null) == isEvent)
                {
                    return line;
                }
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
