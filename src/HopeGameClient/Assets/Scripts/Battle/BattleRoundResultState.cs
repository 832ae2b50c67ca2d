/*
 * Runs the pause between rounds. It closes the round's card tracking for both controllers and
 * shows a round-result panel for tutorial, draw, win or loss. If the battle is over, it records
 * the end reason, syncs end data and waits for the result before closing the panel after a fixed
 * delay. NextStateType uses BattleFinished to choose between BattleResult and another BattleRound.
 * Quest notifications are switched off here once the battle finishes, and BattleResultState
 * switches them back on.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.BattleFlow.RoundResult;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleRoundResultState : BattleState
    {
        readonly BattleDataManager dataManager;

        /// <summary>
        /// Seconds the round-result panel stays up after any end-of-battle sync has completed.
        /// </summary>
        const float closeDialogDelay = 2f;

        public BattleRoundResultState(IBattleStateEventHandler eventHandler, BattleSync battleSynchronization, BattleDataManager dataManager)
            : base(eventHandler, battleSynchronization)
        {
            this.dataManager = dataManager;
        }

        protected override StateType StateType
        {
            get { return StateType.BattleRoundResult; }
        }

        public override StateType NextStateType
        {
            get { return dataManager.BattleFinished ? StateType.BattleResult : StateType.BattleRound; }
        }

        protected override void OnStartRoutine()
        {
            GameStateManager.Instance.GoToState(GameStateList.BattleRoundResult);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            MonoSingleton<MainGameplayManager>.Instance.MyController.RoundStatistic.RecentCards.OnRoundEnded();
            MonoSingleton<MainGameplayManager>.Instance.EnemyController.RoundStatistic.RecentCards.OnRoundEnded();

            MonoSingleton<HopeAnalytics>.Instance.Battle.OnRoundEnded();

            var resultDialog = OpenDialog<RoundResultDialog>();

            BattleRoundResult roundResult = dataManager.GetLastRoundResult();

            // The tutorial check comes first, so the initial tutorial battle shows the tutorial
            // win panel whatever the round's outcome; draw is checked before won.
            if (MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                resultDialog.ShowTutorialWinPanel();
            }
            else if (roundResult.RoundDraw)
            {
                resultDialog.ShowDrawPanel(roundResult);
            }
            else if (roundResult.RoundWon)
            {
                resultDialog.ShowWinPanel(roundResult);
            }
            else
            {
                resultDialog.ShowLostPanel(roundResult);
            }

            if (dataManager.BattleFinished)
            {
                // Captured before OnBattleFinished and the end-data sync, and passed to
                // LogBattleEnd as the rating from before this battle.
                var pvpRatingBeforeBattle = PlayerManagement.CurrentPlayer.Player.Profile.PVPRating;

                dataManager.SetBattleEndReason(BattleEndReason.Ok);

                dataManager.OnBattleFinished();

                if (MonoSingleton<QuestManager>.Instance.IsInGameNotificationAllowed == true)
                {
                    MonoSingleton<QuestManager>.Instance.SetIsInGameNotificationAllowed(false);
                }

                // Sends the end data through battleSync, then waits for ResultDataReceived, which
                // must be set before BattleResultState reads the battle result.
                yield return dataManager.SyncBattleEndData(battleSync);

                yield return new WaitUntil(() => dataManager.ResultDataReceived);

                MonoSingleton<HopeAnalytics>.Instance.Battle.LogBattleEnd(pvpRatingBeforeBattle);
                // Clears the room ID held for error tracking now that the battle room is finished.
                HopeErrorTrackerHelper.SetRoomID(null);
            }

            yield return new WaitForSeconds(closeDialogDelay);

            CloseDialog();
        }

        public override void CleanUp()
        {
            CloseDialog();
        }
    }
}
