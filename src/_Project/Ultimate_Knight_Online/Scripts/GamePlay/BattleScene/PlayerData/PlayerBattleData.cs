/*
 * Builds a player's battle snapshot from matchmaking data: profile, per-card battle wrappers,
 * equipment, stats computed at join time, and clan info. The parameterless constructor leaves
 * everything for JSON deserialization to fill.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Model
{
    [Serializable]
    public class PlayerBattleData
    {
        [JsonProperty]
        public readonly ClanSearchResultData ClanInfo;

        public PlayerBattleData()
        {
        }

        public PlayerBattleData(MatchmakingUserData userMatchData)
        {
            Player = userMatchData.User;
            // Each card is wrapped in a PlayerBattleCard, which looks up its game data at once, so
            // card IDs must resolve at this point.
            CreateCardsData(userMatchData);
            CreateEquipmentsData(userMatchData);
            CreateStatsData(userMatchData);
            ClanInfo = userMatchData.ClanInfo;
        }

        [JsonProperty]
        public HopeUser Player { get; private set; }

        [JsonProperty]
        public PlayerBattleEquipments Equipments { get; private set; }

        [JsonProperty]
        public PlayerBattleCard[] Cards { get; private set; }

        [JsonProperty]
        public PlayerBattleStats Stats { get; private set; }

        private void CreateCardsData(MatchmakingUserData userMatchData)
        {
            var cardsCount = userMatchData.Cards.Count;
            Cards = new PlayerBattleCard[cardsCount];
            // One wrapper per card, in matchmaking order.
            for (int i = 0; i < cardsCount; i++)
            {
                Cards[i] = new PlayerBattleCard(userMatchData.Cards[i]);
            }
        }

        private void CreateEquipmentsData(MatchmakingUserData userMatchData)
        {
            // Equipment is copied into an array here, while the stats below read the original
            // sequence directly.
            Equipments = new PlayerBattleEquipments(userMatchData.Equipments.ToArray());
        }

        private void CreateStatsData(MatchmakingUserData userMatchData)
        {
            Stats = new PlayerBattleStats(userMatchData.User.Level, userMatchData.Equipments);
        }
    }
}
