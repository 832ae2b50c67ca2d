// Stand-in for the game server's social side: seasonal tournament-score leaderboards (a player's season score is the
// tournament score they hold in their clan, a clan's the sum of its members').
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private long SeasonalScore(JObject player)
        {
            string clanId = (string)User(player)["clan_id"];
            return !string.IsNullOrEmpty(clanId) && clans.TryGetValue(clanId, out var clan)
                ? (long?)Member(clan, (string)User(player)["player_id"])?["tournament_score"] ?? 0 : 0;
        }

        private JToken SeasonalPlayerLeaderboard(GameSession session, JObject args)
        {
            int from = int.TryParse((string)args["initial_position"], out int f) ? f : 1;
            int to = int.TryParse((string)args["last_position"], out int t) ? t : from + 49;
            var rows = players.Values.OrderByDescending(SeasonalScore).ThenBy(p => (string)User(p)["player_id"])
                .Skip(Math.Max(0, from - 1)).Take(Math.Max(0, to - from + 1)).Select(p =>
                {
                    JObject row = LeaderboardRow(p);
                    row["current_seasonal_player_total_score"] = SeasonalScore(p);
                    return row;
                });
            return new JObject { ["seasonal_player_score_leaderboard"] = new JArray(rows) };
        }

        private JToken SeasonalClanLeaderboard(GameSession session, JObject args)
        {
            int from = int.TryParse((string)args["initial_position"], out int f) ? f : 1;
            int to = int.TryParse((string)args["last_position"], out int t) ? t : from + 49;
            Func<JObject, long> score = c => Members(c).Sum(m => (long)m["tournament_score"]);
            var rows = clans.Values.OrderByDescending(score).ThenBy(c => (string)c["clan_id"]).Skip(Math.Max(0, from - 1)).Take(Math.Max(0, to - from + 1))
                .Select(c => new JObject
                {
                    ["clan_id"] = c["clan_id"], ["clan_name"] = c["clan_name"], ["amount_members"] = Members(c).Count,
                    ["clan_badge"] = c["clan_badge"].DeepClone(), ["current_strength"] = ClanScore(c), ["current_seasonal_clan_total_score"] = score(c)
                });
            return new JObject { ["seasonal_clan_score_leaderboard"] = new JArray(rows) };
        }
    }
}
