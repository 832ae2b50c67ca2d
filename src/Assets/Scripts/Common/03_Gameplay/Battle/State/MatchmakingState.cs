/*
 * Battle state that finds an online opponent. Starting it switches to the lobby, opens the
 * matchmaking dialog, turns replay recording on or off by battle type, resets the battle sync and
 * connects Photon in online mode. The update coroutine enqueues with the matchmaking service and
 * reports a timeout or an error. It then uses the match data to initialise the match and join the
 * named room, and waits for a full room and for the match-found sound to end before closing the
 * dialog. The sound's end is detected through the SoundEnded event.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.BattleFlow;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class MatchmakingState : BattleState
    {
        private readonly MatchmakingService matchmakingService;
        private readonly BattleDataManager dataManager;
        /// <summary>
        /// Set by HandleOnSoundEnded once the notify sound with the stored play ID has ended.
        /// </summary>
        private bool isMatchFoundSoundPlayed = false;
        /// <summary>
        /// -1 until the notify sound is played.
        /// </summary>
        private int matchFoundSoundPlayID = -1;

        public MatchmakingState(IBattleStateEventHandler eventHandler, MatchmakingService matchmaking, BattleDataManager dataManager,
            BattleSync battleSynchronization) : base(eventHandler, battleSynchronization)
        {
            matchmakingService = matchmaking;
            this.dataManager = dataManager;
        }

        protected override StateType StateType { get { return StateType.Matchmaking; } }
        public override StateType NextStateType { get { return StateType.Introduction; } }

        protected override void OnStartRoutine()
        {
            Singleton<GameStateManager>.Instance.GoToState(GameStateType.Lobby);

            // Cleared on each start, so a sound that ended in an earlier run cannot skip the wait
            // below.
            isMatchFoundSoundPlayed = false;
            Singleton<SoundManager>.Instance.SoundEnded += HandleOnSoundEnded;

            OpenDialog<MatchmakingDialog>();

            // Tournament battles run with replay disabled; every other battle type records.
            if (MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP)
            {   // Disable replay during clan event
                Singleton<ReplayManager>.Instance.Disable();
            }
            else
            {
                // Enable recording
                Singleton<ReplayManager>.Instance.ActivateRecording();
            }

            // Use the default mode
            battleSync.PhotonPeer.SetOnlineMode();
            battleSync.Reset();

            // Connecting comes last, after online mode is set and the sync state is reset.
            battleSync.PhotonPeer.AutoConnect();
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            yield return matchmakingService.Enqueue();

            if (matchmakingService.IsTimeouted)
            {
                OnFailure(FailReason.MatchmakingTimeout, "Matchmaking timeouted");
                yield return null;
            }
            if (matchmakingService.IsError)
            {
                OnFailure(FailReason.MatchmakingError, matchmakingService.LastMatchmakingError);
                yield return null;
            }

            yield return new WaitUntil(() => matchmakingService.MatchmakingData != null);
            // The play ID is kept so the sound-end handler can tell this sound apart from all
            // others.
            matchFoundSoundPlayID = Singleton<SoundManager>.Instance.Play(SoundIDs.Notify.Path);
            dataManager.OnMatchFound(matchmakingService.MatchmakingData);
            MonoSingleton<MainGameplayManager>.Instance.InitMatch(dataManager);

            yield return new WaitUntil(() => battleSync.PhotonPeer.IsConnected);

            // Both players join the room whose ID is taken from the shared match data.
            battleSync.PhotonPeer.JoinOrCreateRoom(matchmakingService.MatchmakingData.RoomId);

            yield return new WaitUntil(() => battleSync.PhotonPeer.IsRoomFull());

            // The dialog stays open until the notify sound has finished.
            yield return new WaitUntil(() => isMatchFoundSoundPlayed);

            CloseDialog();
        }

        /// <summary>
        /// Dequeues only when the service allows it, passing the callback on. Otherwise the
        /// callback is told false at once.
        /// </summary>
        public override void TryAbort(System.Action<bool> success)
        {
            if (matchmakingService.CanAbort)
            {
                matchmakingService.Dequeue(success);
            }
            else
            {
                success.Invoke(false);
            }
        }

        public override void CleanUp()
        {
            // Passes no callback, so nothing is notified of the result of this dequeue.
            matchmakingService.Dequeue(null);

            Singleton<SoundManager>.Instance.SoundEnded -= HandleOnSoundEnded;

            CloseDialog();
        }

        /// <summary>
        /// Ends from any other sound are ignored.
        /// </summary>
        void HandleOnSoundEnded(int playID)
        {
            if (playID == matchFoundSoundPlayID)
            {
                isMatchFoundSoundPlayed = true;
            }
        }
    }
}
