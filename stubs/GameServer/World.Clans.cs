// Stand-in for the game server's clans: kept in memory and in the save file; members, join requests, roles,
// donations and friendly sparring, with their events sent to the clan's chat room and to the players concerned.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private const int DuplicateClanName = 2005;
        private const int ClanCooldown = 40031;
        private const int SparringSeconds = 300;
        private static readonly string[] roles = { "Leader", "CoLeader", "Elder", "Member" };
        private readonly Dictionary<string, JObject> clans = new Dictionary<string, JObject>();

        private void AddClanActions()
        {
            actions["create_clan"] = CreateClan;
            actions["edit_clan"] = EditClan;
            actions["get_player_clan"] = GetPlayerClan;
            actions["get_clan_info"] = (s, a) => new JObject { ["clan"] = ClanOut(Clan(Arg(a, "clan_id"))) };
            actions["get_recommended_clans"] = RecommendedClans;
            actions["search_clan_any_country"] = SearchClans;
            actions["search_clan_any_type"] = SearchClans;
            actions["search_clan_by_country"] = SearchClans;
            actions["search_clan_by_name"] = SearchClans;
            actions["clan_join_request"] = JoinClan;
            actions["cancel_clan_request"] = CancelJoinRequest;
            actions["accept_clan_request"] = AcceptJoinRequest;
            actions["decline_join_request"] = DeclineJoinRequest;
            actions["mark_decline_seen"] = MarkDeclineSeen;
            actions["change_member_role"] = ChangeMemberRole;
            actions["kick_clan_member"] = KickMember;
            actions["leave_clan"] = LeaveClan;
            actions["remove_activity_message"] = RemoveActivityMessage;
            actions["request_card_donation"] = RequestCardDonation;
            actions["send_card_donation"] = SendCardDonation;
            actions["claim_card_donation"] = ClaimCardDonation;
            actions["send_friendly_sparring_request"] = SendSparring;
            actions["accept_friendly_sparring_request"] = AcceptSparring;
            actions["cancel_friendly_sparring_request"] = CancelSparring;
            actions["end_friendly_match"] = EndFriendlyMatch;
            actions["get_clan_strength_leaderboard"] = (s, a) => ClanLeaderboard("clan_strength_leaderboard", a);
            actions["get_seasonal_clan_score_leaderboard"] = SeasonalClanLeaderboard;
            actions["get_seasonal_player_score_leaderboard"] = SeasonalPlayerLeaderboard;
        }

        private void LoadClans(JObject saved)
        {
            foreach (var p in saved?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                clans[p.Name] = (JObject)p.Value;
            }
        }

        private JObject SaveClans()
        {
            return new JObject(clans.Select(kv => new JProperty(kv.Key, kv.Value)));
        }

        // ---- clan data ----

        private JObject Clan(string clanId)
        {
            if (string.IsNullOrEmpty(clanId) || !clans.TryGetValue(clanId, out var clan))
            {
                throw new GameError(NotFound, "no clan " + clanId);
            }
            return clan;
        }

        private JObject ClanOf(JObject player)
        {
            return Clan((string)User(player)["clan_id"]);
        }

        private static JArray Members(JObject clan) => (JArray)clan["clan_members"];

        private static JObject Member(JObject clan, string playerId)
        {
            return Members(clan).FirstOrDefault(m => (string)m["player_id"] == playerId) as JObject
                ?? throw new GameError(NotFound, "not a member: " + playerId);
        }

        private static int RoleOf(JObject member) => (int)(long)member["role"];

        // A member as the client reads it, with name, level, rating and online state from the stored player.
        private JObject MemberOut(JObject member)
        {
            var m = (JObject)member.DeepClone();
            if (players.TryGetValue((string)member["player_id"], out var p))
            {
                JObject user = User(p);
                m["name"] = user["name"];
                m["level"] = user["level"];
                m["pvp_rating"] = user["pvp_rating"];
                m["facebook_id"] = user["facebook_id"];
                m["online"] = online.ContainsKey((string)user["player_id"]) ? 1 : 0;
            }
            return m;
        }

        private JObject ClanOut(JObject clan)
        {
            var c = (JObject)clan.DeepClone();
            c.Remove("_server");
            c["tournament_id"] = TournamentOf(clan);
            c["clan_members"] = new JArray(Members(clan).Cast<JObject>().Select(MemberOut));
            return c;
        }

        private JToken ClanSummary(string clanId)
        {
            if (!clans.TryGetValue(clanId, out var clan))
            {
                return JValue.CreateNull();
            }
            return new JObject
            {
                ["clan_id"] = clan["clan_id"], ["clan_name"] = clan["clan_name"], ["members_amount"] = Members(clan).Count,
                ["pvp_score"] = ClanScore(clan), ["clan_badge"] = clan["clan_badge"].DeepClone(), ["clan_type"] = clan["clan_type"],
                ["clan_pvp_rating_required"] = clan["clan_pvp_rating_required"], ["clan_country"] = clan["clan_country"]
            };
        }

        // The clan's strength: its members' ratings, best first, weighted by the game data's clan_strength table.
        private long ClanScore(JObject clan)
        {
            var ratings = Members(clan).Select(m => players.TryGetValue((string)m["player_id"], out var p) ? (long)User(p)["pvp_rating"] : 0)
                .OrderByDescending(r => r).ToList();
            var weights = Table("clan_strength").ToDictionary(r => (int)(long)r["member_rank"], r => (double)r["value"]);
            double last = weights.Count > 0 ? weights[weights.Keys.Max()] : 1;
            return (long)ratings.Select((r, i) => r * (weights.TryGetValue(i + 1, out double w) ? w : last)).Sum();
        }

        private JObject NewMember(string clanId, JObject player, int role)
        {
            string now = Now();
            return new JObject
            {
                ["clan_id"] = clanId, ["player_id"] = User(player)["player_id"], ["name"] = User(player)["name"], ["level"] = User(player)["level"],
                ["tournament_battle_count"] = 0, ["tournament_score"] = 0, ["facebook_id"] = User(player)["facebook_id"], ["role"] = role,
                ["pvp_rating"] = User(player)["pvp_rating"], ["request_card_ts"] = "1970-01-01T00:00:00Z",
                ["remaining_daily_donation"] = DonationLimit(player), ["donation_sent_per_week"] = 0, ["donation_request"] = NoDonationRequest(),
                ["active_timestamp"] = now, ["joined_timestamp"] = now, ["online"] = 1
            };
        }

        // A member without an open card request: the client reads the request's fields without checking for null.
        private static JObject NoDonationRequest()
        {
            return new JObject { ["card_request_amount"] = 0, ["received_card"] = new JObject(), ["card_code"] = "" };
        }

        private static JObject OpenDonationRequest(JObject member)
        {
            return member["donation_request"] is JObject request && !string.IsNullOrEmpty((string)request["card_code"])
                ? request : throw new GameError(NotFound, "no donation request");
        }

        // A card request runs for a day; the next one can be made a day after it.
        private static DateTime RequestExpiry(JObject member)
        {
            return ParseTime(member["request_card_ts"]).AddHours(24);
        }

        private long DonationLimit(JObject player)
        {
            return (long)Table("pvp_ranks").First(r => (long)r["pvp_rank"] == PvpRank(player))["daily_card_donation_limit"];
        }

        private static JObject ParseBadge(string text)
        {
            JObject badge = Json.Parse(text);
            return new JObject { ["badge_crest"] = badge["badge_crest"], ["badge_color"] = badge["badge_color"] };
        }

        // ---- chat room events ----

        // Builds a chat event, keeps it in the clan's history and sends it to the clan's chat room; after the reply: a moment
        // later, once the requesting client has read its reply, whose handler reads what the event's handler clears.
        private void ClanEvent(JObject clan, string action, JObject owner, JObject fields, bool afterReply = false)
        {
            var e = new JObject
            {
                ["action"] = action,
                ["owner_id"] = owner != null ? User(owner)["player_id"] : "",
                ["owner_name"] = owner != null ? User(owner)["name"] : "",
                ["timestamp"] = Program.NowMs(),
                ["message_id"] = NewMessageId()
            };
            e.Merge(fields);
            RecordChatMessage((string)clan["clan_id"], e);
            if (!afterReply)
            {
                ChatSession.Broadcast((string)clan["clan_id"], e);
                return;
            }
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(300);
                lock (Program.Gate)
                {
                    ChatSession.Broadcast((string)clan["clan_id"], e);
                }
            }) { IsBackground = true }.Start();
        }

        public string NewMessageId()
        {
            return NewId("m");
        }

        public JObject ChatOnlineEvent(string playerId, string room)
        {
            if (playerId == null || !clans.TryGetValue(room, out var clan) || !players.TryGetValue(playerId, out var player))
            {
                return null;
            }
            JObject member = Members(clan).FirstOrDefault(m => (string)m["player_id"] == playerId) as JObject;
            if (member == null)
            {
                return null;
            }
            member["active_timestamp"] = Now();
            return new JObject
            {
                ["action"] = "PLAYER_ONLINE", ["owner_id"] = playerId, ["owner_name"] = User(player)["name"], ["timestamp"] = Program.NowMs(),
                ["message_id"] = NewMessageId(), ["clan_member"] = MemberOut(member)
            };
        }

        public JObject ChatOfflineEvent(string playerId, string room)
        {
            if (playerId == null || !clans.ContainsKey(room) || !players.TryGetValue(playerId, out var player))
            {
                return null;
            }
            return new JObject
            {
                ["action"] = "PLAYER_OFFLINE", ["owner_id"] = playerId, ["owner_name"] = User(player)["name"], ["timestamp"] = Program.NowMs(),
                ["message_id"] = NewMessageId()
            };
        }

        // Chat lines go to the clan's messages, everything else to its activities; each keeps the last 50.
        public void RecordChatMessage(string room, JObject chatEvent)
        {
            if (!clans.TryGetValue(room, out var clan))
            {
                return;
            }
            string list = (string)chatEvent["action"] == "CHAT_SAY" ? "messages" : "activities";
            JObject server = Server(clan);
            if (!(server[list] is JArray history))
            {
                history = new JArray();
                server[list] = history;
            }
            history.Add(new JObject { ["message_id"] = chatEvent["message_id"], ["message_content"] = Json.Line(chatEvent) });
            while (history.Count > 50)
            {
                history.RemoveAt(0);
            }
        }

        private void PushGameEvent(string playerId, string action, JObject data)
        {
            if (online.TryGetValue(playerId, out var session))
            {
                session.PushEvent(action, data);
            }
        }

        // ---- create, edit, read ----

        private void CheckClanCooldown(JObject player)
        {
            JObject user = User(player);
            if (!string.IsNullOrEmpty((string)user["clan_id"]))
            {
                throw new GameError(BadRequest, "already in a clan");
            }
            DateTime now = DateTime.UtcNow;
            if (now < ParseTime(user["leave_clan_timestamp"]).AddHours((double)Config["join_clan_cooldown"])
                || now < ParseTime(user["kick_cooldown_expired_ts"]))
            {
                throw new GameError(ClanCooldown, "clan cooldown");
            }
        }

        private JToken CreateClan(GameSession session, JObject args)
        {
            JObject player = Player(args);
            CheckClanCooldown(player);
            string name = Arg(args, "clan_name").Trim();
            if (name.Length < Cfg("clan_name_min_length") || name.Length > Cfg("clan_name_max_length"))
            {
                throw new GameError(BadRequest, "clan name length");
            }
            if (clans.Values.Any(c => string.Equals((string)c["clan_name"], name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new GameError(DuplicateClanName, "clan name taken");
            }
            Spend(player, "soft_currency", Cfg("create_clan_price_soft"));
            string id = NewId("c");
            var clan = new JObject
            {
                ["clan_id"] = id, ["clan_name"] = name, ["clan_description"] = (string)args["clan_description"] ?? "",
                ["clan_badge"] = ParseBadge(Arg(args, "clan_badge")), ["clan_country"] = Arg(args, "clan_country"),
                ["clan_pvp_rating_required"] = long.Parse(Arg(args, "clan_pvp_rating_required")), ["tournament_id"] = null,
                ["force_ended_tournament_id"] = null, ["tournament_won"] = 0, ["clan_type"] = int.Parse(Arg(args, "clan_type")),
                ["clan_members"] = new JArray(NewMember(id, player, 0))
            };
            clans[id] = clan;
            User(player)["clan_id"] = id;
            ProgressAchievements(player, "join_clan", 1);
            ((JArray)player["clan_join_requests"]).Clear();
            return new JObject { ["user"] = User(player).DeepClone(), ["clan"] = ClanOut(clan) };
        }

        private JToken EditClan(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            if (RoleOf(Member(clan, (string)User(player)["player_id"])) > 1)
            {
                throw new GameError(BadRequest, "only the leader and co-leaders edit the clan");
            }
            clan["clan_description"] = (string)args["clan_description"] ?? "";
            clan["clan_badge"] = ParseBadge(Arg(args, "clan_badge"));
            clan["clan_country"] = Arg(args, "clan_country");
            clan["clan_pvp_rating_required"] = long.Parse(Arg(args, "clan_pvp_rating_required"));
            clan["clan_type"] = int.Parse(Arg(args, "clan_type"));
            ClanEvent(clan, "EDIT_CLAN", player, new JObject { ["clan"] = ClanOut(clan) });
            return new JObject { ["clan"] = ClanOut(clan) };
        }

        private JToken GetPlayerClan(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            JObject server = Server(clan);
            JToken sparring = JValue.CreateNull();
            if (server["sparring"] is JObject s && ParseTime(s["expires"]) > DateTime.UtcNow)
            {
                sparring = new JObject
                {
                    ["owner_id"] = s["owner_id"],
                    ["request_remaining_time"] = (int)(ParseTime(s["expires"]) - DateTime.UtcNow).TotalSeconds
                };
            }
            return new JObject
            {
                ["clan"] = ClanOut(clan),
                ["activities"] = server["activities"]?.DeepClone() ?? new JArray(),
                ["messages"] = server["messages"]?.DeepClone() ?? new JArray(),
                ["friendly_sparring_request"] = sparring
            };
        }

        private JToken RecommendedClans(GameSession session, JObject args)
        {
            JObject player = Player(args);
            long rating = (long)User(player)["pvp_rating"];
            var list = clans.Values.Where(c => (long)c["clan_type"] != 2 && (long)c["clan_pvp_rating_required"] <= rating
                    && Members(c).Count < Cfg("max_players_in_clan"))
                .OrderByDescending(c => (string)c["clan_country"] == (string)User(player)["region"]).ThenByDescending(ClanScore)
                .Take(10).Select(c => ClanSummary((string)c["clan_id"]));
            return new JObject { ["recommended_clans"] = new JArray(list) };
        }

        // name (part of the clan name), country, clan_type and pvp_rating_required (the most a clan may require) narrow the list when given.
        private JToken SearchClans(GameSession session, JObject args)
        {
            Player(args);
            string name = (string)args["name"] ?? "";
            string country = (string)args["country"];
            int type = int.TryParse((string)args["clan_type"], out int t) ? t : -1;
            long maxRating = long.TryParse((string)args["pvp_rating_required"], out long r) ? r : long.MaxValue;
            var list = clans.Values.Where(c => ((string)c["clan_name"]).Contains(name, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(country) || (string)c["clan_country"] == country)
                    && (type < 0 || (long)c["clan_type"] == type) && (long)c["clan_pvp_rating_required"] <= maxRating)
                .OrderBy(c => (string)c["clan_name"]).Take(50).Select(c => ClanSummary((string)c["clan_id"]));
            return new JObject { ["clan_search"] = new JArray(list) };
        }

        // ---- join requests ----

        private static JArray JoinRequests(JObject clan)
        {
            JObject server = Server(clan);
            if (!(server["join_requests"] is JArray list))
            {
                list = new JArray();
                server["join_requests"] = list;
            }
            return list;
        }

        private void SetJoinRequest(JObject player, JObject clan, int status)
        {
            var requests = (JArray)player["clan_join_requests"];
            foreach (JToken old in requests.Where(x => (string)x["clan_id"] == (string)clan["clan_id"]).ToList())
            {
                old.Remove();
            }
            requests.Add(new JObject
            {
                ["player_id"] = User(player)["player_id"], ["clan_id"] = clan["clan_id"], ["clan_name"] = clan["clan_name"], ["request_status"] = status
            });
        }

        private JObject AddToClan(JObject clan, JObject player, bool afterReply = false)
        {
            JObject member = NewMember((string)clan["clan_id"], player, 3);
            Members(clan).Add(member);
            User(player)["clan_id"] = clan["clan_id"];
            ProgressAchievements(player, "join_clan", 1);
            ((JArray)player["clan_join_requests"]).Clear();
            foreach (JObject other in clans.Values)
            {
                foreach (JToken r in JoinRequests(other).Where(x => (string)x == (string)User(player)["player_id"]).ToList())
                {
                    r.Remove();
                }
            }
            ClanEvent(clan, "JOINED_CLAN_BROADCAST", player, new JObject { ["new_member"] = MemberOut(member) }, afterReply);
            return member;
        }

        private JToken JoinClan(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            CheckClanCooldown(player);
            if ((long)clan["clan_type"] == 2 || (long)User(player)["pvp_rating"] < (long)clan["clan_pvp_rating_required"]
                || Members(clan).Count >= Cfg("max_players_in_clan"))
            {
                return new JObject { ["status"] = "ERROR", ["clan_member"] = null };
            }
            string playerId = (string)User(player)["player_id"];
            if ((long)clan["clan_type"] == 0)
            {
                JObject member = AddToClan(clan, player);
                return new JObject { ["status"] = "JOINED", ["clan_member"] = MemberOut(member) };
            }
            if (!JoinRequests(clan).Any(x => (string)x == playerId))
            {
                JoinRequests(clan).Add(playerId);
            }
            SetJoinRequest(player, clan, 1);
            ClanEvent(clan, "JOIN_REQUEST", player, new JObject
            {
                ["potential_member"] = new JObject
                {
                    ["facebook_id"] = User(player)["facebook_id"], ["player_id"] = playerId, ["level"] = User(player)["level"], ["player_name"] = User(player)["name"]
                }
            });
            return new JObject { ["status"] = "SENT", ["clan_member"] = null };
        }

        private JToken CancelJoinRequest(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            string playerId = (string)User(player)["player_id"];
            JToken pending = JoinRequests(clan).FirstOrDefault(x => (string)x == playerId) ?? throw new GameError(NotFound, "no join request");
            pending.Remove();
            foreach (JToken r in player["clan_join_requests"].Where(x => (string)x["clan_id"] == (string)clan["clan_id"]).ToList())
            {
                r.Remove();
            }
            ClanEvent(clan, "CANCEL_JOIN_REQUEST", player, new JObject { ["player_name"] = User(player)["name"] });
            return new JObject { ["code"] = "OK" };
        }

        private JObject PendingRequester(JObject clan, string requesterId)
        {
            JToken pending = JoinRequests(clan).FirstOrDefault(x => (string)x == requesterId) ?? throw new GameError(NotFound, "no join request from " + requesterId);
            pending.Remove();
            return players[requesterId];
        }

        private JToken AcceptJoinRequest(GameSession session, JObject args)
        {
            JObject clan = Clan(Arg(args, "clan_id"));
            JObject accepter = Player(args, "clan_member_id");
            if (RoleOf(Member(clan, (string)User(accepter)["player_id"])) > 2)
            {
                throw new GameError(BadRequest, "members do not accept join requests");
            }
            JObject requester = PendingRequester(clan, Arg(args, "requester_id"));
            if (!string.IsNullOrEmpty((string)User(requester)["clan_id"]))
            {
                throw new GameError(BadRequest, "requester is already in a clan");
            }
            ClanEvent(clan, "ACCEPT_JOIN_REQUEST", accepter, new JObject
            {
                ["new_member_name"] = User(requester)["name"], ["new_member_id"] = User(requester)["player_id"]
            });
            JObject member = AddToClan(clan, requester, true);
            PushGameEvent((string)User(requester)["player_id"], "JOINED_CLAN", new JObject { ["member_data"] = MemberOut(member) });
            return new JObject { ["clan"] = ClanOut(clan) };
        }

        private JToken DeclineJoinRequest(GameSession session, JObject args)
        {
            JObject decliner = Player(args, "clan_member_id");
            JObject clan = ClanOf(decliner);
            if (RoleOf(Member(clan, (string)User(decliner)["player_id"])) > 2)
            {
                throw new GameError(BadRequest, "members do not decline join requests");
            }
            JObject requester = PendingRequester(clan, Arg(args, "requester_id"));
            SetJoinRequest(requester, clan, 2);
            ClanEvent(clan, "DECLINE_JOIN_REQUEST", decliner, new JObject
            {
                ["clan_member_player_id"] = User(decliner)["player_id"], ["clan_member_player_name"] = User(decliner)["name"],
                ["declined_player_name"] = User(requester)["name"], ["declined_player_id"] = User(requester)["player_id"]
            }, true);
            PushGameEvent((string)User(requester)["player_id"], "DECLINE_JOIN_REQUEST", new JObject
            {
                ["clan_id"] = clan["clan_id"], ["clan_name"] = clan["clan_name"]
            });
            return new JObject();
        }

        private JToken MarkDeclineSeen(GameSession session, JObject args)
        {
            JObject player = Player(args);
            var ids = ArgList(args, "clan_ids").ToHashSet();
            foreach (JToken r in player["clan_join_requests"].Where(x => ids.Contains((string)x["clan_id"]) && (long)x["request_status"] == 2).ToList())
            {
                r.Remove();
            }
            return new JObject();
        }

        // ---- roles, kick, leave ----

        private JToken ChangeMemberRole(GameSession session, JObject args)
        {
            JObject requester = Player(args, "requester_player_id");
            JObject target = Player(args, "change_role_player_id");
            JObject clan = ClanOf(requester);
            JObject by = Member(clan, (string)User(requester)["player_id"]);
            JObject member = Member(clan, (string)User(target)["player_id"]);
            // The client sends the role's number; its name is read as well.
            int newRole = int.TryParse(Arg(args, "new_role"), out int number) && number >= 0 && number < roles.Length ? number : Array.IndexOf(roles, Arg(args, "new_role"));
            int oldRole = RoleOf(member);
            if (newRole < 0 || RoleOf(by) >= oldRole || (newRole <= RoleOf(by) && RoleOf(by) != 0))
            {
                throw new GameError(BadRequest, "role change not allowed");
            }
            member["role"] = newRole;
            if (newRole == 0)
            {
                by["role"] = 1;
            }
            ClanEvent(clan, "CHANGE_MEMBER_ROLE", requester, new JObject
            {
                ["new_role"] = newRole, ["old_role"] = oldRole, ["requester_player_id"] = User(requester)["player_id"],
                ["requester_name"] = User(requester)["name"], ["role_changed_player_id"] = User(target)["player_id"], ["role_changed_name"] = User(target)["name"]
            });
            return new JObject { ["clan_members"] = new JArray(Members(clan).Cast<JObject>().Select(MemberOut)) };
        }

        private void RemoveFromClan(JObject clan, JObject player)
        {
            string playerId = (string)User(player)["player_id"];
            JObject member = Member(clan, playerId);
            member.Remove();
            User(player)["clan_id"] = "";
            if (Server(clan)["sparring"] is JObject s && (string)s["owner_id"] == playerId)
            {
                Server(clan).Remove("sparring");
            }
            if (Members(clan).Count == 0)
            {
                clans.Remove((string)clan["clan_id"]);
            }
            else if (RoleOf(member) == 0)
            {
                var heir = Members(clan).Cast<JObject>().OrderBy(RoleOf).ThenBy(m => (string)m["joined_timestamp"]).First();
                heir["role"] = 0;
            }
        }

        private JToken KickMember(GameSession session, JObject args)
        {
            JObject requester = Player(args, "requester_player_id");
            JObject target = Player(args, "kicked_player_id");
            JObject clan = ClanOf(requester);
            if (RoleOf(Member(clan, (string)User(requester)["player_id"])) >= Math.Min(2, RoleOf(Member(clan, (string)User(target)["player_id"]))))
            {
                throw new GameError(BadRequest, "kick not allowed");
            }
            ClanEvent(clan, "KICK_CLAN_MEMBER", requester, new JObject
            {
                ["kicker_player_id"] = User(requester)["player_id"], ["kicked_player_id"] = User(target)["player_id"],
                ["kicker_name"] = User(requester)["name"], ["kicked_name"] = User(target)["name"]
            });
            RemoveFromClan(clan, target);
            User(target)["kick_cooldown_expired_ts"] = DateTime.UtcNow.AddHours((double)Config["kick_out_clan_cooldown"]).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            return new JObject { ["user"] = User(target).DeepClone() };
        }

        private JToken LeaveClan(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            ClanEvent(clan, "LEAVE_CLAN", player, new JObject());
            RemoveFromClan(clan, player);
            User(player)["leave_clan_timestamp"] = Now();
            return new JObject { ["user"] = User(player).DeepClone() };
        }

        private JToken RemoveActivityMessage(GameSession session, JObject args)
        {
            JObject clan = Clan(Arg(args, "clan_id"));
            string id = Arg(args, "message_id");
            foreach (JToken m in (Server(clan)["activities"] as JArray ?? new JArray()).Where(x => (string)x["message_id"] == id).ToList())
            {
                m.Remove();
            }
            return new JObject();
        }

        // ---- donations ----

        private JToken RequestCardDonation(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            JObject member = Member(clan, (string)User(player)["player_id"]);
            string code = Arg(args, "card_code");
            string rarity = ((string)CardData(code)["rarity"]).ToLowerInvariant();
            long amount = (long)Table("pvp_ranks").First(r => (long)r["pvp_rank"] == PvpRank(player))[rarity + "_card_request_limit"];
            if (member["donation_request"] is JObject open && ((JObject)open["received_card"]).Count > 0)
            {
                throw new GameError(BadRequest, "claim the open donation request first");
            }
            if (DateTime.UtcNow < RequestExpiry(member))
            {
                throw new GameError(BadRequest, "one card request a day");
            }
            member["donation_request"] = new JObject { ["card_request_amount"] = amount, ["received_card"] = new JObject(), ["card_code"] = code };
            member["request_card_ts"] = Now();
            ClanEvent(clan, "REQUEST_CARD_DONATION", player, new JObject { ["amount"] = amount, ["card_code"] = code });
            return new JObject { ["clan_member"] = MemberOut(member) };
        }

        private JToken SendCardDonation(GameSession session, JObject args)
        {
            JObject donor = Player(args, "donor_id");
            JObject requester = Player(args, "requester_id");
            JObject clan = Clan(Arg(args, "clan_id"));
            JObject donorMember = Member(clan, (string)User(donor)["player_id"]);
            JObject requesterMember = Member(clan, (string)User(requester)["player_id"]);
            int amount = int.Parse(Arg(args, "card_amount"));
            var request = OpenDonationRequest(requesterMember);
            var received = (JObject)request["received_card"];
            long got = received.Properties().Sum(p => (long)p.Value);
            string code = (string)request["card_code"];
            JObject card = FindIn(donor, "cards", "card_code", code);
            string donorId = (string)User(donor)["player_id"];
            long given = ((long?)received[donorId] ?? 0) + amount;
            if (amount <= 0 || (long)card["amount"] < amount || got + amount > (long)request["card_request_amount"] || (long)donorMember["remaining_daily_donation"] < amount
                || given > ((long)request["card_request_amount"] + 1) / 2 || donorMember == requesterMember || DateTime.UtcNow >= RequestExpiry(requesterMember))
            {
                throw new GameError(BadRequest, "donation not possible");
            }
            card["amount"] = (long)card["amount"] - amount;
            received[donorId] = given;
            donorMember["remaining_daily_donation"] = (long)donorMember["remaining_daily_donation"] - amount;
            donorMember["donation_sent_per_week"] = (long)donorMember["donation_sent_per_week"] + amount;
            var stats = (JObject)donor["player_stats"]["stats"];
            stats["total_donations"] = (long)stats["total_donations"] + amount;
            Earn(donor, "soft_currency", amount * Cfg(((string)CardData(code)["rarity"]).ToLowerInvariant() + "_card_donate_currency"));
            ClanEvent(clan, "SEND_CARD_DONATION", donor, new JObject
            {
                ["requester_id"] = User(requester)["player_id"], ["donor_id"] = donorId, ["requester_name"] = User(requester)["name"],
                ["donor_name"] = User(donor)["name"], ["received_card"] = received.DeepClone()
            });
            return new JObject
            {
                ["user"] = User(donor).DeepClone(), ["donated_card"] = card.DeepClone(),
                ["donor_clan_member"] = MemberOut(donorMember), ["requester_clan_member"] = MemberOut(requesterMember)
            };
        }

        private JToken ClaimCardDonation(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = Clan(Arg(args, "clan_id"));
            JObject member = Member(clan, (string)User(player)["player_id"]);
            var request = OpenDonationRequest(member);
            int amount = (int)((JObject)request["received_card"]).Properties().Sum(p => (long)p.Value);
            if (amount < (long)request["card_request_amount"] && DateTime.UtcNow < RequestExpiry(member))
            {
                throw new GameError(BadRequest, "the request is neither complete nor expired");
            }
            var changed = new List<JObject>();
            AddCard(player, (string)request["card_code"], amount, changed);
            member["donation_request"] = NoDonationRequest();
            ClanEvent(clan, "CLAIM_CARD_DONATION", player, new JObject());
            return new JObject { ["received_card"] = changed[0].DeepClone() };
        }

        // ---- friendly sparring ----

        private JToken SendSparring(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            JObject server = Server(clan);
            if (server["sparring"] is JObject s && ParseTime(s["expires"]) > DateTime.UtcNow)
            {
                throw new GameError(BadRequest, "a sparring request is open");
            }
            server["sparring"] = new JObject
            {
                ["owner_id"] = User(player)["player_id"], ["preset_id"] = Arg(args, "preset_id"),
                ["expires"] = DateTime.UtcNow.AddSeconds(SparringSeconds).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")
            };
            ClanEvent(clan, "FRIENDLY_SPARRING_REQUEST", player, new JObject { ["request_remaining_time"] = SparringSeconds });
            return new JObject { ["request_status"] = "SENT", ["request_remaining_time"] = SparringSeconds };
        }

        private JToken AcceptSparring(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            string playerId = (string)User(player)["player_id"];
            if (!(Server(clan)["sparring"] is JObject s) || ParseTime(s["expires"]) <= DateTime.UtcNow || (string)s["owner_id"] == playerId
                || !online.TryGetValue((string)s["owner_id"], out var ownerSession))
            {
                return new JObject { ["accepted"] = 0 };
            }
            Server(clan).Remove("sparring");
            JObject owner = players[(string)s["owner_id"]];
            // The room hears of it after the accepting client has read its reply, which still reads the pending request.
            ClanEvent(clan, "ACCEPT_FRIENDLY_SPARRING_REQUEST", owner, new JObject { ["challenged_id"] = playerId, ["challenged_name"] = User(player)["name"] }, true);
            string room = Guid.NewGuid().ToString();
            string ownerId = (string)User(owner)["player_id"];
            // The match's result goes to the chat once, from whichever player ends it first.
            Server(clan)["sparring_match"] = new JArray(ownerId, playerId);
            var data = new JObject { [ownerId] = MatchData(owner, (string)s["preset_id"]), [playerId] = MatchData(player, Arg(args, "preset_id")) };
            OpenRoom(room, ownerId, playerId, false);
            foreach (var (target, self, other) in new[] { (ownerSession, ownerId, playerId), (session, playerId, ownerId) })
            {
                target.PushEvent("START_MATCH", new JObject
                {
                    ["player_id"] = self, ["opponent_id"] = other, ["room_id"] = room, ["tournament_id"] = null, ["data"] = data.DeepClone()
                });
            }
            return new JObject { ["accepted"] = 1 };
        }

        private JToken CancelSparring(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject clan = ClanOf(player);
            if (!(Server(clan)["sparring"] is JObject s) || (string)s["owner_id"] != (string)User(player)["player_id"])
            {
                return new JObject { ["cancelled"] = 0 };
            }
            Server(clan).Remove("sparring");
            ClanEvent(clan, "CANCEL_FRIENDLY_SPARRING_REQUEST", player, new JObject());
            return new JObject { ["cancelled"] = 1 };
        }

        private JToken EndFriendlyMatch(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject opponent = Player(args, "opponent_id");
            if (clans.TryGetValue((string)User(player)["clan_id"] ?? "", out var clan) && Server(clan)["sparring_match"] is JArray match
                && match.Values<string>().Contains((string)User(player)["player_id"]) && match.Values<string>().Contains((string)User(opponent)["player_id"]))
            {
                Server(clan).Remove("sparring_match");
                ClanEvent(clan, "FRIENDLY_SPARRING_RESULT", player, new JObject
                {
                    ["opponent_id"] = User(opponent)["player_id"], ["opponent_name"] = User(opponent)["name"], ["match_res"] = int.Parse(Arg(args, "match_res"))
                });
            }
            return new JObject();
        }

        private JToken ClanLeaderboard(string key, JObject args)
        {
            int from = int.TryParse((string)args["initial_position"], out int f) ? f : 1;
            int to = int.TryParse((string)args["last_position"], out int t) ? t : from + 49;
            var rows = clans.Values.OrderByDescending(ClanScore).ThenBy(c => (string)c["clan_id"]).Skip(Math.Max(0, from - 1)).Take(Math.Max(0, to - from + 1))
                .Select(c => new JObject
                {
                    ["clan_id"] = c["clan_id"], ["clan_name"] = c["clan_name"], ["amount_members"] = Members(c).Count,
                    ["clan_badge"] = c["clan_badge"].DeepClone(), ["current_strength"] = ClanScore(c)
                });
            return new JObject { [key] = new JArray(rows) };
        }
    }
}
