// Stand-in for the game server's achievements: the player's unclaimed achievements advance by their objective as the
// play happens (ACHIEVEMENT_PROGRESSION to the player's session with those that moved), and the claim of a complete
// one grants its currencies and gives the player the next level of its slot, which starts from the progress made.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private void AddAchievementActions()
        {
            actions["claim_achievement"] = ClaimAchievement;
        }

        private void ProgressAchievements(JObject player, string objective, int amount)
        {
            var moved = new JArray();
            foreach (JObject achievement in player["achievements"])
            {
                if (!(bool)achievement["is_claimed"] && (string)Row("achievement", "achievement_id", (string)achievement["achievement_id"])["achievement_objective"] == objective)
                {
                    achievement["achievement_progress"] = (long)achievement["achievement_progress"] + amount;
                    moved.Add(achievement.DeepClone());
                }
            }
            if (moved.Count > 0)
            {
                PushGameEvent((string)User(player)["player_id"], "ACHIEVEMENT_PROGRESSION", new JObject { ["achievements"] = moved });
            }
        }

        private JToken ClaimAchievement(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject achievement = FindIn(player, "achievements", "achievement_id", Arg(args, "achievement_id"));
            JObject data = Row("achievement", "achievement_id", (string)achievement["achievement_id"]);
            if ((bool)achievement["is_claimed"] || (long)achievement["achievement_progress"] < (long)data["achievement_objective_value"])
            {
                throw new GameError(BadRequest, "achievement is not complete or already claimed");
            }
            achievement["is_claimed"] = 1;
            Earn(player, "hard_currency", (long)data["hard_currency_reward"]);
            Earn(player, "soft_currency", (long)data["soft_currency_reward"]);
            var next = Table("achievement").FirstOrDefault(a => (long)a["slot_no"] == (long)data["slot_no"]
                && (long)a["achievement_level"] == (long)data["achievement_level"] + 1);
            if (next != null)
            {
                var entry = new JObject
                {
                    ["player_id"] = User(player)["player_id"], ["achievement_id"] = next["achievement_id"],
                    ["achievement_progress"] = achievement["achievement_progress"], ["is_claimed"] = 0, ["created_at"] = Now()
                };
                ((JArray)player["achievements"]).Add(entry);
                PushGameEvent((string)User(player)["player_id"], "ACHIEVEMENT_PROGRESSION", new JObject { ["achievements"] = new JArray(entry.DeepClone()) });
            }
            return new JObject { ["user"] = User(player).DeepClone() };
        }
    }
}
