/*
 * Runs a single round. It syncs with the other side, builds the battle dialog, shows the round
 * number, starts the round, then waits until MainGameplayManager raises RoundEnded and no player
 * is attacking. OnStartRoutine arms the round-end trigger and subscribes OnRoundEnded.
 * OnRoundEnded finishes the trigger, unsubscribes, removes the dialog and hands the result to the
 * data manager. In tournament PvP the dialog also tracks the player's score. CleanUp drops the
 * same handlers, so an aborted round does not record a result later.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleRoundState : BattleState
    {
        /// <summary>
        /// Seconds the round-number message is shown before the start signal is sent.
        /// </summary>
        const float showRoundPanelTime = 3f;

        readonly BattleDataManager dataManager;
        readonly YieldTrigger roundEndTrigger;

        public BattleRoundState(IBattleStateEventHandler eventHandler, BattleSync battleSynchronization, BattleDataManager dataManager)
            : base(eventHandler, battleSynchronization)
        {
            roundEndTrigger = new YieldTrigger();
            this.dataManager = dataManager;
        }

        protected override StateType StateType
        {
            get { return StateType.BattleRound; }
        }

        public override StateType NextStateType
        {
            get { return StateType.BattleRoundResult; }
        }

        protected override void OnStartRoutine()
        {
            GameStateManager.Instance.GoToState(GameStateList.BattleRound);
            // Armed before the handler is subscribed, so a RoundEnded raised at any point during
            // the state finishes it.
            roundEndTrigger.Reset(float.MaxValue);
            MonoSingleton<MainGameplayManager>.Instance.RoundEnded += OnRoundEnded;
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // A round count above zero means this is not the first round.
            if (dataManager.GetRoundCount() > 0)
            {
                //Let masterclient update the seed, and this will be sent back in the packet.
                battleSync.GenerateRandomSeed();
            }

            // Wait for round result from server (If any)
            yield return battleSync.Acknowledge(null);

            MonoSingleton<MainGameplayManager>.Instance.CreateBattleDialog(MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP);

            if (MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP)
            {
                var scoring = MonoSingleton<MainGameplayManager>.Instance.TourScoring;
                // Shows the current total at once; later changes come through PlayerScoreChanged.
                MonoSingleton<MainGameplayManager>.Instance.BattleDialog.SetTournamentScore(scoring.PlayerTotalScore);
                scoring.PlayerScoreChanged += OnPlayerTournamentScoreChange;
            }

            bool tutorialRound = MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial();

            float roundWaitingTime = 0;
            // In the initial tutorial battle, the first round (count 0) shows no message and waits
            // 0 seconds. Every other round shows count + 1 and waits 3 seconds; for example, count
            // 2 shows round 3.
            if (!tutorialRound || dataManager.GetRoundCount() > 0)
            {
                MonoSingleton<MainGameplayManager>.Instance.BattleDialog.ShowGameMessageRound(dataManager.GetRoundCount() + 1);
                roundWaitingTime = showRoundPanelTime;
            }

            MonoSingleton<MainGameplayManager>.Instance.InitRound(tutorialRound);


            yield return new WaitForSeconds(roundWaitingTime);

            MonoSingleton<MainGameplayManager>.Instance.BattleDialog.HideGameMessage();

            // The start signal is sent only after the round message has been shown for its time
            // and hidden.
            MonoSingleton<MainGameplayManager>.Instance.SendStartRoundSignal();

            yield return roundEndTrigger;

            // Even after the round ends, the state holds until neither controller is attacking, so
            // the result state does not begin in the middle of an attack.
            yield return new WaitWhile(IsAttacking);
        }

        void OnPlayerTournamentScoreChange(int totalScore)
        {
            MonoSingleton<MainGameplayManager>.Instance.BattleDialog.SetTournamentScore(totalScore);
        }

        /// <summary>
        /// Handles the round end. Unsubscribing here makes it run once per round.
        /// </summary>
        void OnRoundEnded(BattleRoundResult result)
        {
            roundEndTrigger.Finish();

            MonoSingleton<MainGameplayManager>.Instance.RoundEnded -= OnRoundEnded;

            if (MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP)
            {
                MonoSingleton<MainGameplayManager>.Instance.TourScoring.PlayerScoreChanged -= OnPlayerTournamentScoreChange;
            }

            MonoSingleton<MainGameplayManager>.Instance.DestroyBattleDialog();

            // Handing over the result comes last; BattleRoundResultState reads it through
            // GetLastRoundResult and BattleFinished.
            dataManager.OnRoundFinished(result);
        }

        bool IsAttacking()
        {
            return MonoSingleton<MainGameplayManager>.Instance.MyController.PlayerBattleState.IsAttacking || MonoSingleton<MainGameplayManager>.Instance.EnemyController.PlayerBattleState.IsAttacking;
        }

        public override void CleanUp()
        {
            //If this state is aborted, this event will be triggered later in the RoundResult state, resulting in
            //the data not getting set. This state should call OnRoundEnded, only if it ends normally.
            MonoSingleton<MainGameplayManager>.Instance.RoundEnded -= OnRoundEnded;

            if (MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP)
            {
                MonoSingleton<MainGameplayManager>.Instance.TourScoring.PlayerScoreChanged -= OnPlayerTournamentScoreChange;
            }

            // The battle camera is disabled whether the round ended normally or was aborted.
            MonoSingleton<MainGameplayManager>.Instance.DisableBattleCamera();

            CloseDialog();
        }
    }
}
