using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans.Requests;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Clans
{
    public class ClanSearchResultData : ResponseData
    {
        public ClanSearchResultData() { }

        [Newtonsoft.Json.JsonProperty("clan_id")]
        public string ID { get; private set; }

        [Newtonsoft.Json.JsonProperty("clan_name")]
        public string Name { get; private set; }

        [Newtonsoft.Json.JsonProperty("members_amount")]
        public int MembersAmount { get; private set; }

        [Newtonsoft.Json.JsonProperty("pvp_score")]
        public long PVPScore { get; private set; }

        [Newtonsoft.Json.JsonProperty("clan_badge")]
        public ClanBadgeData Badge { get; private set; }

        [Newtonsoft.Json.JsonProperty("clan_type")]
        public ClanType Type { get; private set; }

        [Newtonsoft.Json.JsonProperty("clan_pvp_rating_required")]
        public long ClanPvpRatingRequired { get; private set; }

        [Newtonsoft.Json.JsonProperty("clan_country")]
        public string ClanCountry { get; private set; }

        public void SetClanCountry(string value)
        {
            ClanCountry = value;
        }

        public void SetClanType(ClanType value)
        {
            Type = value;
        }
    }

    public class ClanBadgeData : RequestParameter
    {
        public ClanBadgeData(string crest, string color)
        {
            BadgeCrest = crest;
            BadgeColor = color;
        }

        [Newtonsoft.Json.JsonProperty("badge_crest")]
        public string BadgeCrest { get; private set; }

        [Newtonsoft.Json.JsonProperty("badge_color")]
        public string BadgeColor { get; private set; }

        public GameDataClanBadge GetBadgeCrestGameData()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetClanBadgesById(BadgeCrest);
        }

        public GameDataClanBadge GetBadgeColorGameData()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetClanBadgesById(BadgeColor);
        }

        public static ClanBadgeData GetDefaultBadgeData()
        {
            int defaultBadgeIndex = 0;

            return new ClanBadgeData(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetClanBadgesCrests()[defaultBadgeIndex].BadgeId, Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetClanBadgesColors()[defaultBadgeIndex].BadgeId);
        }
    }

    public class ClanMemberData
    {
        public ClanMemberData() { }

        [Newtonsoft.Json.JsonProperty("clan_id")]
        public string ClanID { get; private set; }

        [Newtonsoft.Json.JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string PlayerName { get; private set; }

        [Newtonsoft.Json.JsonProperty("level")]
        public int PlayerLevel { get; private set; }

        [Newtonsoft.Json.JsonProperty("tournament_battle_count")]
        public int BattlePlayedCount { get; private set; }

        [Newtonsoft.Json.JsonProperty("tournament_score")]
        public int TournamentScore { get; private set; }

        [Newtonsoft.Json.JsonProperty("facebook_id")]
        public string FacebookID { get; private set; }

        [Newtonsoft.Json.JsonProperty("role")]
        public Role Role { get; set; }

        [Newtonsoft.Json.JsonProperty("pvp_rating")]
        public long PvpRating { get; private set; }

        [Newtonsoft.Json.JsonProperty("request_card_ts")]
        public DateTime RequestCardTimeStamp { get; private set; }

        [Newtonsoft.Json.JsonProperty("remaining_daily_donation")]
        public long RemainingDailyDonation { get; private set; }

        [Newtonsoft.Json.JsonProperty("donation_sent_per_week")]
        public long DonationSentPerWeek { get; private set; }

        [Newtonsoft.Json.JsonProperty("donation_request")]
        public ClanDonationRequest DonationRequest { get; private set; }

        [Newtonsoft.Json.JsonProperty("active_timestamp")]
        public DateTime ActiveTimeStamp { get; private set; }

        [Newtonsoft.Json.JsonProperty("joined_timestamp")]
        public DateTime JoinTimestamp { get; private set; }

        [Newtonsoft.Json.JsonProperty("online")]
        public bool Online { get; private set; }

        public void SetRequestCardTimeStamp(DonationRequestEvent requestEvent)
        {
            RequestCardTimeStamp = TimeManager.ConvertTimestampToDateTime(requestEvent.Timestamp);
        }

        public void UpdateName(string name)
        {
            PlayerName = name;
        }

        public void UpdateRating(long rating)
        {
            PvpRating = rating;
        }
    }

    public class ClanDonationRequest
    {
        public ClanDonationRequest() { }

        [Newtonsoft.Json.JsonProperty("card_request_amount")]
        public int CardRequestAmount { get; private set; }

        [Newtonsoft.Json.JsonProperty("received_card")]
        public Dictionary<string, int> ReceivedCards { get; set; }

        [Newtonsoft.Json.JsonProperty("card_code")]
        public string GameDataCardID{ get; private set; }

        public void SetDonationRequestData(DonationRequestEvent requestEvent)
        {
            CardRequestAmount = (int)requestEvent.Amount;
            GameDataCardID = requestEvent.CardID;
        }

        public int GetReceivedCardAmount(string donatorID)
        {
            if (ReceivedCards != null && ReceivedCards.ContainsKey(donatorID))
            {
                return ReceivedCards[donatorID];
            }

            return 0;
        }

        public int GetTotalCardReceivedAmount()
        {
            int totalCardReceivedAmount = 0;
            if(ReceivedCards != null)
            {
                foreach (var cardReceived in ReceivedCards)
                {
                    totalCardReceivedAmount += cardReceived.Value;
                }
            }
            return totalCardReceivedAmount;
        }

        public bool IsCardRequestComplete()
        {
            Debug.Assert(GetTotalCardReceivedAmount() <= CardRequestAmount, "Something is wrong with donation card amount");
            return GetTotalCardReceivedAmount() == CardRequestAmount;
        }
        public void ClearRequestedCardData()
        {
            CardRequestAmount = 0;
            GameDataCardID = string.Empty;
            ReceivedCards?.Clear();
        }
    }

    public class ClanSearch
    {
        public ClanSearch() { }

        public void GetRecommendedClans(Action<ClanSearchResultData[]> callback)
        {
            GetRecommendedClans.Params param = new GetRecommendedClans.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId
            };

            MonoSingleton<BackendService>.Instance.SendRequest(new GetRecommendedClans(param, (Response result) =>
            {
                if (result.IsSuccess)
                {
                    GetRecommendedClansResult modelData = ((result as ResponseSuccess).ModelData as GetRecommendedClansResult);
                    if (modelData == null)
                    {
                        OnSearchFailed();
                        callback?.Invoke(new ClanSearchResultData[0]);
                    }
                    else
                    {
                        callback?.Invoke(modelData.RecommendedClans);
                    }
                }
                else
                {
                    OnSearchFailed();
                    callback?.Invoke(new ClanSearchResultData[0]);
                }
            }));
        }

        public void SearchClansByName(string name, Action<ClanSearchResultData[]> callback)
        {
            SearchClanByName.Params param = new SearchClanByName.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                Name = name
            };
            MonoSingleton<BackendService>.Instance.SendRequest(new SearchClanByName(param, (Response result) =>
            {
                OnSearchResultsReceived(result, callback);
            }));
        }

        public void SearchClanByAnyType(string name, string countryCode, long pvpRatingRequired, Action<ClanSearchResultData[]> callback)
        {
            SearchClanAnyType.Params param = new SearchClanAnyType.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                PvpRatingRequired = pvpRatingRequired,
                CountryCode = countryCode,
                Name = name
            };
            MonoSingleton<BackendService>.Instance.SendRequest(new SearchClanAnyType(param, (Response result) =>
            {
                OnSearchResultsReceived(result, callback, countryCode);
            }));
        }

        public void SearchClanByAnyCountry(string name, ClanType type, long pvpRatingRequired, Action<ClanSearchResultData[]> callback)
        {
            SearchClanAnyCountry.Params param = new SearchClanAnyCountry.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                PvpRatingRequired = pvpRatingRequired,
                ClanType = type,
                Name = name
            };
            MonoSingleton<BackendService>.Instance.SendRequest(new SearchClanAnyCountry(param, (Response result) =>
            {
                OnSearchResultsReceived(result, callback, null, type);
            }));
        }

        public void SearchClanByCountry(string name, string countryCode, ClanType type, long pvpRatingRequired, Action<ClanSearchResultData[]> callback)
        {
            SearchClanByCountry.Params param = new SearchClanByCountry.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                PvpRatingRequired = pvpRatingRequired,
                ClanType = type,
                CountryCode = countryCode,
                Name = name
            };
            MonoSingleton<BackendService>.Instance.SendRequest(new SearchClanByCountry(param, (Response result) =>
            {
                OnSearchResultsReceived(result, callback, countryCode, type);
            }));
        }

        void OnSearchResultsReceived(Response result, Action<ClanSearchResultData[]> callback, string countryCode = null, ClanType? type = null)
        {
            if (result.IsSuccess)
            {
                SearchClanResult modelData = ((result as ResponseSuccess).ModelData as SearchClanResult);
                if (modelData == null)
                {
                    OnSearchFailed();
                    callback?.Invoke(new ClanSearchResultData[0]);
                }
                else
                {
                    var clanSearchMatches = modelData.ClanSearch;
                    //setting country and type from the clan search params
                    for (int i = 0; i < clanSearchMatches.Length; ++i)
                    {
                        if (!string.IsNullOrEmpty(countryCode))
                        {
                            clanSearchMatches[i].SetClanCountry(countryCode);
                        }
                        if (type.HasValue)
                        {
                            clanSearchMatches[i].SetClanType(type.Value);
                        }
                    }
                    callback?.Invoke(clanSearchMatches);
                }
            }
            else
            {
                OnSearchFailed();
                callback?.Invoke(new ClanSearchResultData[0]);
            }
        }

        void OnSearchFailed()
        {
#if FORCE_LOG
            CommonHelper.LogWarning("Searching int clan is not sucessfull, trying again");
#endif
        }
    }

    public class ClanSystem : Singleton<ClanSystem>, IServerEventListener
    {
        public Clan PlayerClan { get; private set; }
        public ClanSearch Search { get; private set; }

        public ClanSystem()
        {
            Search = new ClanSearch();
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, "JOINED_CLAN", "DECLINE_JOIN_REQUEST");
        }

        public void Initialize(string clanID, Action<bool> initialized = null)
        {
            Debug.Assert(PlayerClan == null, "Calling Clan.Initialize while having PlayerClan data!");

            if (!string.IsNullOrEmpty(clanID))
            {
                GetPlayerClan(clanID, (ClanData data, ChatHistory history, FriendlyMatchEvent friendlyMatchEvent) =>
                {
                    if (data != null)
                    {
                        PlayerClan = new Clan(data, history, friendlyMatchEvent);
                        PlayerClan.TournamentManager.Init();
                        PlayerManagement.CurrentPlayer.Profile.SetClanID(data.ID);
                        PlayerManagement.CurrentPlayer.Data.UserDataChanged += OnUserDataChanged;
                        initialized?.Invoke(true); 
                    }
                    else
                    {
                        initialized?.Invoke(false);
                    }
                });
            }
            else
            {
                initialized?.Invoke(false);
            }
        }

        public void GetClanInfo(string clanId, Action<bool, ClanData> callback)
        {
            GetClanInfo.Params param = new GetClanInfo.Params
            {
                ClanId = clanId
            };
            MonoSingleton<BackendService>.Instance.SendRequest(new GetClanInfo(param, (Response result) =>
            {
                if (result.IsSuccess)
                {
                    GetClanInfoResult modelData = ((result as ResponseSuccess).ModelData as GetClanInfoResult);
                    Debug.Assert(modelData != null, "End result data is not valid!");
                    callback?.Invoke(true, modelData.Clan);
                }
                else
                {
                    callback?.Invoke(false, null);
                }
            }));
        }

        public void CreateClan(string name, string description, ClanBadgeData badge, string country, long pvpRatingRequired, ClanType type, Action<bool, ClanData> callback)
        {
            ClanCreate.Params param = new ClanCreate.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                ClanName = name,
                ClanDescription = description,
                ClanBadge = badge,
                ClanCountry = country,
                ClanPvpRatingRequired = pvpRatingRequired,
                ClanType = type
            };
            long prevSoftCurrency = PlayerManagement.CurrentPlayer.Profile.SoftCurrency;
            MonoSingleton<BackendService>.Instance.SendRequest(new ClanCreate(param, (Response result) =>
            {
                if (result.IsSuccess)
                {
                    ClanCreateResult modelData = ((result as ResponseSuccess).ModelData as ClanCreateResult);
                    Debug.Assert(modelData != null, "End result data is not valid!");
                    PlayerManagement.CurrentPlayer.UpdateCurrencies(modelData.User.SoftCurrency, modelData.User.HardCurrency);
                    callback?.Invoke(true, modelData.Clan);
                    HopeAnalytics.Instance.Clan.LogClanCreated(modelData.Clan, prevSoftCurrency);
                }
                else
                {
                    string message = string.Empty;

                    //Duplicate clan name
                    if (result.StatusCode == 2005)
                    {
                        message = LocalizationKey.CLANS_CREATION_DIALOG_ERROR_MESSAGE_DUPLICATE_NAME.Get();
                    }
                    else
                    {
                        message = LocalizationKey.CLANS_CREATION_DIALOG_ERROR_MESSAGE.Get();
                    }
                    HopeDialogHelper.ShowMessage(LocalizationKey.COMMON_MISC_ERROR.Get(), message);
                    callback?.Invoke(false, null);
                }
            }));
        }

        public void LeaveClan(Action<Response> success)
        {
            string clanID = PlayerClan.Data.ID;
            bool isLastMember = PlayerClan.Data.MembersData.Count == 1;
            MonoSingleton<BackendService>.Instance.SendRequest(new LeaveClanRequest(PlayerManagement.CurrentPlayer.Data.User.PlayerId, (Response result) =>
            {
                if (result.IsSuccess)
                {
                    LeaveClanResult modelData = ((result as ResponseSuccess).ModelData as LeaveClanResult);
                    PlayerManagement.CurrentPlayer.UpdatePlayerProfile(modelData.User);
                    DestroyPlayerClan();
                    HopeAnalytics.Instance.Clan.LogLeaveClan(clanID);
                    if (isLastMember)
                    {
                        HopeAnalytics.Instance.Clan.LogClanDeleted(clanID);
                    }
                }
                success?.Invoke(result);
            }));
        }

        public void DestroyPlayerClan()
        {
            Debug.Assert(PlayerClan != null, "Trying to destroy null object!");
            Debug.Assert(PlayerClan.Chat != null, "Non-existing chat!");
            PlayerClan.CancelDonationExpiredNotification();
            PlayerClan.Chat.Destroy();
            PlayerClan.TournamentManager.NotificationManager.CancelAllNotification();
            PlayerClan = null;
            PlayerManagement.CurrentPlayer.Profile.ClearClanID();
            PlayerManagement.CurrentPlayer.Data.UserDataChanged -= OnUserDataChanged;
        }

        //check if player could create or join clan
        public bool CheckCreateAndJoinClanCommonConditions()
        {
            string title = string.Empty;
            string message = string.Empty;

            DateTime currentServerTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            DateTime leaveClanTime = PlayerManagement.CurrentPlayer.Profile.LeaveClanTimeStamp;
            TimeSpan timeFromLast2Join = currentServerTime - leaveClanTime;
            if (ClanSystem.Instance.PlayerClan != null)
            {
                title = LocalizationKey.CLANS_COMMON_ERROR_FAILED_TO_JOIN_CLAN.Get();
                message = LocalizationKey.CLANS_COMMON_ERROR_JOIN_CLAN_LEAVE_FIRST.Get();
            }
            else if (PlayerManagement.CurrentPlayer.Player.Profile.Level < Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel)
            {
                title = LocalizationKey.CLANS_COMMON_ERROR_NOT_ENOUGH_LEVEL_TO_PARTICIPATE_IN_CLAN_ACTIVITY_TITLE.Get();
                message = string.Format(LocalizationKey.CLANS_COMMON_ERROR_NOT_ENOUGH_LEVEL_TO_PARTICIPATE_IN_CLAN_ACTIVITY_MESSAGE.Get(), Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel);
            }
            else if (timeFromLast2Join.TotalHours < Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.JoinClanCooldown)
            {
                title = LocalizationKey.CLANS_COMMON_ERROR_FAILED_TO_JOIN_CLAN.Get();
                message = string.Format(LocalizationKey.CLANS_COMMON_ERROR_JOIN_CLAN_COOLDOWN.Get(), GetJoinCooldownText());
            }

            if (!string.IsNullOrEmpty(message))
            {
                HopeDialogHelper.ShowMessage(title, message);
                return false;
            }
            return true;
        }

        void GetPlayerClan(string clanID, Action<ClanData, ChatHistory, FriendlyMatchEvent> callback)
        {
            Debug.Assert(!string.IsNullOrEmpty(clanID), "ClanID can't be empty!");
            MonoSingleton<BackendService>.Instance.SendRequest(new GetPlayerClan(PlayerManagement.CurrentPlayer.Player.Data.User.PlayerId, (Response response) =>
            {
                if (response.IsSuccess)
                {
                    GetPlayerClanResponse modelData = ((response as ResponseSuccess).ModelData as GetPlayerClanResponse);
                    Debug.Assert(modelData != null, "Invalid clan data!");
                    callback?.Invoke(modelData.Clan, modelData.History, modelData.FriendlyMatchEvent);
                }
                else
                {
                    callback?.Invoke(null, null, null);
                }
            }));
        }

        private void OnUserDataChanged()
        {
            Debug.Assert(PlayerClan != null, "Invalid player clan!");

            var clanMember = PlayerClan.GetCurrentPlayerClanMember();
            clanMember.Data.UpdateName(PlayerManagement.CurrentPlayer.Data.User.Name);
        }

        public void OnServerEvent(ServerEvent serverEvent)
        {
            var clanEvent = serverEvent.ModelData as ClanEvent;
            Debug.Assert(clanEvent != null, "ClanSystem: received invalid event!");

            switch (clanEvent.EvenType)
            {
                case ClanEvent.Type.Joined:
                    JoinedClanEvent joinedData = serverEvent.ModelData as JoinedClanEvent;
                    Initialize(joinedData.MemberData.ClanID, (bool result) =>
                    {
                        if (result)
                        {
                            MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(PlayerClan, clanEvent, string.Empty));
                        }
                    });
                    break;
                case ClanEvent.Type.Declined:
                    DeclinedClanEvent declinedData = clanEvent as DeclinedClanEvent;
                    MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(PlayerClan, clanEvent, declinedData.ClanName));
                    PlayerManagement.CurrentPlayer.Data.RemoveClanJoinRequest(declinedData.ClanId);
                    break;
            }
        }

        public string GetJoinCooldownText()
        {
            DateTime currentServerTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            DateTime leaveClanTime = PlayerManagement.CurrentPlayer.Profile.LeaveClanTimeStamp;
            TimeSpan timeFromLast2Join = currentServerTime - leaveClanTime;
            TimeSpan timeToWait = TimeSpan.FromHours(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.JoinClanCooldown);
            timeToWait = timeToWait.Subtract(timeFromLast2Join);
            return TimeFormat.Format(timeToWait, TimeFormat.Component.Hour, TimeFormat.Component.Minute);
        }
    }
}
