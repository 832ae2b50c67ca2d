/*
 * Sends the get_free_loot_box action for one player and reads the reply into GetFreeLootBoxModel,
 * which carries the granted box and the refreshed daily reward list that
 * LootBoxManager.GetFreeLootBox stores.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{

    public class GetFreeLootBoxRequest : GameRequest 
    {
        public override Type ModelDataType => typeof(GetFreeLootBoxModel);
        public override string ActionName => "get_free_loot_box";
        public GetFreeLootBoxRequest(string playerID, Action<Response> response) : base(response)
        {
            AddParameter("player_id", playerID);
        }
    }

    public class GetFreeLootBoxModel : ResponseData {
        [JsonProperty("free_loot_box")]
        public PlayerLootBox FreeLootBox;

        [JsonProperty("daily_reward")]
        public PlayerDailyReward[] DailyRewardItem;
    }
}
