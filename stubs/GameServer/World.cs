// Stand-in for the game server's state: game data from a file, players kept in memory and saved to a file,
// and the actions that read and change them. Random choices come from one seeded generator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameError : Exception
    {
        public readonly int Code;

        public GameError(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public partial class World
    {
        public const int NotFound = 404;
        public const int DoubleLogin = 403;
        public const int InvalidUser = 4004;
        public const int SocialUserNotFound = 4005;
        public const int InvalidReceipt = 4001;
        public const int NotEnoughCurrency = 4100;
        public const int BadRequest = 400;

        private readonly Settings settings;
        private readonly string savePath;
        private readonly Random random;
        private readonly JObject gameData;
        private readonly string gameDataVersion;
        private readonly JObject template;
        private readonly JObject localization;
        private readonly Dictionary<string, JObject> players = new Dictionary<string, JObject>();
        private readonly Dictionary<string, GameSession> online = new Dictionary<string, GameSession>();
        private readonly Dictionary<string, Func<GameSession, JObject, JToken>> actions;
        private long nextId = 1;

        public World(Settings settings)
        {
            this.settings = settings;
            random = new Random(settings.Seed);
            string gameDataText = ResolvePlaceholders(File.ReadAllText(Path.Combine(settings.DataDir, "game_data.json")));
            gameData = Json.Parse(gameDataText);
            // Another day or other data is another version: the client keeps its copy only while the version holds.
            gameDataVersion = (string)gameData["version"] + "." + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(gameDataText))).Substring(0, 8);
            template = Json.Load(Path.Combine(settings.DataDir, "player_template.json"));
            string locPath = Path.Combine(settings.DataDir, "localization.json");
            localization = File.Exists(locPath) ? Json.Load(locPath) : new JObject();
            savePath = Path.Combine(settings.SaveDir, "players.json");
            if (File.Exists(savePath))
            {
                JObject save = Json.Load(savePath);
                nextId = (long)save["next_id"];
                foreach (var p in ((JObject)save["players"]).Properties())
                {
                    players[p.Name] = (JObject)p.Value;
                }
                LoadClans(save["clans"] as JObject);
                LoadTournaments(save["tournaments"] as JObject);
            }
            actions = new Dictionary<string, Func<GameSession, JObject, JToken>>
            {
                ["keep_alive"] = (s, p) => new JObject(),
                ["get_localization"] = GetLocalization,
                ["get_geo"] = (s, p) => new JObject
                {
                    ["country_code"] = settings.Country,
                    ["time_zone"] = (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds
                },
                ["register_user"] = RegisterUser,
                ["get_user"] = GetUser,
                ["force_logout"] = ForceLogout,
                ["get_game_data"] = (s, p) => gameData.DeepClone(),
                ["get_data_version"] = (s, p) => new JObject { ["version"] = gameDataVersion },
            };
            AddPlayerActions();
            AddMatchActions();
            AddClanActions();
            AddTournamentActions();
            AddAchievementActions();
        }

        // Answers one request: the result token, or throws GameError.
        public JToken Handle(GameSession session, string action, JObject args)
        {
            if (!actions.TryGetValue(action, out var handler))
            {
                throw new GameError(NotFound, "unknown action " + action);
            }
            return handler(session, args);
        }

        public void OnSessionClosed(GameSession session)
        {
            if (session.PlayerId != null && online.TryGetValue(session.PlayerId, out var s) && s == session)
            {
                online.Remove(session.PlayerId);
            }
            LeaveQueue(session);
        }

        // ---- helpers ----

        // The game-data file names the file server as {files} and dates relative to the start day as {today+N} / {today-N};
        // the today_offset setting moves that day (days from now) to see timed events in their later phases.
        private string ResolvePlaceholders(string text)
        {
            text = text.Replace("{files}", $"http://{settings.Host}:{settings.HttpPort}/files/");
            DateTime today = DateTime.UtcNow.Date.AddDays(settings.TodayOffset);
            return System.Text.RegularExpressions.Regex.Replace(text, @"\{today([+-]\d+)\}",
                m => today.AddDays(int.Parse(m.Groups[1].Value)).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
        }

        public static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        }

        public static DateTime ParseTime(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? DateTime.MinValue
                : DateTime.Parse((string)t, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
        }

        private string NewId(string prefix)
        {
            return prefix + (nextId++);
        }

        private static string Arg(JObject args, string key, bool required = true)
        {
            string v = (string)args[key];
            if (required && string.IsNullOrEmpty(v))
            {
                throw new GameError(BadRequest, "missing parameter " + key);
            }
            return v;
        }

        // List parameters arrive as JSON text inside the string value.
        private static List<string> ArgList(JObject args, string key)
        {
            string v = Arg(args, key);
            JToken t = Json.ParseToken(v);
            return t.Type == JTokenType.Array ? t.Select(x => (string)x).ToList() : new List<string> { (string)t };
        }

        private JObject Player(JObject args, string key = "player_id")
        {
            string id = Arg(args, key);
            if (!players.TryGetValue(id, out var p))
            {
                throw new GameError(InvalidUser, "unknown player " + id);
            }
            return p;
        }

        private JObject Player(GameSession session)
        {
            if (session.PlayerId == null || !players.TryGetValue(session.PlayerId, out var p))
            {
                throw new GameError(InvalidUser, "not logged in");
            }
            return p;
        }

        // The player as the client sees it: without the stand-in's own bookkeeping.
        private static JObject Public(JObject player)
        {
            var copy = (JObject)player.DeepClone();
            copy.Remove("_server");
            return copy;
        }

        private static JObject Server(JObject player)
        {
            if (!(player["_server"] is JObject s))
            {
                s = new JObject();
                player["_server"] = s;
            }
            return s;
        }

        private static JObject User(JObject player)
        {
            return (JObject)player["user"];
        }

        private JArray Table(string name)
        {
            return (JArray)gameData[name];
        }

        private JObject Row(string table, string key, string id)
        {
            var row = Table(table).FirstOrDefault(r => (string)r[key] == id) as JObject;
            if (row == null)
            {
                throw new GameError(NotFound, $"{table} has no {id}");
            }
            return row;
        }

        internal JObject Config => (JObject)gameData["game_config"];

        private static void Spend(JObject player, string currency, long amount)
        {
            JObject user = User(player);
            long have = (long)user[currency];
            if (have < amount)
            {
                throw new GameError(NotEnoughCurrency, $"not enough {currency}: {have} < {amount}");
            }
            user[currency] = have - amount;
        }

        private static void Earn(JObject player, string currency, long amount)
        {
            JObject user = User(player);
            user[currency] = (long)user[currency] + amount;
        }

        private int Roll(long min, long max)
        {
            return (int)(min >= max ? min : min + random.Next((int)(max - min + 1)));
        }

        private T PickWeighted<T>(IList<T> items, Func<T, long> weight)
        {
            long total = items.Sum(x => Math.Max(0, weight(x)));
            if (total <= 0)
            {
                return items[random.Next(items.Count)];
            }
            long r = (long)(random.NextDouble() * total);
            foreach (T item in items)
            {
                r -= Math.Max(0, weight(item));
                if (r < 0)
                {
                    return item;
                }
            }
            return items[items.Count - 1];
        }

        public void Save()
        {
            Directory.CreateDirectory(settings.SaveDir);
            var save = new JObject
            {
                ["next_id"] = nextId,
                ["players"] = new JObject(players.Select(kv => new JProperty(kv.Key, kv.Value))),
                ["clans"] = SaveClans(),
                ["tournaments"] = SaveTournaments()
            };
            string tmp = savePath + ".tmp";
            File.WriteAllText(tmp, save.ToString(Newtonsoft.Json.Formatting.None));
            File.Move(tmp, savePath, true);
        }

        // ---- start-up actions ----

        private JToken GetLocalization(GameSession session, JObject args)
        {
            int version = (int?)localization["version"] ?? 1;
            bool hasUpdate = (string)args["cached_version"] != version.ToString();
            // A language's table holds its own texts, and the English text for each key it lacks.
            var texts = (JObject)localization["en"].DeepClone();
            texts.Merge(localization[(string)args["language_code"] ?? "en"]);
            return new JObject
            {
                ["localization_version"] = version,
                ["has_update"] = hasUpdate,
                ["localization"] = hasUpdate ? texts.DeepClone() : new JObject()
            };
        }

        private JToken RegisterUser(GameSession session, JObject args)
        {
            string facebookId = (string)args["facebook_id"];
            if (!string.IsNullOrEmpty(facebookId) && players.Values.Any(p => (string)User(p)["facebook_id"] == facebookId))
            {
                throw new GameError(BadRequest, "facebook id already registered");
            }
            string id = NewId("p");
            var player = (JObject)template.DeepClone();
            foreach (JValue v in player.Descendants().OfType<JProperty>().Where(x => x.Name == "player_id").Select(x => x.Value).OfType<JValue>())
            {
                v.Value = id;
            }
            JObject user = User(player);
            user["region"] = Arg(args, "region");
            user["facebook_id"] = facebookId ?? "";
            user["name"] = (string)user["name"] + " " + id;
            var key = new byte[32];
            var iv = new byte[16];
            random.NextBytes(key);
            random.NextBytes(iv);
            player["utils"] = new JObject { ["crypt"] = new JObject { ["key"] = Convert.ToBase64String(key), ["IV"] = Convert.ToBase64String(iv) } };
            RenumberItems(player, id);
            SkipTutorials(player);
            // Before the quest tutorial the deck holds only the starter cards and the combat tutorial's (six, enough for a
            // hand and fewer than a deck), so that its battles are against the AI; one registered past it keeps the template's.
            if (!player["tutorial_checkpoints"].Any(t => (string)t["tutorial_set"] == "tutorial_quest_1"))
            {
                var later = player["card_presets"]["1"].Select(c => CardData((string)c["card_code"]))
                    .Where(d => string.IsNullOrEmpty((string)d["init_card"]) && (string)d["tutorial_card"] == null).Select(d => (string)d["id"]).ToList();
                player["cards"] = new JArray(player["cards"].Where(c => !later.Contains((string)c["card_code"])));
                player["card_presets"]["1"] = new JArray(player["card_presets"]["1"].Where(c => !later.Contains((string)c["card_code"])));
            }
            players[id] = player;
            Login(session, id);
            return Public(player);
        }

        // Gives the template's equipment, loot boxes and quests database ids of their own.
        private void RenumberItems(JObject player, string playerId)
        {
            var map = new Dictionary<string, string>();
            foreach (JObject e in player["equipment"])
            {
                string fresh = NewId(playerId + "-e");
                map[(string)e["equipment_database_id"]] = fresh;
                e["equipment_database_id"] = fresh;
            }
            foreach (var preset in ((JObject)player["presets"]).Properties())
            {
                foreach (JObject el in preset.Value)
                {
                    el["equipment_database_id"] = map[(string)el["equipment_database_id"]];
                }
            }
            foreach (JObject b in player["loot_boxes"])
            {
                b["loot_box_database_id"] = NewId(playerId + "-lb");
            }
            foreach (JObject q in player["quests"])
            {
                q["quest_database_id"] = NewId(playerId + "-q");
            }
        }

        private JToken GetUser(GameSession session, JObject args)
        {
            JObject player = FindPlayer(args);
            string id = (string)User(player)["player_id"];
            if (online.TryGetValue(id, out var other) && other != session && !other.Closed)
            {
                throw new GameError(DoubleLogin, "player is logged in elsewhere");
            }
            Login(session, id);
            return Public(player);
        }

        private JObject FindPlayer(JObject args)
        {
            string facebookId = (string)args["facebook_id"];
            if (!string.IsNullOrEmpty(facebookId) && string.IsNullOrEmpty((string)args["player_id"]))
            {
                JObject found = players.Values.FirstOrDefault(p => (string)User(p)["facebook_id"] == facebookId);
                if (found == null)
                {
                    throw new GameError(SocialUserNotFound, "no player with this facebook id");
                }
                return found;
            }
            return Player(args);
        }

        private JToken ForceLogout(GameSession session, JObject args)
        {
            JObject player = FindPlayer(args);
            string id = (string)User(player)["player_id"];
            if (online.TryGetValue(id, out var other) && other != session)
            {
                other.PushEvent("FORCE_LOGOUT", new JObject { ["player_id"] = id });
                other.PlayerId = null;
                online.Remove(id);
                LeaveQueue(other);
            }
            return new JObject();
        }

        private void Login(GameSession session, string id)
        {
            session.PlayerId = id;
            online[id] = session;
        }
    }
}
