/*
 * Drives one player's battle input through TrueSync lockstep over Photon. Card choices and the
 * start-round request are buffered locally, written into the synced input in OnSyncedInput, and
 * read back for every player in OnSyncedUpdate, which hands them to MainGameplayManager. Start
 * decides whether this controller, the replay controller or the single-player controller is
 * active. OnSyncedStart loads the owner's deck from local or remote battle data.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Controller
{
    public class PlayerTrueSyncController : TrueSyncBehaviour, IPlayerUpdateController
    {
        /// <summary>
        /// The keys must differ so the card and start-round values occupy separate slots in the
        /// same synced input frame.
        /// </summary>
        private const byte CardInputKey = 1;
        private const byte StartRoundInputKey = 5;

        public event Action SyncedStart;

        /// <summary>
        /// Card chosen since the last input frame. If UseCard runs twice before a frame, only the
        /// later ID is sent.
        /// </summary>
        private string currentCardID = string.Empty;
        private RoundReplayData replayData;
        private bool startRoundSignaling = false;


        public override void OnSyncedStart()
        {
            if (enabled)
            {
                MainGameplay.Model.PlayerBattleData battleData = IsLocalController()
                    ? MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.LocalBattleData
                    : MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RemoteBattleData;

                if (ReplayManager.Instance.IsRecording)
                {
                    PlayerReplayData playerReplay = ReplayManager.Instance.RoundReplayData.CreatePlayerReplayData(battleData);
                    playerReplay.SetIsMasterClient(IsMasterClient());
                }

                MonoSingleton<MainGameplayManager>.Instance.PlayerDeckContainer.SetDeck(new CardDeck(battleData.Cards, IsLocalController()), IsLocalController());
                SyncedStart?.Invoke();
            }
        }

        public override void OnSyncedInput()
        {
            if (enabled)
            {
                TrueSyncInput.SetString(CardInputKey, currentCardID);
                // Cleared after sending, so each chosen card goes out in one input frame only.
                currentCardID = string.Empty;
            }

            // One-shot flag, checked outside the enabled test and reset at once, so the signal
            // goes out in a single frame.
            if (startRoundSignaling)
            {
                startRoundSignaling = false;
                TrueSyncInput.SetBool(StartRoundInputKey, true);
            }
        }

        public override void OnSyncedUpdate()
        {
            if (enabled && PhotonNetwork.room != null)
            {
                if (TrueSyncInput.GetBool(StartRoundInputKey))
                {
                    MonoSingleton<MainGameplayManager>.Instance.OnReceivedStartRoundSignal();
                }

                // Time
                FP deltaTime = TrueSyncManager.DeltaTime;

                // Card
                string selectedCardID = TrueSyncInput.GetString(CardInputKey);
                // An empty ID means the owner played no card this tick. SetNetworkInput below
                // still runs every tick with the time step.
                if(selectedCardID != string.Empty)
                {
                    MonoSingleton<MainGameplayManager>.Instance.OnCardInputReceived(selectedCardID, IsLocalController());
                }

                MonoSingleton<MainGameplayManager>.Instance.SetNetworkInput(deltaTime, selectedCardID, IsMasterClient());
            }
        }

        public bool IsMasterClient()
        {
            // Both ownership checks return false when no room is joined.
            return PhotonNetwork.room != null && this.owner.Id == PhotonNetwork.room.MasterClientId;
        }

        public bool IsLocalController()
        {
            return PhotonNetwork.room != null && this.owner.Id == PhotonNetwork.player.ID;
        }

        public void UseCard(string cardID)
        {
            currentCardID = cardID;
        }

        public void Activate(bool status)
        {
            enabled = status;
        }

        public void SendStartRoundSignal()
        {
            startRoundSignaling = true;
        }

        private void Start()
        {
            PlayerReplayController replay = GetComponent<PlayerReplayController>();
            SinglePlayerController singleplayer = GetComponent<SinglePlayerController>();

            // The replay controller is active while replaying and the single-player controller
            // while single-player mode is on. This one is active only when neither holds, and only
            // then does it register as PlayerController's update source.
            replay.Activate(ReplayManager.Instance.IsReplaying);
            singleplayer.Activate(SinglePlayerManager.Instance.IsActive);

            Activate(!ReplayManager.Instance.IsReplaying && !SinglePlayerManager.Instance.IsActive);

            if (enabled)
            {
                PlayerController controller = GetComponent<PlayerController>();
                controller.SetUpdateController(this);
            }
        }
    }
}
