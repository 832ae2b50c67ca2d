/*
 * Feeds one player's card input to MainGameplayManager without networking, for single-player
 * battles. Initialize sets the side, optional AI and deck, and must run before FixedUpdate
 * forwards anything. After that, each fixed step passes the pending card and the fixed time step,
 * then clears the card.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Controller
{
    public class SinglePlayerController : MonoBehaviour, IPlayerUpdateController
    {
        [SerializeField] private bool isOpponent;

        public event Action SyncedStart;

        private bool started = false;
        private string input;

        public bool IsMasterClient()
        {
            // Without a network, the non-opponent side counts as both master and local.
            return (!isOpponent);
        }

        public bool IsLocalController()
        {
            return (!isOpponent);
        }

        public void UseCard(string cardID)
        {
            // Only one card may be pending per fixed step; a second call before FixedUpdate trips
            // this assert.
            UnityEngine.Debug.Assert(string.IsNullOrEmpty(this.input));
            this.input = cardID;
        }

        public void Activate(bool status)
        {
            enabled = status;
        }

        public void Initialize(bool opponent, bool ai)
        {
            this.isOpponent = opponent;

            UnityEngine.Debug.Assert(enabled, "SingleplayerController is not enabled!");

            started = false;
            input = string.Empty;

            UnityEngine.Debug.Assert(SinglePlayerManager.Instance.IsActive);

            PlayerController controller = GetComponent<PlayerController>();

            if (ai)
            {
                controller.EnableAI();
            }
            controller.SetUpdateController(this);

            MainGameplay.Model.PlayerBattleData battleData = IsLocalController()
                ? MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.LocalBattleData
                : MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RemoteBattleData;

            DeckBase deck = null;
            // The initial tutorial battle uses QueuedCardDeck, which hands out cards in list
            // order, instead of the randomised CardDeck.
            if(MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                deck = new QueuedCardDeck(battleData.Cards);
            }
            else
            {
                deck = new CardDeck(battleData.Cards, IsLocalController());
            }

            MonoSingleton<MainGameplayManager>.Instance.PlayerDeckContainer.SetDeck(deck, IsLocalController());
            SyncedStart?.Invoke();

            started = true;
        }

        public void SendStartRoundSignal()
        {
            // Unlike the networked controller, the signal reaches the manager immediately rather
            // than on a later synced frame.
            MonoSingleton<MainGameplayManager>.Instance.OnReceivedStartRoundSignal();
        }

        private void FixedUpdate()
        {
            if (started)
            {
                // Card
                if (input != string.Empty)
                {
                    MonoSingleton<MainGameplayManager>.Instance.OnCardInputReceived(input, IsLocalController());
                }

                // Runs every step, with an empty input when no card was played, matching the
                // networked update.
                MonoSingleton<MainGameplayManager>.Instance.SetNetworkInput((FP)Time.fixedDeltaTime, input, IsMasterClient());

                input = string.Empty;
            }
        }
    }
}
