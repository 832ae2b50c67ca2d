/*
 * Requests a player's profile by player_id under get_profile_stats on the game server and models
 * the reply: the user, their statistics, and equipment and card presets keyed by preset number.
 * The two helper methods turn each preset's stored IDs into full objects by looking them up in the
 * shared GameData of GameAuthentication, so that data must already be loaded before either helper
 * is called.
 */
using System;
using System.Collections.Generic;

using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;

using Newtonsoft.Json;

namespace TaltaTix.Hope.SocialManagement.Requests
{
    public class GetProfileStats : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
        }

        public GetProfileStats(Params param, Action<Response> response) : base(response)
        {
            this.AddParameter("player_id", param.PlayerID);
        }

        public override string ActionName { get { return "get_profile_stats"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(GetProfileStatsResult); } }
    }

    public class GetProfileStatsResult : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("stats")]
        public PlayerStatistics Stats { get; private set; }

        [JsonProperty("equipment_preset")]
        public Dictionary<int, EquipmentPresetElement[]> EquipmentPresets { get; private set; }

        [JsonProperty("card_preset")]
        public Dictionary<int, CardPresetElement[]> CardPresets { get; private set; }

        /// <summary>
        /// Builds one list per preset key, looking up each element's GameDataId in array order; for
        /// example, preset 2 holding three elements yields key 2 with three equipment entries in
        /// the same order.
        /// </summary>
        public Dictionary<int, List<GameDataEquipment>> GetEquipmentsLists()
        {
            Dictionary<int, List<GameDataEquipment>> ret = new Dictionary<int, List<GameDataEquipment>>();
            foreach (var item in this.EquipmentPresets)
            {
                if (!ret.ContainsKey(item.Key))
                {
                    ret.Add(item.Key, new List<GameDataEquipment>());
                }

                for (int i = 0; i < item.Value.Length; i++)
                {
                    ret[item.Key].Add(GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataEquipmentById(item.Value[i].GameDataId));
                }
            }

            return ret;
        }

        /// <summary>
        /// Same shape as GetEquipmentsLists, except that each preset element becomes a newly
        /// created PlayerCard instead of a looked-up object.
        /// </summary>
        public Dictionary<int, List<PlayerCard>> GetCards()
        {
            Dictionary<int, List<PlayerCard>> ret = new Dictionary<int, List<PlayerCard>>();

            foreach (var item in this.CardPresets)
            {
                if (!ret.ContainsKey(item.Key))
                {
                    ret.Add(item.Key, new List<PlayerCard>());
                }

                for (int i = 0; i < item.Value.Length; i++)
                {
                    // Every card is built at level 1 from its GameDataID alone, whatever level the
                    // player's own copy may have.
                    int level = 1;
                    PlayerCard card = new PlayerCard();
                    card.SetGameData(GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataCardById(item.Value[i].GameDataID), level);
                    ret[item.Key].Add(card);
                }
            }

            return ret;
        }
    }
}
