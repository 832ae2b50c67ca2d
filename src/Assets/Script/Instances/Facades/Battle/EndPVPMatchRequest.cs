/*
 * Request types that report a finished match to the backend, plus EndPVPMatchRequestManager, which
 * picks the request to send. Reset stores the battle type, and SendRequest then looks up a send
 * method for it in a dictionary. Each send method builds its request, and when the response
 * arrives it first runs the caller's callback. On success it then applies the returned rewards,
 * rank, user and clan data to BattleDataManager, CurrentPlayer and ClanSystem. Ranked and tutorial
 * matches share one request class, told apart by its Tutorial flag, while friendly and tournament
 * matches use their own.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Tutorial;
using UnityEngine;
using TaltaTix.Utilities;
using Newtonsoft.Json;

/// <summary>
/// Reports a friendly match with player id, opponent id and the numeric win state. All values are
/// sent as strings.
/// </summary>
public class EndFriendlyMatchRequest : GameRequest
{
    public struct Params
    {
        public string PlayerID;
        public string OpponentID;
        public int BattleResult;
    }

    public EndFriendlyMatchRequest(Params args, Action<Response> response) : base(response)
    {
        Debug.Assert(!String.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
        Debug.Assert(!String.IsNullOrEmpty(args.OpponentID), "OpponentID cannot be null or empty");
        AddParameter("player_id", args.PlayerID);
        AddParameter("opponent_id", args.OpponentID);
        AddParameter("match_res", args.BattleResult.ToString());
    }

    /// <summary>
    /// A null model type means no response data is parsed; callers only check IsSuccess.
    /// </summary>
    public override Type ModelDataType => null;

    public override string ActionName => "end_friendly_match";
}

namespace TaltaTix.Hope.Battle
{
    using TaltaTix.Hope.UserAuthentication;

    /// <summary>
    /// Parsed reply of end_pvp_match and end_tutorial_pvp_match: the updated user, the rewards and
    /// the player statistics.
    /// </summary>
    public class EndPVPMatchData : ResponseData
    {
        public EndPVPMatchData() {}

        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("rewards")]
        public BattleRewards Rewards { get; private set; }

        [JsonProperty("player_stats")]
        public PlayerStatistics PlayerStats { get; private set; }
    }
}
namespace TaltaTix.Hope.Battle
{
    public class EndPVPMatchRequest : GameRequest
    {
        public struct Params {
            public string PlayerId;
            public int MatchResult;
            public string RoomId;
            public BattleResult Result;
            public bool Tutorial;
        }

        private readonly bool isTutorial;

        public EndPVPMatchRequest(Params args, Action<Response> response) : base(response)
        {
            isTutorial = args.Tutorial;
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerId), "PlayerId must be set!");
            // MatchResult is the integer cast of BattleWinState and is expected to lie between 0
            // and 2.
            Debug.Assert(args.MatchResult >= 0 && args.MatchResult <= 2, "Match result out of range!");
            Debug.Assert(args.Result != null, "Stats must be set!");

            AddParameter("player_id", args.PlayerId);
            AddParameter("match_res", args.MatchResult.ToString());
            // Sends the whole BattleResult object rather than a string.
            AddParameter("battle_stats", args.Result);

            // Tutorial matches send no room id.
            if (!isTutorial)
            {
                Debug.Assert(!String.IsNullOrEmpty(args.RoomId), "RoomID must be set!");
                AddParameter("room_id", args.RoomId);
            }
        }

        public override Type ModelDataType => typeof(EndPVPMatchData);

        public override ConnectionType ConnectionType => ConnectionType.GameServer;

        /// <summary>
        /// The Tutorial flag passed in the parameters selects which backend action this request
        /// calls.
        /// </summary>
        public override string ActionName => isTutorial ? "end_tutorial_pvp_match" : "end_pvp_match";
    }
}
namespace TaltaTix.Hope.Battle
{
    using System.Collections.Generic;
    using TaltaTix.Hope.UserAuthentication;

    public class EndPVPMatchRequestManager
    {
        public struct RequestParams
        {
            public string PlayerID;
            public string OpponentID;
            public MatchmakingData Data;
            public BattleResult Result;
            public BattleType BattleType;
        }

        /// <summary>
        /// Holds the callback for the request in flight. Reset clears it, and each SendRequest
        /// replaces it.
        /// </summary>
        private Action requestResultCallback;
        private BattleType battleType;
        /// <summary>
        /// BattleType.None has no entry, so Reset rejects it.
        /// </summary>
        private readonly Dictionary<BattleType, Action<RequestParams>> requestLookup;
        private readonly BattleDataManager battleDataManager;

        public EndPVPMatchRequestManager(BattleDataManager battleDataManager)
        {
            this.battleDataManager = battleDataManager;
            requestLookup = new Dictionary<BattleType, Action<RequestParams>>()
            {
                {BattleType.PVP, SendEndPVPRequest},
                {BattleType.FriendlyPVP, SendEndFriendlyMatchRequest},
                {BattleType.Singleplayer, SendEndTutorialRequest},
                {BattleType.TournamentPVP, SendEndTournamentPVPRequest}
            };
        }

        public void Reset(BattleType type)
        {
            Debug.Assert(type != BattleType.None, "Invalid battle type!");
            battleType = type;
            requestResultCallback = null;
        }

        /// <summary>
        /// Dispatches on the battle type stored by Reset, not on args.BattleType. args.BattleType
        /// is only read later, for the Tutorial flag.
        /// </summary>
        public void SendRequest(RequestParams args, Action callback = null)
        {
            Debug.Assert(requestLookup.ContainsKey(battleType),
                "There is no request for this battle type: " + battleType);

            requestResultCallback = callback;
            requestLookup[battleType].Invoke(args);
        }

        /// <summary>
        /// Single-player battles reuse the PVP path. BattleType.Singleplayer switches the request
        /// to its tutorial action.
        /// </summary>
        private void SendEndTutorialRequest(RequestParams requestParams)
        {
            SendEndPVPRequest(requestParams);
        }

        private void SendEndPVPRequest(RequestParams requestParams)
        {
            // The room id is asserted even on the tutorial path, although the tutorial request
            // does not send it.
            Debug.Assert(!String.IsNullOrEmpty(requestParams.Data.RoomId), "RoomID cannot be null or empty");

            var endMatchArgs = new EndPVPMatchRequest.Params
            {
                PlayerId = requestParams.Data.PlayerId,
                MatchResult = (int)requestParams.Result.WinState,
                RoomId = requestParams.Data.RoomId,
                Result = requestParams.Result,
                Tutorial = requestParams.BattleType == BattleType.Singleplayer
            };

            var request = new EndPVPMatchRequest(endMatchArgs, response =>
            {
                // The callback runs before the success check, so the caller is notified on failure
                // too.
                requestResultCallback?.Invoke();

                if (response.IsSuccess)
                {
                    var result = ((ResponseSuccess) response).ModelData as EndPVPMatchData;
                    Debug.Assert(result != null, "End result data is not valid!");

                    battleDataManager.SetBattleResultReward(result.Rewards);
                    // The rank before the battle is read from CurrentPlayer before that user is
                    // replaced below; doing it after the replacement would compare the new rank
                    // with itself.
                    battleDataManager.SetRankBeforeAndAfterBattle(CurrentPlayer.Data.User.GetPVPRank().Rank,
                        result.User.GetPVPRank().Rank);

                    CurrentPlayer.Data.User = result.User;
                    CurrentPlayer.Data.PlayerStats.Stats.UpdateFightsCount(result.PlayerStats);
                    CurrentPlayer.Data.RaiseUserDataChanged();
                }
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        private void SendEndFriendlyMatchRequest(RequestParams requestParams)
        {
            // The player id comes from the current profile here, while the other paths take it
            // from the matchmaking data.
            var endMatchArgs = new EndFriendlyMatchRequest.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                OpponentID = requestParams.Data.OpponentId,
                BattleResult = (int)requestParams.Result.WinState
            };

            var request = new EndFriendlyMatchRequest(endMatchArgs,
                response =>
                {
                    requestResultCallback?.Invoke();

                    if (response.IsSuccess)
                    {
                        // Clan friendly-match state is reset only after a successful reply.
                        Singleton<ClanSystem>.Instance.PlayerClan.FriendlyMatch.ResetFriendlyMatchData();
                    }
                });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        
        private void SendEndTournamentPVPRequest(RequestParams requestParams)
        {
            Debug.Assert(!String.IsNullOrEmpty(requestParams.Data.RoomId), "RoomID cannot be null or empty");

            var endMatchArgs = new EndTournamentMatchRequest.Params
            {
                PlayerId = requestParams.Data.PlayerId,
                MatchResult = (int) requestParams.Result.WinState,
                RoomId = requestParams.Data.RoomId,
                Result = requestParams.Result,
                PointEarned = MonoSingleton<MainGameplayManager>.Instance.TourScoring.PlayerTotalScore
            };

            var request = new EndTournamentMatchRequest(endMatchArgs, response =>
            {
                requestResultCallback?.Invoke();

                if (response.IsSuccess)
                {
                    var result = ((ResponseSuccess) response).ModelData as EndTournamentMatchData;
                    Debug.Assert(result != null, "End result data is not valid!");

                    battleDataManager.SetBattleResultReward(result.Rewards);
                    battleDataManager.SetClanTotalTournamentScore(result.ClanTotalScore);
                    Singleton<ClanSystem>.Instance.PlayerClan.GetCurrentPlayerClanMember().UpdateClanMemberData(result.ClanMember);

                    // Unlike the PVP path, this path neither records rank before and after nor
                    // updates player statistics.
                    CurrentPlayer.Data.User = result.User;
                    CurrentPlayer.Data.RaiseUserDataChanged();
                }
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
    }
}
