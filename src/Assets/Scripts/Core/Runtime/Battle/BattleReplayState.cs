/*
 * Replays one recorded round each time it runs. OnStartRoutine moves the game to state 5 and
 * subscribes to the replay manager's round-finished event. OnUpdateRoutine loads the seeds and
 * round data from the recording, shows the round banner, starts the round and waits for that
 * event. After a round that was not aborted, it either shows the result dialog and rewinds on the
 * last round, or forwards to the next one. NextStateType names this same state.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.BattleFlow.Result;
using TaltaTix.Utilities;
using UnityEngine;
using Logger = TaltaTix.Utilities.Logger;

namespace TaltaTix.Hope.Battle
{
	public class BattleReplayState : BattleState
	{
		/// <summary>
		/// Seconds the round banner stays up before the start signal is sent.
		/// </summary>
		private const float showRoundPanelTime = 3f;
        private readonly YieldTrigger battleEndTrigger;
        private ReplayManager replayManager;
        private MainGameplayManager gamePlay;
        private readonly YieldTrigger trigger;
        private bool battleAborted;

        public BattleReplayState(IBattleStateEventHandler eventHandler, BattleSync battleSynchronization) : base(eventHandler, battleSynchronization)
        {
			battleEndTrigger = new YieldTrigger();
            trigger = new YieldTrigger();
		}

        protected override StateType StateType { get { return StateType.BattleReplay; } }

        public override StateType NextStateType
        {
            get
            {
                return StateType.BattleReplay;
            }
        }

        protected override void OnStartRoutine()
        {
            replayManager = Singleton<ReplayManager>.Instance;
            gamePlay = MonoSingleton<MainGameplayManager>.Instance;

            if (Singleton<GameStateManager>.Instance.CurrentStateID != 5)
			    Singleton<GameStateManager>.Instance.GoToState(5);
            
            // Armed with float.MaxValue, so the routine waits until OnRoundFinished finishes it.
            battleEndTrigger.Reset(float.MaxValue);
            replayManager.ReplayRoundFinished += OnRoundFinished;
            battleAborted = false;
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            RoundReplayData replayData = replayManager.RoundReplayData;
            // The gameplay seed and both player seeds are taken from the recording before
            // InitRound runs.
            gamePlay.SetSeed(replayData.GameplaySeed, replayData.LocalSeed, replayData.RemoteSeed);
            gamePlay.BattleDataManager.SetReplayRoundData(replayManager.MatchResultData, replayManager.CurrentReplayRound);
            gamePlay.CreateBattleDialog(replayManager.MatchReplayData.IsTournamentMode);
            gamePlay.InitRound(false);
            // CurrentReplayRound is zero-based, so index 0 is shown as round 1.
            gamePlay.BattleDialog.ShowGameMessageRound(replayManager.CurrentReplayRound + 1);
            yield return new WaitForSeconds(showRoundPanelTime);
            gamePlay.BattleDialog.HideGameMessage();
            gamePlay.SendStartRoundSignal();
            yield return battleEndTrigger;

            if (!battleAborted)
            {
                yield return new WaitForSeconds(2f);
                if (replayManager.IsLastRound())
                {
                    gamePlay.DestroyBattleDialog();
                    BattleResultDialog resultDialog = OpenDialog<BattleResultDialog>();
                    resultDialog.SetButtonText(LocalizationKeyExtension.Get("replay/result/button-text", null, true));
                    BattleResult battleResult = replayManager.GetBattleResult();
                    resultDialog.Init(battleResult, replayManager.MatchReplayData.IsTournamentMode);
                    // The trigger is reset before each wait on NextClicked, so an earlier Finish
                    // does not release this one.
                    trigger.Reset(float.MaxValue);
                    resultDialog.NextClicked += () =>
                    {
                        trigger.Finish();
                    };
                    yield return trigger;
                    CloseDialog();
                    replayManager.ResetToFirstRound(false);
                }
                else
                {
                    replayManager.ForwardToNextRound(false);
                }
            }
        }

        /// <summary>
        /// Records whether the round was aborted, releases the waiting routine and unsubscribes, so
        /// each subscription made in OnStartRoutine fires only once.
        /// </summary>
        private void OnRoundFinished(bool aborted)
        {
            battleAborted = aborted;
            battleEndTrigger.Finish();
            replayManager.ReplayRoundFinished -= OnRoundFinished;
        }

        /// <summary>
        /// Unsubscribes again in case the round never finished. Removing a handler that is no
        /// longer attached does nothing.
        /// </summary>
        public override void CleanUp()
        {
            Singleton<ReplayManager>.Instance.ReplayRoundFinished -= OnRoundFinished;
            MonoSingleton<MainGameplayManager>.Instance.DisableBattleCamera();
            CloseDialog();
        }
    }
}
