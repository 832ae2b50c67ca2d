// Stand-in for the game server's clan tournaments: the game data's tournament with its registration window and
// timed rounds; registered clans are paired each round, members' match points make the scores, rewards follow the results.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private readonly Dictionary<string, JObject> tournaments = new Dictionary<string, JObject>();

        private void AddTournamentActions()
        {
            actions["register_tournament"] = RegisterTournament;
            actions["unregister_tournament"] = UnregisterTournament;
            actions["get_clan_tournament_info"] = ClanTournamentInfo;
            actions["get_current_tournament_score_leaderboard"] = TournamentLeaderboard;
            actions["get_tournament_reward"] = TournamentReward;
            actions["end_tournament_match"] = EndTournamentMatch;
        }

        private void LoadTournaments(JObject saved)
        {
            foreach (var p in saved?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                tournaments[p.Name] = (JObject)p.Value;
            }
        }

        private JObject SaveTournaments()
        {
            return new JObject(tournaments.Select(kv => new JProperty(kv.Key, kv.Value)));
        }

        // ---- timeline ----

        private JObject TournamentData(string id)
        {
            return Row("tournament_data_liveops", "tournament_id", id);
        }

        // Server-side state: {"clans":[ids], "scores":{"round":{clanId:{"score","win","lose","draw"}}}, "claimed":{playerId:[rounds]}}
        private JObject TournamentState(string id)
        {
            TournamentData(id);
            if (!tournaments.TryGetValue(id, out var state))
            {
                state = new JObject { ["clans"] = new JArray(), ["scores"] = new JObject(), ["claimed"] = new JObject() };
                tournaments[id] = state;
            }
            return state;
        }

        private static DateTime Start(JObject data) => ParseTime(data["tournament_start_date"]);

        private static DateTime End(JObject data) => Start(data).AddHours((double)data["round_duration"] * (long)data["round_amount"]);

        private static bool Registering(JObject data)
        {
            DateTime now = DateTime.UtcNow;
            return now > ParseTime(data["registration_start_date"]) && now <= ParseTime(data["registration_end_date"]);
        }

        // 0 before the first round starts, round_amount + 1 once the last has ended.
        private static int CurrentRound(JObject data)
        {
            DateTime now = DateTime.UtcNow;
            if (now < Start(data))
            {
                return 0;
            }
            if (now >= End(data))
            {
                return (int)(long)data["round_amount"] + 1;
            }
            return (int)Math.Floor((now - Start(data)).TotalHours / (double)data["round_duration"]) + 1;
        }

        // The clans in the tournament, in registration order: once registration has closed, the last one registered of an
        // odd number is left out (the tournament is not its clan's), so that each round pairs them all.
        private static List<string> Entrants(JObject state, bool registering)
        {
            var list = state["clans"].Select(c => (string)c).ToList();
            return registering || list.Count % 2 == 0 ? list : list.Take(list.Count - 1).ToList();
        }

        // The tournament the clan registered for, or null if it was left out.
        private string TournamentOf(JObject clan)
        {
            string id = (string)clan["tournament_id"];
            return string.IsNullOrEmpty(id) || Entrants(TournamentState(id), Registering(TournamentData(id))).Contains((string)clan["clan_id"]) ? id : null;
        }

        // Round-robin pairing: the clans in the tournament, all but the first rotated by the round; null for a clan not in it.
        private static string Opponent(JObject state, string clanId, int round)
        {
            var list = Entrants(state, false);
            if (list.Count < 2 || round < 1)
            {
                return null;
            }
            var rest = list.Skip(1).ToList();
            int shift = (round - 1) % rest.Count;
            var order = new List<string> { list[0] };
            order.AddRange(rest.Skip(rest.Count - shift).Concat(rest.Take(rest.Count - shift)));
            for (int i = 0; i < order.Count / 2; i++)
            {
                string a = order[i];
                string b = order[order.Count - 1 - i];
                if (a == clanId)
                {
                    return b;
                }
                if (b == clanId)
                {
                    return a;
                }
            }
            return null;
        }

        private static JObject RoundScore(JObject state, int round, string clanId)
        {
            var scores = (JObject)state["scores"];
            if (!(scores[round.ToString()] is JObject byClan))
            {
                byClan = new JObject();
                scores[round.ToString()] = byClan;
            }
            if (!(byClan[clanId] is JObject score))
            {
                score = new JObject { ["score"] = 0, ["win"] = 0, ["lose"] = 0, ["draw"] = 0, ["members"] = new JObject() };
                byClan[clanId] = score;
            }
            return score;
        }

        // A finished round's result for the clan: 1 win, 0 lose, 2 draw.
        private int RoundResult(JObject state, int round, string clanId)
        {
            string other = Opponent(state, clanId, round);
            long mine = (long)RoundScore(state, round, clanId)["score"];
            long theirs = (long)RoundScore(state, round, other)["score"];
            return mine > theirs ? 1 : mine < theirs ? 0 : 2;
        }

        private int Wins(JObject state, JObject data, string clanId)
        {
            int finished = Math.Min(CurrentRound(data) - 1, (int)(long)data["round_amount"]);
            return Enumerable.Range(1, Math.Max(0, finished)).Count(r => RoundResult(state, r, clanId) == 1);
        }

        // ---- actions ----

        private JToken RegisterTournament(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            string id = Arg(args, "tournament_id");
            JObject data = TournamentData(id);
            if (!Registering(data) || RoleOf(Member(clan, (string)User(player)["player_id"])) > 1
                || Members(clan).Count < Cfg("tournament_clan_member_requirement") || !string.IsNullOrEmpty((string)clan["tournament_id"]))
            {
                throw new GameError(BadRequest, "registration not possible");
            }
            clan["tournament_id"] = id;
            ((JArray)TournamentState(id)["clans"]).Add((string)clan["clan_id"]);
            foreach (JObject m in Members(clan))
            {
                m["tournament_score"] = 0;
                m["tournament_battle_count"] = 0;
            }
            ClanEvent(clan, "REGISTERED_TOURNAMENT", player, new JObject { ["tournament_id"] = id });
            return new JObject { ["clan"] = ClanOut(clan) };
        }

        private JToken UnregisterTournament(GameSession session, JObject args)
        {
            JObject clan = Clan(Arg(args, "clan_id"));
            string id = (string)clan["tournament_id"];
            if (string.IsNullOrEmpty(id) || !Registering(TournamentData(id)))
            {
                throw new GameError(BadRequest, "not registered or registration closed");
            }
            clan["tournament_id"] = null;
            foreach (JToken c in TournamentState(id)["clans"].Where(c => (string)c == (string)clan["clan_id"]).ToList())
            {
                c.Remove();
            }
            ClanEvent(clan, "UNREGISTERED_TOURNAMENT", null, new JObject { ["unregistered_tournament_id"] = id });
            return new JObject { ["clan"] = ClanOut(clan) };
        }

        private JObject Contribution(JObject member, JObject state, int round)
        {
            string clanId = (string)member["clan_id"];
            string playerId = (string)member["player_id"];
            JObject byMember = round > 0 ? RoundScore(state, round, clanId)["members"][playerId] as JObject : null;
            JObject m = MemberOut(member);
            return new JObject
            {
                ["player_id"] = playerId, ["name"] = m["name"], ["level"] = m["level"], ["pvp_rating"] = m["pvp_rating"],
                ["total_battle_played"] = round > 0 ? (long?)byMember?["battles"] ?? 0 : member["tournament_battle_count"],
                ["tournament_score"] = round > 0 ? (long?)byMember?["score"] ?? 0 : member["tournament_score"]
            };
        }

        private JArray Contributions(string clanId, JObject state, int round)
        {
            return clans.TryGetValue(clanId ?? "", out var clan)
                ? new JArray(Members(clan).Cast<JObject>().Select(m => Contribution(m, state, round)))
                : new JArray();
        }

        private JObject LeaderboardItem(JObject state, JObject data, string clanId, int rank)
        {
            int finished = Math.Max(0, Math.Min(CurrentRound(data) - 1, (int)(long)data["round_amount"]));
            var results = Enumerable.Range(1, finished).Select(r => RoundResult(state, r, clanId)).ToList();
            long total = Enumerable.Range(1, Math.Min(CurrentRound(data), (int)(long)data["round_amount"])).Sum(r => (long)RoundScore(state, r, clanId)["score"]);
            clans.TryGetValue(clanId, out var clan);
            return new JObject
            {
                ["clan_id"] = clanId, ["clan_name"] = clan?["clan_name"], ["clan_badge"] = clan?["clan_badge"]?.DeepClone(), ["rank"] = rank,
                ["win_matches"] = results.Count(r => r == 1), ["draw_matches"] = results.Count(r => r == 2), ["lose_matches"] = results.Count(r => r == 0),
                ["current_total_score_for_current_tournament"] = total
            };
        }

        private List<JObject> Standings(JObject state, JObject data)
        {
            var items = Entrants(state, Registering(data)).Select(c => LeaderboardItem(state, data, c, 0))
                .OrderByDescending(i => (long)i["win_matches"]).ThenByDescending(i => (long)i["current_total_score_for_current_tournament"]).ToList();
            for (int i = 0; i < items.Count; i++)
            {
                items[i]["rank"] = i + 1;
            }
            return items;
        }

        private JObject Mvp(JObject state, int round, string clanId)
        {
            var best = clans.TryGetValue(clanId ?? "", out var clan)
                ? Members(clan).Cast<JObject>().Select(m => Contribution(m, state, round)).OrderByDescending(c => (long)c["tournament_score"]).FirstOrDefault()
                : null;
            if (best == null)
            {
                return null;
            }
            // The MVP's battles of a result in the round's matches (round 0: in every round's).
            long Battles(string result) => ((JObject)state["scores"]).Properties().Where(r => round == 0 || r.Name == round.ToString())
                .Sum(r => (long?)r.Value[clanId]?["members"]?[(string)best["player_id"]]?[result] ?? 0);
            return new JObject
            {
                ["player_id"] = best["player_id"], ["player_name"] = best["name"], ["level"] = best["level"], ["pvp_rating"] = best["pvp_rating"],
                ["win_matches"] = Battles("win"), ["lose_matches"] = Battles("lose"), ["draw_matches"] = Battles("draw"),
                ["clan_id"] = clanId, ["clan_name"] = clan["clan_name"],
                ["clan_badge"] = clan["clan_badge"].DeepClone(), ["tournament_score"] = best["tournament_score"]
            };
        }

        private JToken ClanTournamentInfo(GameSession session, JObject args)
        {
            JObject clan = Clan(Arg(args, "clan_id"));
            string id = Arg(args, "tournament_id");
            JObject data = TournamentData(id);
            JObject state = TournamentState(id);
            string clanId = (string)clan["clan_id"];
            int round = CurrentRound(data);
            int amount = (int)(long)data["round_amount"];
            bool ended = round > amount;
            int live = Math.Min(round, amount);
            string opponent = live > 0 ? Opponent(state, clanId, live) : null;
            var roundResults = new JArray(Enumerable.Range(1, Entrants(state, Registering(data)).Contains(clanId) ? Math.Max(0, Math.Min(round - 1, amount)) : 0).Select(r =>
            {
                JObject score = RoundScore(state, r, clanId);
                string other = Opponent(state, clanId, r);
                return new JObject
                {
                    ["round_result"] = RoundResult(state, r, clanId), ["round"] = r, ["tournament_score"] = score["score"],
                    ["tournament_matches_played"] = (long)score["win"] + (long)score["lose"] + (long)score["draw"], ["mvp_info"] = Mvp(state, r, clanId),
                    ["win_matches"] = score["win"], ["lose_matches"] = score["lose"], ["draw_matches"] = score["draw"],
                    ["round_opponent_clan"] = other != null && clans.ContainsKey(other)
                        ? new JObject((JObject)ClanSummary(other)) { ["tournament_score"] = RoundScore(state, r, other)["score"] } : JValue.CreateNull()
                };
            }));
            List<JObject> standings = ended ? Standings(state, data) : null;
            int previous = Math.Min(round - 1, amount);
            string playerId = (string)args["player_id"];
            JObject previousContribution = previous > 0 && !string.IsNullOrEmpty(playerId) && Members(clan).Any(m => (string)m["player_id"] == playerId)
                ? Contribution(Member(clan, playerId), state, previous) : null;
            return new JObject
            {
                ["player_clan_current_round_score"] = live > 0 ? RoundScore(state, live, clanId)["score"] : 0,
                ["opponent_clan_current_round_score"] = opponent != null ? RoundScore(state, live, opponent)["score"] : 0,
                ["opponent_clan"] = opponent != null && clans.ContainsKey(opponent) ? ClanOut(clans[opponent]) : JValue.CreateNull(),
                ["player_clan_tournament_round_result"] = roundResults,
                ["tournament_ended_mvp"] = ended ? Mvp(state, 0, clanId) : null,
                ["player_clan_contribution"] = Contributions(clanId, state, 0),
                ["opponent_clan_contribution"] = Contributions(opponent, state, 0),
                ["final_results"] = ended ? new JArray(standings) : new JArray(),
                ["player_clan_final_result"] = ended ? standings.FirstOrDefault(s => (string)s["clan_id"] == clanId) : null,
                ["player_previous_round_contribution"] = previousContribution
            };
        }

        private JToken TournamentLeaderboard(GameSession session, JObject args)
        {
            JObject data = Table("tournament_data_liveops").Cast<JObject>().OrderByDescending(Start).FirstOrDefault();
            int from = int.TryParse((string)args["initial_position"], out int f) ? f : 1;
            int to = int.TryParse((string)args["last_position"], out int t) ? t : from + 49;
            var rows = data == null ? new List<JObject>() : Standings(TournamentState((string)data["tournament_id"]), data);
            return new JObject { ["current_tournament_score_leaderboard"] = new JArray(rows.Skip(Math.Max(0, from - 1)).Take(Math.Max(0, to - from + 1))) };
        }

        // A tournament match needs the player's clan in a tournament whose round runs, and battles left in the round
        // for the player (max_player_battle) and the clan (max_clan_battle); returns the tournament's id.
        private string TournamentOfMatch(JObject player)
        {
            JObject clan = ClanOf(player);
            string id = TournamentOf(clan) ?? throw new GameError(BadRequest, "clan is not in a tournament");
            JObject data = TournamentData(id);
            int round = CurrentRound(data);
            if (round < 1 || round > (long)data["round_amount"])
            {
                throw new GameError(BadRequest, "no tournament round is running");
            }
            JObject score = RoundScore(TournamentState(id), round, (string)clan["clan_id"]);
            long mine = (long?)score["members"][(string)User(player)["player_id"]]?["battles"] ?? 0;
            if (mine >= (long)data["max_player_battle"] || (long)score["win"] + (long)score["lose"] + (long)score["draw"] >= (long)data["max_clan_battle"])
            {
                throw new GameError(BadRequest, "no tournament battles left in this round");
            }
            return id;
        }

        // Players of the clans that meet in the running round fight each other.
        private bool TournamentOpponents(JObject player, JObject other)
        {
            JObject clan = ClanOf(player);
            string id = (string)clan["tournament_id"];
            string otherClan = (string)User(other)["clan_id"];
            return id != null && Opponent(TournamentState(id), (string)clan["clan_id"], CurrentRound(TournamentData(id))) == otherClan && otherClan != null;
        }

        private JToken EndTournamentMatch(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            string id = (string)clan["tournament_id"] ?? throw new GameError(BadRequest, "clan is not in a tournament");
            JObject data = TournamentData(id);
            JObject state = TournamentState(id);
            int round = CurrentRound(data);
            if (round < 1 || round > (long)data["round_amount"])
            {
                throw new GameError(BadRequest, "no tournament round is running");
            }
            string playerId = (string)User(player)["player_id"];
            rooms.TryGetValue(Arg(args, "room_id"), out var match);
            JArray ended = match?["ended"] as JArray ?? new JArray();
            if (match == null || (int)match["tournament"] != 1 || !match["players"].Any(p => (string)p == playerId) || ended.Any(p => (string)p == playerId))
            {
                throw new GameError(BadRequest, "no tournament match of this player to end in room " + args["room_id"]);
            }
            ended.Add(playerId);
            match["ended"] = ended;
            int result = int.Parse(Arg(args, "match_res"));
            long points = long.TryParse((string)args["points_earned"], out long p) ? p : 0;
            long battlePoints = (long)data[result == 1 ? "battle_win_reward" : result == 0 ? "battle_lose_reward" : "battle_draw_reward"];
            points += battlePoints;
            JObject member = Member(clan, (string)User(player)["player_id"]);
            member["tournament_score"] = (long)member["tournament_score"] + points;
            member["tournament_battle_count"] = (long)member["tournament_battle_count"] + 1;
            JObject score = RoundScore(state, round, (string)clan["clan_id"]);
            score["score"] = (long)score["score"] + points;
            string key = result == 1 ? "win" : result == 0 ? "lose" : "draw";
            score[key] = (long)score[key] + 1;
            var byMember = (JObject)score["members"];
            if (!(byMember[playerId] is JObject mine))
            {
                mine = new JObject { ["score"] = 0, ["battles"] = 0 };
                byMember[playerId] = mine;
            }
            mine["score"] = (long)mine["score"] + points;
            mine["battles"] = (long)mine["battles"] + 1;
            mine[key] = ((long?)mine[key] ?? 0) + 1;
            if (result == 1)
            {
                ProgressQuests(player, "win_battle", null, 1);
            }
            return new JObject
            {
                ["clan_member"] = MemberOut(member),
                ["rewards"] = new JObject { ["soft_currency"] = 0, ["pvp_rating"] = 0, ["points_earned"] = points },
                ["clan_total_score"] = Enumerable.Range(1, round).Sum(r => (long)RoundScore(state, r, (string)clan["clan_id"])["score"]),
                ["user"] = User(player).DeepClone()
            };
        }

        // Gives the player the rewards of the rounds finished since the last claim, and the end reward once the tournament is over;
        // null for a reward with nothing new to give.
        private JToken TournamentReward(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string clanId = Arg(args, "clan_id");
            string id = Arg(args, "tournament_id");
            JObject data = TournamentData(id);
            JObject state = TournamentState(id);
            if (!Entrants(state, Registering(data)).Contains(clanId))
            {
                throw new GameError(BadRequest, "clan did not take part");
            }
            string playerId = (string)User(player)["player_id"];
            var claimed = (JObject)state["claimed"];
            if (!(claimed[playerId] is JArray done))
            {
                done = new JArray();
                claimed[playerId] = done;
            }
            int amount = (int)(long)data["round_amount"];
            int finished = Math.Max(0, Math.Min(CurrentRound(data) - 1, amount));
            JObject roundReward = null;
            foreach (int r in Enumerable.Range(1, finished).Where(r => !done.Any(d => (int)d == r)))
            {
                roundReward = roundReward ?? EmptyReward();
                int result = RoundResult(state, r, clanId);
                JObject row = Table("tournament_round_reward_liveops").FirstOrDefault(x => (long)x["result"] == result) as JObject;
                if (row != null)
                {
                    GiveReward(player, roundReward, (long)row["reward_amount"], (long)row["soft_currency_reward"] * MvpMultiplier(state, data, r, clanId, playerId), 0);
                }
                done.Add(r);
            }
            JObject endReward = null;
            if (CurrentRound(data) > amount && !done.Any(d => (int)d == 0))
            {
                endReward = EmptyReward();
                int wins = Wins(state, data, clanId);
                JObject row = Table("tournament_end_reward_liveops").Where(x => (long)x["win_count"] <= wins)
                    .OrderByDescending(x => (long)x["win_count"]).FirstOrDefault() as JObject;
                if (row != null)
                {
                    GiveReward(player, endReward, (long)row["reward_amount"], (long)row["soft_currency_reward"] * MvpMultiplier(state, data, 0, clanId, playerId), (long)row["hard_currency_reward"]);
                }
                done.Add(0);
            }
            return new JObject { ["round_reward"] = roundReward, ["end_reward"] = endReward, ["user"] = User(player).DeepClone() };
        }

        // The round's (0: the tournament's) MVP of the clan gets its gold times the tournament's MVP multiplier.
        private long MvpMultiplier(JObject state, JObject data, int round, string clanId, string playerId)
        {
            return (string)Mvp(state, round, clanId)?["player_id"] == playerId ? (long)data["mvp_reward_multiplier"] : 1;
        }

        private static JObject EmptyReward()
        {
            return new JObject { ["lootboxes"] = new JArray(), ["equipments"] = new JArray(), ["cards"] = new JArray(), ["soft_currency"] = 0, ["hard_currency"] = 0 };
        }

        // Tournament loot boxes are the tournament category's box of the player's rank.
        private void GiveReward(JObject player, JObject reward, long boxes, long soft, long hard)
        {
            int rank = PvpRank(player);
            string boxId = (string)Table("loot_box").FirstOrDefault(b => (string)b["category"] == "tournament" && (long)b["pvp_rank"] == rank)?["id"];
            for (int i = 0; boxId != null && i < boxes; i++)
            {
                ((JArray)reward["lootboxes"]).Add(AddLootBox(player, boxId).DeepClone());
            }
            Earn(player, "soft_currency", soft);
            Earn(player, "hard_currency", hard);
            reward["soft_currency"] = (long)reward["soft_currency"] + soft;
            reward["hard_currency"] = (long)reward["hard_currency"] + hard;
        }
    }
}
