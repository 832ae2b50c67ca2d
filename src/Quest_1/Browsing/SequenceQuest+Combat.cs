/*
 * Scripts the first tutorial battle. SequenceCombat1 starts a singleplayer fight, gives both
 * fighters the configured tutorial stamina, grays out and locks the player's cards, and pauses the
 * AI. It then alternates Pause, an explanation that waits on a Next button or a highlighted card
 * click, and Resume. Between explanations it forces specific AI attacks, so block and dodge are
 * taught just after an attack starts. Each wait resets the shared trigger, subscribes a handler
 * that finishes it, yields, then unsubscribes. SequenceCombat2 handles the combat-complete
 * checkpoint: when recovering it rebuilds the battle state first, then waits for the round to end.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Battle.AI;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using UnityEngine;
using AnimationEvent = TaltaTix.Hope.Battle.AnimationEvent;

namespace Tutorial.Battle
{
    public class SequenceCombat1 : TutorialSequence
    {
        /// <summary>
        /// ExplainCard looks these IDs up in the player's hand, and ForceAIAttack hands them to the
        /// AI, so they must match cards present in the tutorial battle.
        /// </summary>
        const string flurryCard = "LS-AT-011";
        const string blockCard = "LS-DF-001";
        const string dodgeCard = "LS-DF-002";
        const string quickStrikeCard = "LS-AT-009";
        const string leapStrikeCard = "LS-AT-008";

        AIController aiController;

        /// <summary>
        /// Set in OnRoundInit and reused by ForceAIAttack, so it stays zero until the first round
        /// has initialised.
        /// </summary>
        int tutorialStartStamina;

        /// <summary>
        /// Chooses what ForceAIAttack waits for after ordering the attack.
        /// </summary>
        enum AttackEvent
        {
            GetHit,
            StartHit,
            Wait,
        }

        const float buttonHighLightXScale = 1.1f;
        const float buttonHighlightYScale = 2f;

        /// <summary>
        /// Seconds that the forced leap strike and quick strike run before the game pauses for the
        /// block and dodge explanations.
        /// </summary>
        const float waitTimeToBlock = 1f;
        const float waitTimeToDodge = 0.5f;

        public SequenceCombat1(ITutorialEventHandler handler) : base(handler)
        {
        }

        #region TutorialSequence

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.CombatStart;

        protected override void OnStart()
        {
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            BattleController.Instance.StartSingleplayerFlow();

            trigger.Reset();
            // First phase: wait for round init, whose handler sets both stamina values and
            // unsubscribes itself.
            MainGameplayManager.Instance.RoundInit += OnRoundInit;
            yield return trigger;

            trigger.Reset();
            BattleDialog dialog = MainGameplayManager.Instance.BattleDialog;
            dialog.PlayerCardPanel.SetInteractable(false);
            // From here until the free-fight phase, every refresh of a card's visuals grays that
            // card out again.
            CardHolder[] cardHolders = dialog.PlayerCardPanel.GetCardHolders();
            foreach (CardHolder holder in cardHolders)
            {
                holder.VisualUpdated += OnCardVisualUpdate;
            }
            MainGameplayManager.Instance.RoundStart += OnRoundStart;
            yield return trigger;

            aiController = MainGameplayManager.Instance.EnemyController.GetComponent<AIController>();
            // AI actions stay paused until the free-fight phase. Every attack in between is
            // ordered through ForceAIAttack.
            aiController.PauseActions(true);

            CreateTutorialPanel<BattleDialog>();

            yield return new WaitDialogOpened(typeof(BattleDialog));

            Pause();

            yield return ExplainCardDeck(dialog, "tutorial/first-battle/deck-title".Get(), "tutorial/first-battle/deck-message".Get());

            // Unpauses for 0.1 seconds between the deck and flurry explanations. It calls the
            // manager directly, so the tutorial panel is neither disabled nor reset.
            MainGameplayManager.Instance.Resume();
            yield return new WaitForSeconds(0.1f);
            MainGameplayManager.Instance.Pause();

            yield return ExplainCard(dialog, "tutorial/first-battle/flurry-title".Get(), "tutorial/first-battle/flurry-message".Get(), flurryCard);

            Resume();

            // Waits for the player's animation to end after the flurry card is clicked, then
            // explains stamina.
            yield return WaitForAnimationEnd(MainGameplayManager.Instance.MyController);

            Pause();

            HightlighterOption highlight = new HightlighterOption()
            {
                HighlighterScaleX = buttonHighLightXScale,
                HighlighterScaleY = buttonHighlightYScale,
            };
            yield return ExplainUIElement(dialog.PlayerPanel.StaminaBar.transform, "tutorial/first-battle/stamina-title".Get(), "tutorial/first-battle/stamina-message".Get(), highlight);

            Resume();

            // With waitTimeToBlock at 1, the leap strike runs for one second, then Pause freezes
            // it so the block card can be explained mid-attack.
            yield return ForceAIAttack(AttackEvent.Wait, leapStrikeCard, waitTimeToBlock);

            Pause();

            yield return ExplainCard(dialog, "tutorial/first-battle/block-title".Get(), "tutorial/first-battle/block-message".Get(), blockCard);

            Resume();
            // Waits for the player to return to idle after the block, so the next forced attack
            // starts from a neutral state.
            yield return WaitForIdle(MainGameplayManager.Instance.MyController);

            yield return ForceAIAttack(AttackEvent.Wait, quickStrikeCard, waitTimeToDodge);

            Pause();

            yield return ExplainCard(dialog, "tutorial/first-battle/parry-title".Get(), "tutorial/first-battle/parry-message".Get(), dodgeCard);
            HopeAnalytics.Instance.Tutorial.LogFirstFreeBattleStart();

            Resume();

            // max waiting time
            yield return new WaitForSeconds(2f);

            // After the two-second wait, the game pauses again to show the free-fight message.
            Pause();

            tutorialPanel.ShowInfoPanel("tutorial/first-battle/free-title".Get(), "tutorial/first-battle/free-message".Get(), TutorialPanel.PanelAlignment.Center);

            trigger.Reset();
            tutorialPanel.ShowNextButton(() =>
            {
                trigger.Finish();
            });
            yield return trigger;

            // Hands control back: the cards become clickable, the gray-out handlers are removed
            // and the AI resumes. The routine then waits for the round to end.
            Resume();
            dialog.PlayerCardPanel.UnlockInteractability();
            dialog.PlayerCardPanel.SetInteractable(true);
            foreach (CardHolder holder in cardHolders)
            {
                holder.VisualUpdated -= OnCardVisualUpdate;
            }
            aiController.PauseActions(false);

            trigger.Reset();
            MainGameplayManager.Instance.RoundEnded += OnRoundFinished;
            yield return trigger;

        }

        /// <summary>
        /// Both fighters get the same configured stamina. The handler unsubscribes before
        /// finishing, so it acts on the first round init only.
        /// </summary>
        void OnRoundInit()
        {
            tutorialStartStamina = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TutorialStartStamina;

            MainGameplayManager.Instance.MyController.BattleController.SetStamina(tutorialStartStamina);
            MainGameplayManager.Instance.EnemyController.BattleController.SetStamina(tutorialStartStamina);

            MainGameplayManager.Instance.RoundInit -= OnRoundInit;

            trigger.Finish();
        }

        void OnRoundStart()
        {
            trigger.Finish();
            MainGameplayManager.Instance.RoundStart -= OnRoundStart;
        }

        void OnRoundFinished(BattleRoundResult result)
        {
            trigger.Finish();
            MainGameplayManager.Instance.RoundEnded -= OnRoundFinished;
        }
        #endregion

        #region Internal

        /// <summary>
        /// Resume hides the tutorial panel and Pause resets it. Each explanation in OnUpdateRoutine
        /// is shown while gameplay is paused.
        /// </summary>
        void Resume()
        {
            MainGameplayManager.Instance.Resume();
            tutorialPanel.Disable();
        }

        void Pause()
        {
            MainGameplayManager.Instance.Pause();
            tutorialPanel.Reset();
        }

        IEnumerator WaitForGetHit(PlayerController playerController)
        {
            // Only the last hit of an attack finishes the wait, so a multi-hit attack is waited
            // out completely.
            System.Action<BattleHitInfo> onHit = (BattleHitInfo hitInfo) =>
            {
                if (hitInfo.IsLastHit)
                {
                    trigger.Finish();
                }
            };

            trigger.Reset();
            playerController.PlayerBattleState.GotHit += onHit;
            yield return trigger;
            playerController.PlayerBattleState.GotHit -= onHit;
            yield break;
        }

        IEnumerator WaitForAnimationEnd(PlayerController playerController)
        {
            // Any AnimationEnd event from this controller ends the wait, whichever animation
            // produced it.
            System.Action<AnimationEvent, object> onAnimationEvent = (AnimationEvent animEvent, object payload) =>
            {
                if (animEvent.EventType == AnimationEventType.AnimationEnd)
                {
                    trigger.Finish();
                }
            };

            trigger.Reset();
            playerController.AnimationController.AnimationEventTriggered += onAnimationEvent;
            yield return trigger;
            playerController.AnimationController.AnimationEventTriggered -= onAnimationEvent;

            yield break;
        }

        IEnumerator WaitForIdle(PlayerController playerController)
        {
            trigger.Reset();
            playerController.PlayerBattleState.PrimaryStateChanged += StateChangedToIdle;
            yield return trigger;
            playerController.PlayerBattleState.PrimaryStateChanged -= StateChangedToIdle;

            yield break;
        }

        void StateChangedToIdle(PlayerBattleState oldState, PlayerBattleState newState)
        {
            // Other state changes are ignored, and the first change into Idle ends the wait.
            if (newState.StateType == PlayerBattleStateTypes.Idle)
            {
                trigger.Finish();
            }
        }

        /// <summary>
        /// Highlights one element and shows the info panel with a Next button. After the click it
        /// hides the panel and clears every highlight.
        /// </summary>
        IEnumerator ExplainUIElement(Transform transform, string title, string message, HightlighterOption options = null)
        {
            HighlightElement(transform, true, options);

            tutorialPanel.ShowInfoPanel(title, message, TutorialPanel.PanelAlignment.Center);

            trigger.Reset();
            tutorialPanel.ShowNextButton(() =>
            {
                trigger.Finish();
            });
            yield return trigger;

            tutorialPanel.HideInfoPanel();
            UnHighlightAll();
            yield break;
        }

        /// <summary>
        /// Highlights every card holder at once for a single explanation that ends on Next.
        /// </summary>
        IEnumerator ExplainCardDeck(BattleDialog dialog, string title, string message)
        {
            CardHolder[] cardHolders = dialog.PlayerCardPanel.GetCardHolders();
            foreach (CardHolder holder in cardHolders)
            {
                HighlightElement(holder.transform, true);
            }
            tutorialPanel.ShowInfoPanel(title, message, TutorialPanel.PanelAlignment.Center);

            trigger.Reset();
            tutorialPanel.ShowNextButton(() =>
            {
                trigger.Finish();
            });
            yield return trigger;

            tutorialPanel.HideInfoPanel();
            UnHighlightAll();
            yield break;
        }

        /// <summary>
        /// Temporarily unlocks the card panel so the highlighted cards can be clicked, and a click
        /// on any listed card finishes the wait. For example, passing only flurryCard gives one
        /// highlighted card and one handler. Afterwards the cards are looked up again by ID to
        /// detach the handler, and the panel is set non-interactive and locked again.
        /// </summary>
        IEnumerator ExplainCard(BattleDialog battleDialog, string title, string text, params string[] cardIds)
        {
            battleDialog.PlayerCardPanel.UnlockInteractability();
            battleDialog.PlayerCardPanel.SetInteractable(true);

            // each card highlight
            System.Action<CardHolder> onClick = (CardHolder holder) =>
            {
                trigger.Finish();
            };

            // Each listed card gets a highlight, an arrow above it and the shared click handler.
            for (int i = 0; i < cardIds.Length; i++)
            {
                CardHolder card = battleDialog.PlayerCardPanel.GetCardByID(cardIds[i]);
                HighlightElement(card.transform, true);
                tutorialPanel.SetArrowAbove(card.transform);
                tutorialPanel.ShowInfoPanel(title, text, TutorialPanel.PanelAlignment.Center);
                tutorialPanel.SetArrowAsLastSibling();
                card.CardClicked += onClick;
            }

            // wait for player input
            trigger.Reset();
            yield return trigger;

            for (int i = 0; i < cardIds.Length; i++)
            {
                CardHolder card = battleDialog.PlayerCardPanel.GetCardByID(cardIds[i]);
                card.CardClicked -= onClick;
            }

            tutorialPanel.HideInfoPanel();
            UnHighlightAll();
            battleDialog.PlayerCardPanel.SetInteractable(false);
            battleDialog.PlayerCardPanel.LockInteractability();
            yield break;
        }

        /// <summary>
        /// Re-applies the gray-out after each visual refresh so the locked cards keep looking
        /// disabled.
        /// </summary>
        void OnCardVisualUpdate(CardHolder cardHolder)
        {
            cardHolder.SetGrayOut(true);
        }

        IEnumerator ForceAIAttack(AttackEvent attackEvent, string card, float time = 0f)
        {
            // Refills the enemy to the tutorial start stamina, so each forced attack begins from
            // the same stamina whatever earlier attacks spent.
            MainGameplayManager.Instance.EnemyController.BattleController.SetStamina(tutorialStartStamina);
            aiController.ForceAttack(card);
            switch (attackEvent)
            {
                case AttackEvent.GetHit:
                    yield return WaitForGetHit(MainGameplayManager.Instance.MyController);
                    break;
                case AttackEvent.StartHit:
                    // Waits until the enemy is mid-hit, then waits 0.3 seconds more for the
                    // animation to play out.
                    yield return new WaitUntil(() =>
                    {
                        return MainGameplayManager.Instance.EnemyController.PlayerBattleState.IsHitting;
                    });
                    yield return new WaitForSeconds(0.3f); // The animation end some frame after hitting. Return some time for animation
                    break;
                case AttackEvent.Wait:
                    // Waits the given seconds. With the default time of 0 it waits zero seconds.
                    yield return new WaitForSeconds(time);
                    break;
                default:
                    Debug.Assert(false, "Unknown hit event!");
                    break;
            }
            yield break;
        }
        #endregion
    }

    public class SequenceCombat2 : TutorialSequence
    {
        public SequenceCombat2(ITutorialEventHandler handler) : base(handler)
        {
        }

        #region TutorialSequence

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.CombatComplete;

        protected override void OnStart()
        {
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // When resuming at this checkpoint, rebuild the battle: start the flow, wait for the
            // round to start, record a won round with no used cards, and create the tutorial panel
            // disabled.
            if (IsRecovery)
            {
                BattleController.Instance.StartSingleplayerFlow();

                trigger.Reset();
                MainGameplayManager.Instance.RoundStart += OnRoundStart;
                yield return trigger;

                MainGameplayManager.Instance.BattleDataManager.OnRoundFinished(new BattleRoundResult { RoundWon = true, RoundDraw = false, UsedCards = new System.Collections.Generic.Dictionary<string, int>() });

                CreateTutorialPanel<BattleDialog>();
                tutorialPanel.Disable();
            }

            // reset stamina
            int tutorialStartStamina = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TutorialStartStamina;
            // Both fighters get the configured tutorial stamina whether or not recovery ran.
            MainGameplayManager.Instance.MyController.BattleController.SetStamina(tutorialStartStamina);
            MainGameplayManager.Instance.EnemyController.BattleController.SetStamina(tutorialStartStamina);

            trigger.Reset();
            // The round-end handler unsubscribes itself, so this sequence completes on the first
            // round end after this point.
            MainGameplayManager.Instance.RoundEnded += OnRoundFinished;

            yield return trigger;
        }

        void OnRoundStart()
        {
            trigger.Finish();
            MainGameplayManager.Instance.RoundStart -= OnRoundStart;
        }

        void OnRoundFinished(BattleRoundResult result)
        {
            trigger.Finish();
            MainGameplayManager.Instance.RoundEnded -= OnRoundFinished;
        }
        #endregion
    }
}
