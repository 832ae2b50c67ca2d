/*
 * Drives one player's side during replay playback: recorded card inputs are fed into the gameplay
 * manager at the recording's network frame rate, in place of live input. Initialize attaches this
 * controller to the PlayerController, builds the deck, raises SyncedStart and subscribes to the
 * replay's round-finished event. FixedUpdate then adds up fixed time, and each time a network
 * frame elapses it pushes the recorded input for the current frame, or an empty input before the
 * round starts. SendStartRoundSignal and the round-finished handler both reset the frame counter
 * and the cached replay data, so every round's inputs are read from frame zero.
 */
namespace TaltaTix.Hope.MainGameplay.Controller
{
    using System; 
    using Hope.Battle;
    using Manager;
    using Model;
    using TrueSync;
    using UnityEngine;

    public class PlayerReplayController : MonoBehaviour, IPlayerUpdateController
    {
        public event Action SyncedStart;

        /// <summary>
        /// Cached recording for this player in the current round; Reset clears it so the next
        /// access fetches it again from the current RoundReplayData.
        /// </summary>
        private PlayerReplayData replayData;

        /// <summary>
        /// Fixed-step time gathered since the last network frame was emitted.
        /// </summary>
        private FP updateTimeout;
        /// <summary>
        /// Index into the recorded inputs; it advances only while a round is started.
        /// </summary>
        private int currentNetworkFrame;
        private bool isOpponent;
        private bool initialized = false;
        private int syncWindow;

        // guard
        private bool isRoundStarted;

        /// <summary>
        /// Looks up the remote player's recording when this is the opponent, otherwise the local
        /// player's, and keeps it until Reset clears the field.
        /// </summary>
        private PlayerReplayData playerReplayData
        {
            get
            {
                if (replayData == null)
                {
                    replayData = roundReplayData.GetPlayerReplayData(isOpponent ?
                        MainGameplayManager.Instance.RemoteUser.PlayerId :
                        MainGameplayManager.Instance.LocalUser.PlayerId);
                }

                return replayData;
            }
        }

        private RoundReplayData roundReplayData
        {
            get { return ReplayManager.Instance.RoundReplayData; }
        }

        public bool IsMasterClient()
        {
            return playerReplayData.IsMasterClient;
        }


        public bool IsLocalController()
        {
            return !isOpponent;
        }

        /// <summary>
        /// Card input comes from the recording in FixedUpdate, so card-use requests are ignored
        /// during replay.
        /// </summary>
        public void UseCard(string cardID)
        {
        }

        public void Activate(bool status)
        {
            enabled = status;
        }

        public void Initialize(bool opponent, int sWindow)
        {
            isOpponent = opponent;
            syncWindow = sWindow;
            Debug.Assert(enabled, "ReplayController is not enabled!");
            Debug.Assert(ReplayManager.Instance.IsReplaying, "Replay manager is not replaying!");
            PlayerController playerController = GetComponent<PlayerController>();
            // This must come before SyncedStart is raised below, because SetUpdateController
            // subscribes the PlayerController to that event.
            playerController.SetUpdateController(this);

            PlayerBattleData playerBattleData =
                isOpponent
                ? MainGameplayManager.Instance.BattleDataManager.RemoteBattleData
                : MainGameplayManager.Instance.BattleDataManager.LocalBattleData;

            CardDeck deck = new CardDeck(playerBattleData.Cards, isOpponent == false);

            MainGameplayManager.Instance.PlayerDeckContainer.SetDeck(deck, isOpponent == false);

            // Raised synchronously here, so only handlers subscribed before this line, such as the
            // one added by SetUpdateController, receive it.
            SyncedStart?.Invoke();

            ReplayManager.Instance.ReplayRoundFinished += OnRoundFinished;

            initialized = true;
        }

        public void SendStartRoundSignal()
        {
            MainGameplayManager.Instance.OnReceivedStartRoundSignal();
            // Reset clears isRoundStarted, so the flag is set only after it.
            Reset();

            isRoundStarted = true;
        }

        private void OnRoundFinished(bool aborted)
        {
            Reset();
        }

        private void FixedUpdate()
        {
            // Nothing is emitted before Initialize completes, and paused time is not added to the
            // accumulator.
            if (!initialized || ReplayManager.Instance.IsPaused) return;
            updateTimeout += Time.fixedDeltaTime;
            // Example: with NetworkFrameTime 0.05 and fixedDeltaTime 0.02, a frame is emitted
            // every third fixed step (0.06 >= 0.05); the accumulator restarts at zero, so the 0.01
            // excess is dropped.
            if (updateTimeout >= roundReplayData.NetworkFrameTime)
            {
                updateTimeout = 0;

                if (isRoundStarted)
                {
                    // A null or empty id means no card was played on this frame.
                    string cardId = playerReplayData.GetInputAtFrame(currentNetworkFrame);

                    // Inject the input and execute a logic step
                    if (!string.IsNullOrEmpty(cardId)) {
                        MainGameplayManager.Instance.OnCardInputReceived(cardId, !isOpponent);
                    }

                    // Network input is sent on every network frame, even an empty one, so the
                    // simulation keeps stepping at the recorded rate.
                    MainGameplayManager.Instance.SetNetworkInput(roundReplayData.NetworkFrameTime, cardId, IsMasterClient());
                    
                    ++currentNetworkFrame;
                }
                else
                {
                    // Before the round starts, empty input keeps the simulation ticking without
                    // advancing currentNetworkFrame.
                    MainGameplayManager.Instance.SetNetworkInput(roundReplayData.NetworkFrameTime, String.Empty, IsMasterClient());
                }
            }
        }

        private void Reset()
        {
            updateTimeout = 0;
            currentNetworkFrame = 0;

            isRoundStarted = false;
            // Clearing the cache makes playerReplayData fetch the recording again for the next
            // round.
            replayData = null;
        }

        private void OnDestroy()
        {
            ReplayManager.Instance.ReplayRoundFinished -= OnRoundFinished;
        }
    }
}
