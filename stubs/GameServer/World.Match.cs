// Stand-in for the game server's matchmaking and match results: two enqueued players get START_MATCH,
// a finished match changes rating, currency, statistics and quests; leaderboards are drawn from the stored players.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private readonly List<(GameSession Session, string PlayerId, string Queue)> queue = new List<(GameSession, string, string)>();
        // Matches made since the start, by room id: {"players":[a,b], "tournament":0|1, "replays":[...], "rounds":{player:{round:result}}}.
        private readonly Dictionary<string, JObject> rooms = new Dictionary<string, JObject>();
        private readonly Dictionary<string, string> weaponQuestObjective = new Dictionary<string, string>
        {
            ["Long Sword"] = "weapon_sword", ["Sword and Shield"] = "weapon_swordShield", ["Great Weapon"] = "weapon_great"
        };

        private void AddMatchActions()
        {
            actions["enqueue_pvp_match"] = (s, a) => Enqueue(s, a, "pvp");
            actions["enqueue_tournament_match"] = (s, a) => Enqueue(s, a, "tournament");
            actions["dequeue_pvp_match"] = Dequeue;
            actions["dequeue_tournament_match"] = Dequeue;
            actions["end_pvp_match"] = (s, a) => EndMatch(a, false);
            actions["end_tutorial_pvp_match"] = (s, a) => EndMatch(a, true);
            actions["get_global_leaderboard"] = (s, a) => Leaderboard("global_leaderboard", a, null);
            actions["get_local_leaderboard"] = (s, a) => Leaderboard("local_leaderboard", a, (string)a["region"]);
            actions["get_friend_leaderboard"] = FriendLeaderboard;
            actions["get_replay_summaries"] = ReplaySummaries;
            actions["upload_replay"] = UploadReplay;
            actions["get_match_replay"] = MatchReplay;
        }

        private JToken Enqueue(GameSession session, JObject args, string kind)
        {
            JObject player = Player(args);
            string id = (string)User(player)["player_id"];
            string tournament = kind == "tournament" ? TournamentOfMatch(player) : null;
            LeaveQueue(session);
            var opponent = queue.FirstOrDefault(q => q.Queue == kind && q.PlayerId != id && !q.Session.Closed
                && (tournament == null || TournamentOpponents(player, players[q.PlayerId])));
            if (opponent.Session == null)
            {
                queue.Add((session, id, kind));
                return new JObject();
            }
            queue.Remove(opponent);
            string room = Guid.NewGuid().ToString();
            string eventName = kind == "tournament" ? "START_TOURNAMENT_MATCH" : "START_MATCH";
            var data = new JObject { [id] = MatchData(player), [opponent.PlayerId] = MatchData(players[opponent.PlayerId]) };
            OpenRoom(room, id, opponent.PlayerId, kind == "tournament");
            foreach (var (s, self, other) in new[] { (session, id, opponent.PlayerId), (opponent.Session, opponent.PlayerId, id) })
            {
                s.PushEvent(eventName, new JObject
                {
                    ["player_id"] = self, ["opponent_id"] = other, ["room_id"] = room, ["tournament_id"] = tournament, ["data"] = data.DeepClone()
                });
            }
            return new JObject();
        }

        private JObject MatchData(JObject player, string preset = null)
        {
            string clanId = (string)User(player)["clan_id"];
            // The battle is built from the active preset's cards and gear (as the client's AI match sends them), or from the
            // preset a sparring request carried, which the user's copy names as its active one.
            preset = preset ?? (string)User(player)["active_preset"];
            var cards = player["card_presets"][preset].Select(c => (string)c["card_code"]).ToList();
            var gear = player["presets"][preset].Select(e => (string)e["equipment_database_id"]).ToList();
            return new JObject
            {
                ["user"] = new JObject(User(player).Properties()) { ["active_preset"] = int.Parse(preset) },
                ["cards"] = new JArray(player["cards"].Where(c => cards.Contains((string)c["card_code"]))),
                ["equipment"] = new JArray(player["equipment"].Where(e => gear.Contains((string)e["equipment_database_id"]))),
                ["presets"] = player["presets"].DeepClone(),
                ["card_presets"] = player["card_presets"].DeepClone(),
                ["clan_info"] = string.IsNullOrEmpty(clanId) ? JValue.CreateNull() : ClanSummary(clanId)
            };
        }

        private void OpenRoom(string room, string a, string b, bool tournament)
        {
            rooms[room] = new JObject { ["players"] = new JArray(a, b), ["tournament"] = tournament ? 1 : 0, ["replays"] = new JArray(), ["rounds"] = new JObject() };
        }

        private JToken Dequeue(GameSession session, JObject args)
        {
            Player(args);
            LeaveQueue(session);
            return new JObject();
        }

        private void LeaveQueue(GameSession session)
        {
            queue.RemoveAll(q => q.Session == session);
        }

        // match_res: 0 lose, 1 win, 2 draw (BattleWinState).
        private JToken EndMatch(JObject args, bool tutorial)
        {
            JObject player = Player(args);
            JObject user = User(player);
            int result = int.Parse(Arg(args, "match_res"));
            var stats = (JObject)player["player_stats"]["stats"];
            JObject battle = args["battle_stats"] != null ? Json.Parse(Arg(args, "battle_stats")) : new JObject();
            DateTime now = DateTime.UtcNow;
            if (now >= ParseTime(user["daily_match_expired_timestamp"]))
            {
                user["current_daily_match_number"] = 0;
                user["daily_match_expired_timestamp"] = now.Date.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            }
            long soft = 0;
            long rating = 0;
            if (tutorial)
            {
                stats["total_ai_matches"] = ((long?)stats["total_ai_matches"] ?? 0) + 1;
            }
            else
            {
                bool rewarded = (long)user["current_daily_match_number"] < Cfg("limit_pvp_reward");
                user["current_daily_match_number"] = (long)user["current_daily_match_number"] + 1;
                soft = result == 1 && rewarded ? (long)Table("pvp_ranks").First(r => (long)r["pvp_rank"] == PvpRank(player))["soft_currency_win_reward"] : 0;
                rating = result == 1 ? 20 : result == 0 ? -Math.Min(10, (long)user["pvp_rating"]) : 0;
                user["pvp_rating"] = (long)user["pvp_rating"] + rating;
                Earn(player, "soft_currency", soft);
                stats["pvp_rating_high"] = Math.Max((long)stats["pvp_rating_high"], (long)user["pvp_rating"]);
                string weapon = ActiveWeaponType(player);
                string fights = weapon == "Long Sword" ? "long_sword_fights" : weapon == "Sword and Shield" ? "sword_shield_fights" : "great_weapon_fights";
                stats[fights] = (long)stats[fights] + 1;
            }
            if (result == 1)
            {
                stats["games_won"] = (long)stats["games_won"] + 1;
                ProgressQuests(player, "win_battle", null, 1);
                ProgressAchievements(player, "win_battle", 1);
                // A won match counts as flawless with a round unhit, and as a close call when its last round ended with
                // at most close_call_round of the level's HP.
                long hp = (long?)battle["hp_remaining"]?.LastOrDefault() ?? long.MaxValue;
                long maxHp = (long)Table("player_level").First(l => (long)l["player_level"] == (long)user["level"])["HP"];
                stats["flawless"] = (long)stats["flawless"] + ((bool?)battle["flawless"] == true ? 1 : 0);
                stats["close_call"] = (long)stats["close_call"] + (hp <= maxHp * (double)Config["close_call_round"] ? 1 : 0);
            }
            stats["damage_done_high"] = Math.Max((long)stats["damage_done_high"], (long?)battle["damage_done"] ?? 0);
            stats["damage_avoided_high"] = Math.Max((long)stats["damage_avoided_high"], (long?)battle["damage_avoided"] ?? 0);
            string activeWeapon = ActiveWeaponType(player);
            if (activeWeapon != null && weaponQuestObjective.TryGetValue(activeWeapon, out string objectiveValue))
            {
                ProgressQuests(player, "play_weapon", objectiveValue, 1);
            }
            RecordHistory(player, (string)args["room_id"], rating, soft, battle);
            return new JObject
            {
                ["user"] = user.DeepClone(),
                ["rewards"] = new JObject { ["soft_currency"] = soft, ["pvp_rating"] = rating, ["points_earned"] = 0 },
                ["player_stats"] = stats.DeepClone()
            };
        }

        private string ActiveWeaponType(JObject player)
        {
            string preset = ((long)User(player)["active_preset"]).ToString();
            var weapon = player["presets"][preset]?.Select(el => EquipmentData((string)el["game_data_id"])).FirstOrDefault(d => (long)d["slot_id"] == 6);
            return (string)weapon?["type"];
        }

        private static JObject LeaderboardRow(JObject player)
        {
            JObject user = (JObject)player["user"];
            return new JObject
            {
                ["player_id"] = user["player_id"], ["level"] = user["level"], ["pvp_rating"] = user["pvp_rating"],
                ["name"] = user["name"], ["facebook_id"] = user["facebook_id"]
            };
        }

        private JToken Leaderboard(string key, JObject args, string region)
        {
            int from = int.TryParse((string)args["initial_position"], out int f) ? f : 1;
            int to = int.TryParse((string)args["last_position"], out int t) ? t : from + 49;
            var rows = players.Values.Where(p => region == null || (string)User(p)["region"] == region)
                .OrderByDescending(p => (long)User(p)["pvp_rating"]).ThenBy(p => (string)User(p)["player_id"])
                .Skip(Math.Max(0, from - 1)).Take(Math.Max(0, to - from + 1)).Select(LeaderboardRow);
            return new JObject { [key] = new JArray(rows) };
        }

        private JToken FriendLeaderboard(GameSession session, JObject args)
        {
            JObject player = Player(args);
            var ids = args["friend_ids"] != null ? ArgList(args, "friend_ids").ToHashSet() : new HashSet<string>();
            var rows = players.Values.Where(p => p == player || ids.Contains((string)User(p)["facebook_id"]) || ids.Contains((string)User(p)["player_id"]))
                .OrderByDescending(p => (long)User(p)["pvp_rating"]).Select(LeaderboardRow);
            return new JObject { ["leaderboard"] = new JArray(rows) };
        }

        // ---- match history and replays ----

        // The damage done and avoided are the sums over the match's rounds that the player's client sends (battle_stats): the
        // rounds it uploads hold only the inputs.
        private void RecordHistory(JObject player, string room, long rating, long soft, JObject stats)
        {
            if (string.IsNullOrEmpty(room) || !rooms.TryGetValue(room, out var match))
            {
                return;
            }
            string id = (string)User(player)["player_id"];
            JObject server = Server(player);
            if (!(server["history"] is JArray history))
            {
                history = new JArray();
                server["history"] = history;
            }
            history.Add(new JObject
            {
                ["room_id"] = room, ["opponent_id"] = match["players"].Select(p => (string)p).First(p => p != id),
                ["tournament"] = match["tournament"], ["pvp_rating"] = rating, ["soft_currency"] = soft,
                ["damage_done"] = stats["damage_done"] ?? 0, ["damage_avoided"] = stats["damage_avoided"] ?? 0
            });
            while (history.Count > 20)
            {
                history.RemoveAt(0);
            }
        }

        private JToken UploadReplay(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string room = Arg(args, "room_id");
            if (!rooms.TryGetValue(room, out var match))
            {
                throw new GameError(NotFound, "no match in room " + room);
            }
            string id = (string)User(player)["player_id"];
            long round = long.Parse(Arg(args, "round"));
            ((JArray)match["replays"]).Add(new JObject
            {
                ["player_id"] = id, ["room_id"] = room, ["round"] = round, ["created_at"] = Now(), ["replay"] = Arg(args, "replay")
            });
            var rounds = (JObject)match["rounds"];
            if (!(rounds[id] is JObject mine))
            {
                mine = new JObject();
                rounds[id] = mine;
            }
            mine[round.ToString()] = int.Parse(Arg(args, "round_win"));
            return new JObject();
        }

        private JToken MatchReplay(GameSession session, JObject args)
        {
            string id = (string)User(Player(args))["player_id"];
            string room = Arg(args, "room_id");
            if (!rooms.TryGetValue(room, out var match))
            {
                throw new GameError(NotFound, "no replay for room " + room);
            }
            // The rounds this player recorded, in order.
            var replays = match["replays"].Where(r => (string)r["player_id"] == id).OrderBy(r => (long)r["round"]).Select(r => r.DeepClone());
            return new JObject { ["is_tournament"] = match["tournament"], ["replay"] = new JArray(replays) };
        }

        private JArray PresetCards(JObject player)
        {
            string preset = ((long)User(player)["active_preset"]).ToString();
            var codes = (player["card_presets"][preset] ?? new JArray()).Select(c => (string)c["card_code"]).ToHashSet();
            return new JArray(player["cards"].Where(c => codes.Contains((string)c["card_code"])).Select(c => c.DeepClone()));
        }

        private JToken ReplaySummaries(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string id = (string)User(player)["player_id"];
            var list = new JArray();
            foreach (JObject h in (Server(player)["history"] as JArray ?? new JArray()).Reverse())
            {
                if (!players.TryGetValue((string)h["opponent_id"], out var opponent) || !rooms.TryGetValue((string)h["room_id"], out var match))
                {
                    continue;
                }
                var result = new JObject
                {
                    ["player_id"] = id, ["opponent_name"] = User(opponent)["name"], ["opponent_id"] = h["opponent_id"], ["room_id"] = h["room_id"],
                    ["trophies_win_player"] = h["pvp_rating"], ["trophies_win_opponent"] = 0,
                    ["round_summary"] = match["rounds"][id]?.DeepClone() ?? new JObject(),
                    ["card_data_opponent"] = PresetCards(opponent), ["card_data_player"] = PresetCards(player),
                    ["player_name"] = User(player)["name"], ["player_pvp_rating"] = User(player)["pvp_rating"],
                    ["player_soft_currency_earned"] = h["soft_currency"], ["player_total_damage_avoided"] = h["damage_avoided"] ?? 0,
                    ["player_total_damage_done"] = h["damage_done"] ?? 0
                };
                foreach (var (prefix, who) in new[] { ("player", player), ("opponent", opponent) })
                {
                    string clanId = (string)User(who)["clan_id"];
                    if (!string.IsNullOrEmpty(clanId) && clans.TryGetValue(clanId, out var clan))
                    {
                        result[prefix + "_clan_id"] = clanId;
                        result[prefix + "_clan_name"] = clan["clan_name"];
                        result[prefix + "_clan_badge"] = clan["clan_badge"].DeepClone();
                        result[prefix + "_clan_role"] = Member(clan, (string)User(who)["player_id"])["role"];
                    }
                }
                list.Add(result);
            }
            return new JObject { ["replay"] = list };
        }
    }
}
