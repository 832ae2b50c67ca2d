/*
 * Closes a battle after a disconnect. It switches game state, tears down the gameplay, waits for
 * the result data and tells the player which side dropped. It then disconnects from Photon and
 * waits until the player dismisses the message. NextStateType is None, so no battle state follows.
 */
using System.Collections;
using UnityEngine;

using TaltaTix.GameState;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Sound;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.BattleFlow.Result;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Battle
{
	public class BattleReconnectState : BattleState
	{
        private readonly BattleGameplayHolder gameplayHolder;
        private readonly YieldTrigger trigger;
        private readonly BattleDataManager dataManager;

        public BattleReconnectState(IBattleStateEventHandler eventHandler, BattleSync battleSynchronization, BattleGameplayHolder gameplayHolder, BattleDataManager dataMgr) : base(eventHandler, battleSynchronization)
        {
            this.gameplayHolder = gameplayHolder;
            dataManager = dataMgr;
            trigger = new YieldTrigger();
        }

        protected override StateType StateType { get { return StateType.BattleReconnect; } }

        public override StateType NextStateType
        {
            get
            {
                return StateType.None;
            }
        }

        public override void CleanUp()
        {
        }

        /// <summary>
        /// Goes to game state 10 when the current state is 3, otherwise to 8. The trigger is armed
        /// with float.MaxValue, so OnUpdateRoutine waits on it until Finish is called.
        /// </summary>
        protected override void OnStartRoutine()
        {
            GameStateManager gameStateManager = Singleton<GameStateManager>.Instance;
            if (gameStateManager.CurrentStateID == 3)
            {
                gameStateManager.GoToState(10);
            }
            else
            {
                gameStateManager.GoToState(8);
            }

            trigger.Reset(float.MaxValue);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            gameplayHolder.Destroy();
            dataManager.OnBattleFinished();
            yield return new WaitUntil(() =>
            {
                return dataManager.ResultDataReceived;
            });

            // The reason comes from the result data awaited above, which is why the message is
            // built only after ResultDataReceived.
            string disconnectedText = dataManager.BattleEndReason == BattleEndReason.OpponentDisconnected ? "Your opponent was disconnected." : "You were disconnected.";

            HopeDialogHelper.ShowMessage("Battle disconnected", disconnectedText, () =>
            {
                Singleton<SoundManager>.Instance.StopAll();
                Singleton<GameStateManager>.Instance.GoToState(2);
                trigger.Finish();
            });

            // The peer is disconnected and the room ID cleared as soon as the dialog opens,
            // without waiting for the click. The last yield then holds the routine until the
            // dialog's callback finishes the trigger.
            battleSync.PhotonPeer.Disconnect();
            HopeErrorTrackerHelper.SetRoomID(null);

            yield return trigger;
        }
    }
}
