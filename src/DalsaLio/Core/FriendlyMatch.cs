/*
 * Tracks the single pending friendly-match request in a clan and drives it to a match. A request
 * comes either from the current player through RequestMatch or from clan chat events, is accepted
 * or cancelled through backend calls, and is cleared when chat reports an accept or cancel. The
 * player who sends or accepts a request registers for the game server's START_MATCH event. When
 * that event arrives, the matchmaking data is stored, the battle flow starts and the listener is
 * removed. Expiry is kept as an absolute server-time DateTime built from the remaining seconds the
 * server reports.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans
{
    public class FriendlyMatch : IChatMessageListener, IServerEventListener
    {
        private Clan clan;

        public event Action FriendlyMatchCreated;

        /// <summary>
        /// Null means no request is pending; it is set from a send response or a chat event and
        /// cleared by accept, cancel or CleanUp.
        /// </summary>
        public FriendlyMatchEvent PendingRequest { get; private set; }
        /// <summary>
        /// Only meaningful while PendingRequest is set; resetting the request leaves it unchanged.
        /// </summary>
        public DateTime ExpirationDate { get; private set; }
        public MatchmakingData FriendlyMatchData { get; private set; }
        /// <summary>
        /// Becomes true when START_MATCH is handled; callers can change it through
        /// SetPlayedFriendlyMatch.
        /// </summary>
        public bool PlayedFriendlyMatch { get; private set; }

        public FriendlyMatch(Clan clan, FriendlyMatchEvent friendlyMatchEvent)
        {
            this.clan = clan;
            PendingRequest = friendlyMatchEvent;
            // A request passed in gets a fresh expiry measured from the current server time.
            if (friendlyMatchEvent != null)
            {
                UpdateRequestExpiration(friendlyMatchEvent);
            }

            // These chat events keep PendingRequest in step with requests made, accepted or
            // cancelled by other members.
            clan.Chat.RegisterChatListener(this, ChatEvent.Type.FriendlyMatchRequest, ChatEvent.Type.CancelFriendlyMatch, ChatEvent.Type.AcceptFriendlyMatch);
            PlayedFriendlyMatch = false;
        }

        public void RequestMatch()
        {
            Debug.Assert(PendingRequest == null, "There is already pending match request!");

            var args = new SendFriendlySparringRequest.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                PresetID = CurrentPlayer.PresetManager.ActivePresetID
            };
            var request = new SendFriendlySparringRequest(args, (response) =>
            {
                //Success
                if (response.IsSuccess)
                {
                    ResponseSuccess successResponse = response as ResponseSuccess;
                    var friendlyMatchResponse = successResponse.ModelData as SendFriendlySparringRequestResponse;

                    // The pending request is built locally from the current profile and the
                    // server's remaining seconds.
                    PendingRequest = new FriendlyMatchEvent
                    {
                        OwnerID = CurrentPlayer.Profile.PlayerId,
                        OwnerName = CurrentPlayer.Profile.Name,
                        RemainingTime = friendlyMatchResponse.RequestRemainingTime
                    };
                    // The requester listens for START_MATCH so the match can begin once the
                    // request is accepted.
                    RegisterToServerEvent();
                    UpdateRequestExpiration(PendingRequest);

                    MonoSingleton<HopeAnalytics>.Instance.Clan.LogFriendlyMatchRequested(clan.Data.ID);
                }
            });
            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        public void AcceptFriendlyMatchRequest(int presetID, Action<bool> acceptFriendlyMatchCallback = null)
        {
            Debug.Assert(PendingRequest != null, "There is no pending match request!");

            bool isSuccess = false;
            var args = new AcceptFriendlySparringRequest.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                PresetID = presetID
            };

            var request = new AcceptFriendlySparringRequest(args, (response) =>
            {
                // A failed call drops both the request and the START_MATCH listener, and the
                // callback gets false.
                if (response.IsSuccess == false)
                {
                    isSuccess = response.IsSuccess;
                    CleanUp();
                }
                else
                {
                    ResponseSuccess successResponse = response as ResponseSuccess;
                    var acceptMatchResponse = successResponse.ModelData as AcceptFriendlySparringRequestResponse;

                    // The call can succeed while the server reports the request as not accepted;
                    // that flag is what the callback receives.
                    isSuccess = acceptMatchResponse.Accepted;

                    MonoSingleton<HopeAnalytics>.Instance.Clan.LogFriendlyMatchAccepted(clan.Data.ID, PendingRequest.OwnerID);

                    // The listener registered below stays active, so START_MATCH can still begin
                    // the battle.
                    ResetPendingRequest();
                }

                acceptFriendlyMatchCallback?.Invoke(isSuccess);
            });

            // The listener is registered before sending so that a START_MATCH pushed right after
            // acceptance is not missed.
            RegisterToServerEvent();
            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        public void CancelRequest(Action<bool> cancelRequestCallback)
        {
            Debug.Assert(PendingRequest != null, "There is no pending match request!");
            Debug.Assert(PendingRequest.IsSentByCurrentPlayer(), "Pending request is not own match request!");

            bool result = false;

            var request =
                new CancelFriendlySparringRequest(CurrentPlayer.Profile.PlayerId, (response) =>
                {
                    if (response.IsSuccess)
                    {
                        ResponseSuccess successResponse = response as ResponseSuccess;
                        var friendlyMatchResponse = successResponse.ModelData as CancelFriendlySparringRequestResponse;

                        if (friendlyMatchResponse.Cancelled)
                        {
                            ResetPendingRequest();
                        }

                        result = friendlyMatchResponse.Cancelled;
                        MonoSingleton<HopeAnalytics>.Instance.Clan.LogFriendlyMatchCancelled(clan.Data.ID);
                    }
                    else
                    {
                        result = response.IsSuccess;
                    }

                    cancelRequestCallback?.Invoke(result);

                    // Runs for every outcome, so the request and the START_MATCH listener are
                    // dropped whether or not the cancel went through.
                    CleanUp();
                });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        public bool HasPendingRequest()
        {
            return PendingRequest != null;
        }

        public TimeSpan GetRemainingTime()
        {
            Debug.Assert(HasPendingRequest(), "Pending request cannot be null");
            // Example: RemainingTime 300 received at server time 12:00 gives an expiry of 12:05,
            // so at 12:02 this returns three minutes; the value turns negative after expiry.
            return ExpirationDate -
                   TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
        }

        public void ResetPendingRequest()
        {
            PendingRequest = null;
        }

        public void ResetFriendlyMatchData()
        {
            FriendlyMatchData = null;
        }

        public void CleanUp()
        {
            ResetPendingRequest();
            UnregisterToServerEvent();
        }

        public void SetPlayedFriendlyMatch(bool played)
        {
            PlayedFriendlyMatch = played;
        }

        private void RegisterToServerEvent()
        {
            // Listens only for START_MATCH on the game server connection, with this object as the
            // listener.
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, "START_MATCH");
        }

        private void UnregisterToServerEvent()
        {
            MonoSingleton<BackendService>.Instance.UnregisterServerEventListener(ConnectionType.GameServer, this);
        }

        private void UpdateRequestExpiration(FriendlyMatchEvent friendlyMatchEvent)
        {
            // Anchors the relative seconds to the server clock at the moment the event is
            // processed.
            ExpirationDate =
                TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime) +
                TimeSpan.FromSeconds(friendlyMatchEvent.RemainingTime);
        }

        void IChatMessageListener.OnChatMessage(ChatEvent chatMessage)
        {
            switch (chatMessage.EventType)
            {
                case ChatEvent.Type.FriendlyMatchRequest:
                    Debug.Assert(clan.GetMemberByID(chatMessage.OwnerID) != null,
                        "PlayerID is not a member of this clan!");
                    // A chat request replaces any pending one, gets a fresh expiry and raises
                    // FriendlyMatchCreated.
                    PendingRequest = (FriendlyMatchEvent) chatMessage;
                    UpdateRequestExpiration(PendingRequest);
                    FriendlyMatchCreated?.Invoke();
                    break;
                case ChatEvent.Type.AcceptFriendlyMatch:
                case ChatEvent.Type.CancelFriendlyMatch:
                    // Either outcome ends the pending request; the START_MATCH listener is left
                    // unchanged.
                    PendingRequest = null;
                    break;
            }
        }

        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            Debug.Assert(serverEvent.ModelData != null, "Matchmaking Data cannot be null for FriendlyBattle");
            // FriendlyMatchData outlives the CleanUp below and stays set until
            // ResetFriendlyMatchData is called.
            FriendlyMatchData = serverEvent.ModelData as MatchmakingData;
            BattleController.Instance.StartFriendlyMatchFlow();
            CleanUp();
            SetPlayedFriendlyMatch(true);

            // The loading overlay is shown only if it is not already up.
            if (LoadingOverlay.IsShowing == false)
            {
                LoadingOverlay.ShowLoading();
            }
        }
    }
}
