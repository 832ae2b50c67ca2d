/*
 * Holds the signed-in player's server-side state, such as cards, equipment, presets, achievements,
 * daily rewards, tutorial progress and clan join requests, plus a HopeUser profile, and lets game
 * code update it in place. Update methods merge incoming data into the collections and then fire a
 * change event so subscribers can react. The public Raise methods fire those events after outside
 * edits. Reward and quest reroll checks compare the backend's server time with cooldown hours. A
 * private list of declined clan join requests is derived from ClanJoinRequests and rebuilt after
 * deserialization and after each change made here.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;

using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerData : TaltaTix.UserAuthentication.BasePlayerDataModel<HopeUser>
    {
        [JsonProperty("achievements")]
        public PlayerAchievement[] Achievements { get; private set; }
        [JsonProperty("cards")]
        public List<PlayerCard> Cards { get; private set; }
        [JsonProperty("equipment")]
        public List<PlayerEquipment> Equipments { get; private set; }
        [JsonProperty("card_presets")]
        public Dictionary<int /* preset index */, CardPresetElement[]> CardPresets { get; private set; }
        [JsonProperty("presets")]
        public Dictionary<int /* preset index */, EquipmentPresetElement[]> EquipmentPresets { get; private set; }
        [JsonProperty("loot_boxes")]
        public List<PlayerLootBox> LootBoxes { get; private set; }
        [JsonProperty("quests")]
        public List<PlayerQuest> Quests { get; private set; }
        [JsonProperty("player_stats")]
        public readonly PlayerStatisticsContainer PlayerStats;
        [JsonProperty("emote")]
        public List<PlayerEmote> Emotes { get; private set; }
        [JsonProperty("first_offer")]
        public List<PlayerFirstOfferItem> FirstOfferItems { get; private set; }

        [JsonProperty("daily_reward")]
        public List<PlayerDailyReward> DailyRewards { get; private set; }

        [JsonProperty("tutorial_checkpoints")]
        public List<PlayerTutorial> TutorialCheckpoints { get; private set; }

        [JsonProperty("clan_join_requests")]
        public List<PlayerClanJoinRequest> ClanJoinRequests { get; private set; }
        /// <summary>
        /// Derived cache of the ClanJoinRequests entries whose status is Declined. It is private
        /// and has no JsonProperty, so UpdateDeclinedClanJoinRequest rebuilds it rather than it
        /// being deserialized.
        /// </summary>
        private List<PlayerClanJoinRequest> declinedClanJoinRequests = new List<PlayerClanJoinRequest>();


        public event System.Action AchievementsChanged;
        public event System.Action CardsChanged;
        public event System.Action EquipmentsChanged;
        public event System.Action<int> EquipmentPresetChanged;
        public event System.Action QuestsChanged;
        public event System.Action UserDataChanged;

        public event System.Action FirstOfferChanged;

        public event System.Action ClaimDailyRewards;

        /// <summary>
        /// Leaves every collection null, so the methods below expect JSON or the other constructor
        /// to have filled the ones they use.
        /// </summary>
        public PlayerData()
        {

        }

        /// <summary>
        /// Stores the given lists and dictionaries by reference, without copying, so callers share
        /// them. Collections not passed here, such as DailyRewards or ClanJoinRequests, stay null.
        /// </summary>
        public PlayerData(
            HopeUser user, 
            List<PlayerEquipment> equipments,
            List<PlayerCard> cards,
            Dictionary<int, EquipmentPresetElement[]> equipPresets,
            Dictionary<int, CardPresetElement[]> cardPresets)
        {
            Cards = cards;
            Equipments = equipments;
            User = user;
            EquipmentPresets = equipPresets;
            CardPresets = cardPresets;
        }

        /// <summary>
        /// The Raise methods let code that edits these collections directly notify subscribers. The
        /// null-conditional call does nothing when no handler is attached.
        /// </summary>
        public void RaiseCardsChanged()
        {
            CardsChanged?.Invoke();
        }

        public void RaiseEquipmentsChanged()
        {
            EquipmentsChanged?.Invoke();
        }

        public void RaiseEquipmentPresetChanged(int presetID)
        {
            EquipmentPresetChanged?.Invoke(presetID);
        }
        public void RaiseUserDataChanged()
        {
            UserDataChanged?.Invoke();
        }

        public void RaiseQuestChanged()
        {
            QuestsChanged?.Invoke();
        }

        public void  RaiseFirstOfferChanged()
        {
            FirstOfferChanged?.Invoke();
        }

       
        /// <summary>
        /// Upserts by RewardID: a matching entry is replaced at its index, keeping list order, and
        /// an unknown ID is appended. For example, incoming A and C against stored A, B gives A
        /// (new), B, C. UserDataChanged fires once afterwards, even for an empty array.
        /// </summary>
        public void UpdateDailyRewards(PlayerDailyReward[] rewardsData)
        {
            foreach (var currentRewards in rewardsData)
            {
                int index = DailyRewards.FindIndex(o =>o.RewardID == currentRewards.RewardID);

                if (index != -1)
                {
                    DailyRewards[index] = currentRewards;
                }
                else
                {
                    DailyRewards.Add(currentRewards);
                }

            }

            RaiseUserDataChanged();
        }
        /// <summary>
        /// Appends one achievement without checking for an existing ID. A duplicate ID leaves two
        /// entries, and GetPlayerAchievementById returns the earlier one.
        /// </summary>
        public void UpdatePlayerAchievement(PlayerAchievement playerAchievement)
        {           
            PlayerAchievement[] achievements = Achievements;
            // A property cannot be passed by ref, so the array is resized through a local and
            // assigned back. Array.Resize allocates an array one longer, leaving the last slot for
            // the new entry.
            Array.Resize(ref achievements, (Achievements.Length + 1));
            Achievements = achievements;
            Achievements[Achievements.Length - 1] = playerAchievement;

            AchievementsChanged?.Invoke();
        }

        /// <summary>
        /// An unknown ID is ignored without raising AchievementsChanged. The found entry is changed
        /// in place, so anyone holding it sees the claim.
        /// </summary>
        public void UpdatePlayerAchievementAsClaimed(string achievementId)
        {
            PlayerAchievement playerAchievement = GetPlayerAchievementById(achievementId);

            if (playerAchievement != null)
            {
                playerAchievement.SetClaimed(true);
                AchievementsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Follows the same lookup rule as the claim update: nothing happens for an unknown ID.
        /// </summary>
        public void UpdatePlayerAchievementProgress(string achievementId,int achievementProgress)
        {
            PlayerAchievement playerAchievement = GetPlayerAchievementById(achievementId);

            if (playerAchievement != null)
            {
                playerAchievement.SetAchievementProgress(achievementProgress);
                AchievementsChanged?.Invoke();
            }
        }
        
        /// <summary>
        /// Scans linearly and returns the first entry with the ID, or null when none matches or the
        /// array is empty.
        /// </summary>
        public PlayerAchievement GetPlayerAchievementById(string achievementId)
        {
            for (int i= 0; i < Achievements.Length; i++) 
            {
                if(Achievements[i].AchievementId == achievementId)
                {
                    return Achievements[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Appends every item without checking for ones already held, and raises EquipmentsChanged
        /// only when the array is non-empty.
        /// </summary>
        public void UpdatePlayerEquipmentData(PlayerEquipment[] equipments)
        {

            foreach (PlayerEquipment equipment in equipments)
            {
                Equipments.Add(equipment);
            }
            if (equipments.Length > 0) RaiseEquipmentsChanged();
        }

        /// <summary>
        /// Upserts by GameDataID: a new card is added, while a known one keeps its object and takes
        /// the incoming values through UpdateData, so references to it stay valid. CardsChanged
        /// fires once, and not at all for an empty array.
        /// </summary>
        public void UpdatePlayerCardData(PlayerCard[] cards)
        {
            if (cards.Length > 0)
            {
                foreach (PlayerCard playerCard in cards)
                {
                    PlayerCard foundCard = Cards.Find(card => card.GameDataID == playerCard.GameDataID);

                    if (foundCard is null)
                        Cards.Add(playerCard);
                    else
                        foundCard.UpdateData(playerCard);
                }

                RaiseCardsChanged();
            }
        }

        public void UpdateFirstOfferItem(PlayerFirstOfferItem firstTimeOfferItem)
        {
            FirstOfferItems.Add(firstTimeOfferItem);

            RaiseFirstOfferChanged();
        }
        /// <summary>
        /// True unless some stored item has this PurchaseID. The empty-list check returns the same
        /// answer the loop would.
        /// </summary>
        public bool IsFirstTimePurchase(string productID)
        {
            if (FirstOfferItems.Count <= 0)
                return true;

            foreach (PlayerFirstOfferItem firstOfferItem in FirstOfferItems)
            {
                if(firstOfferItem.PurchaseID == productID)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Counts rewards whose last claim is at least the global FreeLootBoxCooldown hours before
        /// server time. With 24 hours, claims made 30 and 10 hours ago give 1. Unlike
        /// IsDailyRewardAvailable, it uses one cooldown for every reward rather than each type's
        /// CooldownTime.
        /// </summary>
        public int DailyRewardsAvailableCount()
        {
            Debug.Assert(DailyRewards != null, "Daily rewards data cannot be null");
            DateTime currentTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            int freeLootBoxCooldownHours = Singleton<TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.FreeLootBoxCooldown;
            int availableCount = 0;
            foreach (PlayerDailyReward dailyReward in DailyRewards)
            {
                if ((currentTime - dailyReward.ClaimedTimestamp).TotalHours >= freeLootBoxCooldownHours)
                {
                    availableCount++;
                }
            }
            return availableCount;

        }

        /// <summary>
        /// Available once the hours since the claim reach the type's CooldownTime, inclusive: with
        /// 24, exactly 24 hours elapsed counts as available.
        /// </summary>
        public bool IsDailyRewardAvailable(DailyRewardType dailyRewardType)
        {
            TimeSpan lootBoxDeltaTime = GetClaimedRewardDeltaTime(dailyRewardType);
            if (lootBoxDeltaTime.TotalHours >= (dailyRewardType.CooldownTime))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns CooldownTime hours minus the time since the claim, so a 24 h cooldown with 20 h
        /// elapsed leaves 4 h. The strict check still yields zero at exactly the cooldown, because
        /// the subtraction is zero then, so the result is never negative.
        /// </summary>
        public TimeSpan GetRemainingDailyRewardCooldownTime(DailyRewardType dailyRewardType)
        {
            TimeSpan lootBoxDeltaTime = GetClaimedRewardDeltaTime(dailyRewardType);
            
            // check if the loot box is available
            if (lootBoxDeltaTime.TotalHours > (dailyRewardType.CooldownTime)) 
            {
                return TimeSpan.Zero; // No cooldown remaining
            }

            return new TimeSpan(dailyRewardType.CooldownTime, 0, 0) - lootBoxDeltaTime;
        }
        
        /// <summary>
        /// Runs after the JSON has been mapped onto this object, so the declined cache reflects the
        /// loaded ClanJoinRequests.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            UpdateDeclinedClanJoinRequest();
        }

        /// <summary>
        /// Looks only at the first request for the clan and is true only when its status is Sent. A
        /// Declined entry followed by a Sent one for the same clan gives false.
        /// </summary>
        public bool HaveActiveRequestToJoinClan(string clanID)
        {
            if (ClanJoinRequests.Count <= 0)
                return false;

            bool haveRequest = false;
            bool isActiveRequest = false;
            foreach (var joinClanRequest in ClanJoinRequests)
            {
                if (joinClanRequest.ClanID == clanID)
                {
                    haveRequest = true;
                    isActiveRequest = joinClanRequest.RequestStatus == PlayerClanJoinRequest.JoinRequestStatus.Sent;
                    
                    break;
                }
            }

            return (haveRequest && isActiveRequest);
        }

        public bool HaveDeclinedRequestToJoinClan()
        {
            return declinedClanJoinRequests.Count > 0;
        }
        
        /// <summary>
        /// Returns the cache list itself, not a copy. Every change made through this class clears
        /// and refills it, so callers holding it see those updates.
        /// </summary>
        public List<PlayerClanJoinRequest> GetDeclinedRequestToJoinClans()
        {
            return declinedClanJoinRequests;
        }

        /// <summary>
        /// The request uses the current player's ID and is appended without removing older ones for
        /// the same clan, which HaveActiveRequestToJoinClan would still find first.
        /// </summary>
        public void AddClanJoinRequest(string clanID, PlayerClanJoinRequest.JoinRequestStatus status)
        {
            PlayerClanJoinRequest joinRequest = new PlayerClanJoinRequest(clanID, CurrentPlayer.Profile.PlayerId, status);
            ClanJoinRequests.Add(joinRequest);
            
            UpdateDeclinedClanJoinRequest();
        }

        public void RemoveClanJoinRequest(string clanID)
        {
            // remove all the requests with the input clan ID
            ClanJoinRequests.RemoveAll(request => request.ClanID == clanID);

            UpdateDeclinedClanJoinRequest();
        }

        /// <summary>
        /// Replaces ClanJoinRequests with a new list, so references to the old list keep the
        /// removed entries. The declined entries are the same objects taken from ClanJoinRequests,
        /// so Except matches them, and Except also drops repeated entries from the result.
        /// </summary>
        public void RemoveAllDeclinedClanJoinRequests()
        {
            if (declinedClanJoinRequests.Count == 0 || ClanJoinRequests.Count == 0)
                return;

            ClanJoinRequests = ClanJoinRequests.Except(declinedClanJoinRequests).ToList();
            
            UpdateDeclinedClanJoinRequest();
        }

        public void ClearClanJoinRequest()
        {
            ClanJoinRequests.Clear();
            
            UpdateDeclinedClanJoinRequest();
        }

        private void UpdateDeclinedClanJoinRequest()
        {
            declinedClanJoinRequests.Clear();

            if(ClanJoinRequests.Count == 0)
                return;


            foreach (var request in ClanJoinRequests)
            {
                if (request.RequestStatus == PlayerClanJoinRequest.JoinRequestStatus.Declined)
                    declinedClanJoinRequests.Add(request);
            }
        }
        
        /// <summary>
        /// Marks the checkpoint finished in the first entry for the set. Debug.Assert only reports,
        /// so a repeated checkpoint still reaches Dictionary.Add, which throws on a duplicate key,
        /// and an unknown set records nothing.
        /// </summary>
        public void FinishTutorialCheckpoint(TutorialSetType set, TutorialCheckpoint checkpoint)
        {
            for (int i = 0; i < TutorialCheckpoints.Count; ++i)
            {
                if (TutorialCheckpoints[i].Set == set)
                {
                    //It should not be called twice...
                    Debug.Assert(!TutorialCheckpoints[i].FinishedCheckpoints.ContainsKey(checkpoint.Value), "Player already finished this checkpoint!");
                    TutorialCheckpoints[i].FinishedCheckpoints.Add(checkpoint.Value, true);
                    return;
                }
            }

            Debug.Assert(false, "There is no tutorial set in player data!");
        }

        /// <summary>
        /// Adds an entry with no finished checkpoints. The assert only reports, so calling twice
        /// for one set adds a second entry, and FinishTutorialCheckpoint only ever writes to the
        /// first.
        /// </summary>
        public void StartTutorialSet(TutorialSetType set)
        {
            Debug.AssertFormat(!TutorialCheckpoints.Exists(tut => tut.Set == set), "Player data already contains tutorial set {0}", set);
            
            var newCheckpointSet = new PlayerTutorial
            {
                FinishedCheckpoints = new Dictionary<string, bool>(),
                Set = set
            };

            TutorialCheckpoints.Add(newCheckpointSet);
        }

        /// <summary>
        /// Merges entries by the set's string value, since one set may appear more than once:
        /// entries holding {a} and {a, b} for one set give {a, b}. A checkpoint counts by being a
        /// key, and its bool value is ignored.
        /// </summary>
        public Dictionary<string /* checkpoint set string value */, HashSet<string> /* string value of each checkpoint */> GetFinishedTutorialSets()
        {
            var finishedSets = new Dictionary<string, HashSet<string>>();
            
            for (int i = 0; i < TutorialCheckpoints.Count; ++i)
            {
                if(finishedSets.TryGetValue(TutorialCheckpoints[i].Set.Value, out var hashset) == false)
                {
                    hashset = new HashSet<string>();
                    finishedSets.Add(TutorialCheckpoints[i].Set.Value, hashset);
                }

                foreach (var (checkpoint, _) in TutorialCheckpoints[i].FinishedCheckpoints)
                {
                    hashset.Add(checkpoint); // just in case
                }
            }

            return finishedSets;
        }

        /// <summary>
        /// Measures the time from the claim of the stored reward whose RewardID equals the type's
        /// string value to the backend's ServerDateTime.
        /// </summary>
        private TimeSpan GetClaimedRewardDeltaTime(DailyRewardType dailyRewardType)
        {
            Debug.Assert(DailyRewards != null, "Daily rewards data cannot be null");
            return MonoSingleton<BackendService>.Instance.ServerDateTime - DailyRewards.Find(x => x.RewardID == dailyRewardType.Value).ClaimedTimestamp;
        }
    }

    public class HopeUser : TaltaTix.UserAuthentication.User
    {
        [JsonProperty("name")]
        public string      Name               { get; private set; }
        [JsonProperty("hard_currency")]
        public long        HardCurrency       { get; private set; }
        [JsonProperty("soft_currency")]
        public long        SoftCurrency       { get; private set; }
        [JsonProperty("xp")]
        public long        XP                 { get; private set; }
        [JsonProperty("level")]
        public int         Level              { get; private set; }
        [JsonProperty("gender")]
        public string      Gender             { get; private set; }
        [JsonProperty("face_preset")]
        public string      FacePreset         { get; private set; }
        [JsonProperty("hair_color")]
        public string      HairColor          { get; private set; }
        [JsonProperty("eye_color")]
        public string      EyeColor           { get; private set; }
        [JsonProperty("skin_color")]
        public string      SkinColor          { get; private set; }
        [JsonProperty("pvp_rating")]
        public long        PVPRating          { get; private set; }
        [JsonProperty("facebook_id")]
        public string      FacebookID         { get; private set; }
        [JsonProperty("quest_reroll_ts")]
        public DateTime    QuestRerollTimeStamp                 { get; private set; }
        [JsonProperty("leave_clan_timestamp")]
        public DateTime    LeaveClanTimeStamp                 { get; private set; }
        [JsonProperty("kick_cooldown_expired_ts")]
        public DateTime?   ClanKickTimeStamp          { get; private set; }
        [JsonProperty("fast_forward_limit")]
        public int         FastForwardLimit   { get; private set; }
        [JsonProperty("inventory_level")]
        public int         InventoryLevel     { get; private set; }
        [JsonProperty("active_preset")]
        public int         ActivePreset      { get; private set; }

        [JsonProperty("preset_validation_failed")]
        public Dictionary<int, bool> PresetValidationFailedDict { get; private set; }

        [JsonProperty("blacksmith_npc_xp")]
        public int         BlacksmithNpcXp     { get; private set; }
        
        [JsonProperty("cardshop_npc_xp")]
        public int         WeaponMasterNpcXp     { get; private set; }
        
        [JsonProperty("commander_npc_xp")]
        public int         CommanderNpcXp     { get; private set; }

        [JsonProperty("region")]
        public string      Region { get; private set; }
        
        [JsonProperty("character_created")]
        public bool        CharacterCreated           { get; private set; }
        [JsonProperty("clan_id")]
        public string      ClanID             { get; private set; }
        
        [JsonProperty("current_daily_match_number")] 
        public int         CurrentDailyMatchCount { get; private set; }
        [JsonProperty("daily_match_expired_timestamp")] 
        public DateTime    DailyMatchExpiredTime  { get; private set; }

        public HopeUser()
        {
        }

        public void SetCurrencies(long soft, long hard)
        {
            SoftCurrency = soft;
            HardCurrency = hard;
        }
        
        /// <summary>
        /// Exact match on the male gender key, so the female key and "minion" both give false.
        /// </summary>
        public bool IsMale()
        {
            return Gender == "ch_gender_m";
        }
        
        /// <summary>
        /// Checks the default social platform. If it is logged in as a user whose ID differs from
        /// the stored FacebookID, it logs out there and returns false, so calling this can change
        /// login state.
        /// </summary>
        public bool IsSocialLoggedIn()
        {
            var socialMedia = Singleton<PlatformManager>.Instance.GetDefault();
            bool isSocialLoggedIn = socialMedia.IsLoggedIn();

            if (isSocialLoggedIn && FacebookID != socialMedia.GetUser().ID)
            {
                Debug.LogAssertion("Social ID mismatch. Force logout from social platform.");
                socialMedia.Logout();
                isSocialLoggedIn = false;
            }

            return isSocialLoggedIn;
        }

        /// <summary>
        /// True from the reroll time onward, inclusive: a stamp of 08:00 with a 24-hour
        /// RerollCoolDown allows a reroll from 08:00 the next day.
        /// </summary>
        public bool CanRerollQuest()
        {
            DateTime today = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            return today >= GetQuestRerollTime();
        }
        
        public DateTime GetQuestRerollTime()
        {
            return QuestRerollTimeStamp.AddHours(Singleton<TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.RerollCoolDown);
        }
        
        public PVPRank GetPVPRank()
        {
            return Singleton<TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(PVPRating);
        }

        /// <summary>
        /// The assert only reports, so an existing clan ID is still overwritten. ClearClanID leaves
        /// an empty string, which IsNullOrEmpty treats as no clan, so a later SetClanID passes the
        /// check.
        /// </summary>
        public void SetClanID(string clanID)
        {
            Debug.Assert(string.IsNullOrEmpty(ClanID), "Player clan id is exist before join the Clan");
            ClanID = clanID;
        }

        public void ClearClanID()
        {
            ClanID = string.Empty;
        }

        public void SetLevel(int level)
        {
            Level = level;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        public void SetPVPRating(int rating)
        {
            PVPRating = rating;
        }
        
        /// <summary>
        /// Only the male and female keys and "minion" pass the assertion, but because the assert
        /// only reports, other values are still stored.
        /// </summary>
        public void SetGender(string gender)
        {
            Debug.Assert(gender == "ch_gender_m" || gender == "ch_gender_f" || gender == "minion", "Invalid gender!");
            Gender = gender;
        }

        public void SetClanKickTimeStamp(DateTime time)
        {
            ClanKickTimeStamp = time;
        }

    }

    public class EquipmentPresetElement
    {
        [JsonProperty("player_id")]
        public string PlayerID { get; set; }
        [JsonProperty("equipment_database_id")]
        public string EquipmentDbId { get; set; }
        [JsonProperty("game_data_id")]
        public string GameDataId { get; set; }

        public EquipmentPresetElement()
        {
        }
    }
}
