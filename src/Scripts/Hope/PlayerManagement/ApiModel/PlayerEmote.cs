/*
 * Holds one owned emote from JSON and lazily resolves its static data from the loaded game data by
 * GameDataID, caching the first result.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;


namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerEmote
    {
        private GameDataEmote gameData;

        [JsonProperty("emote_id")]
        public string GameDataID { get; private set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; private set; }

        [JsonProperty("purchased_at")]
        public DateTime PurchasedAt { get; private set; }

        public GameDataEmote GetGameData()
        {
            if (gameData == null)
                gameData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEmoteById(GameDataID);
            return gameData;
        }

        /// <summary>
        /// Changes only this object's flag and raises no event.
        /// </summary>
        public void SetActive(bool isActive)
        {
            IsActive = isActive;
        }
    }
}
