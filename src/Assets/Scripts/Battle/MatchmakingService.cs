/*
 * Queues the local player for a PVP or tournament match on the game server and waits for the
 * server event announcing the match. Enqueue registers as listener for the matching event name,
 * sends the enqueue request and returns a YieldTrigger that finishes on a failed enqueue or on the
 * match event. Dequeue cancels only after a confirmed enqueue, and CleanUp also covers an enqueue
 * still in flight by setting forceDequeue so the response handler dequeues when it arrives.
 * CanAbort is false while the enqueue request is pending and after a match is found.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using UnityEngine;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.Battle
{
    public class MatchmakingService : IServerEventListener
    {
        public event Action<MatchmakingData> MatchFound;

        /// <summary>
        /// With float.MaxValue the trigger's deadline never passes, so the wait ends only through
        /// Finish.
        /// </summary>
        private const float matchmakingTimeout = float.MaxValue;

        public MatchmakingData MatchmakingData { get; private set; }
        public bool IsTimeouted => yieldMatchFound.Timeouted;
        public bool IsError { get; private set; }
        public string LastMatchmakingError { get; private set; }

        private readonly YieldTrigger yieldMatchFound;
        /// <summary>
        /// True only between a successful enqueue response and a dequeue or a found match; Dequeue
        /// sends a request only while it is set.
        /// </summary>
        private bool matchmakingQueued;

        private bool forceDequeue;

        public MatchmakingService()
        {
            yieldMatchFound = new YieldTrigger();
            matchmakingQueued = false;
            CanAbort = true;
        }

        public bool CanAbort { get; private set; }

        public YieldTrigger Enqueue()
        {
            forceDequeue = false;
            
            bool isTournament = MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP;
            CanAbort = false;
            string gameServerEvent = isTournament ? MatchmakingData.TournamentActionName : MatchmakingData.ActionName;
            // Registered before the enqueue request goes out, so the listener is already in place
            // when the server can answer.
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, gameServerEvent);

            MatchmakingData = null;
            matchmakingQueued = false;
            IsError = false;

            yieldMatchFound.Reset(matchmakingTimeout);
            MonoSingleton<BackendService>.Instance.SendRequest(new EnqueuePVPMatch(PlayerManagement.CurrentPlayer.Profile.PlayerId, isTournament, response =>
            {
                Debug.Assert(response.IsSuccess, "Matchmaking enqueue failed!");
                matchmakingQueued = response.IsSuccess;
                CanAbort = true;
                if (!response.IsSuccess)
                {
                    yieldMatchFound.Finish();
                    IsError = true;
                    LastMatchmakingError = response.Raw;
                }
                else
                {
                    MonoSingleton<HopeAnalytics>.Instance.Battle.OnMatchmakingSuccess();
                }

                // CleanUp ran while the request was pending, when Dequeue had nothing to cancel;
                // if the enqueue succeeded, the queued entry is removed here.
                if (forceDequeue)
                {
                    forceDequeue = false;
                    Dequeue(null);
                }
            }));

            AnalyticsEnum.BattleType battleType = isTournament ? AnalyticsEnum.BattleType.Tournament : AnalyticsEnum.BattleType.Normal;
            MonoSingleton<HopeAnalytics>.Instance.Battle.LogMatchmakingStart(battleType);

            return yieldMatchFound;
        }

        public void Dequeue(Action<bool> successCallback)
        {
            // The tournament flag comes from the current battle type, not from the value used in
            // Enqueue.
            bool isTournament = MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP;
            if (matchmakingQueued)
            {
                matchmakingQueued = false;
                MonoSingleton<BackendService>.Instance.SendRequest(new DequeuePVPMatch(PlayerManagement.CurrentPlayer.Profile.PlayerId, isTournament, response =>
                {
                    successCallback?.Invoke(response.IsSuccess);
                    if (response.IsSuccess)
                    {
                        AnalyticsEnum.BattleType battleType = isTournament ? AnalyticsEnum.BattleType.Tournament : AnalyticsEnum.BattleType.Normal;
                        MonoSingleton<HopeAnalytics>.Instance.Battle.LogMatchmakingCancel(battleType);
                    }
                }));
            }
            else
            {
                // Nothing is queued, so cancelling counts as success without a request.
                successCallback?.Invoke(true);
            }
        }

        public void CleanUp()
        {
            forceDequeue = true;
            Dequeue(null);
            MonoSingleton<BackendService>.Instance.UnregisterServerEventListener(ConnectionType.GameServer, this);
        }

        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            CanAbort = false;

            Debug.Assert(serverEvent.ModelData != null, "Matchmaking Data cannot be null for FriendlyBattle");
            // The as cast gives null when the event model is of another type.
            MatchmakingData = serverEvent.ModelData as MatchmakingData;

            yieldMatchFound.Finish();
            // Cleared so a later CleanUp does not try to dequeue a match that has already been
            // found.
            matchmakingQueued = false;
            MatchFound?.Invoke(MatchmakingData);
        }
    }
}
