/*
 * Battle state that sets up a single-player or tutorial battle. Starting it switches to the
 * Tutorial game state, disables replays, resets the sync and connects Photon in offline mode. The
 * update coroutine activates the single-player manager, feeds its match data to the data manager
 * and match, joins the room named by that data, waits for it to fill, and waits for the dialog to
 * close. IntroductionState later checks IsActive to load the single-player battle data.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.GameState;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Manager;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class SinglePlayerState : BattleState
    {
        private readonly BattleDataManager dataManager;

        public SinglePlayerState(IBattleStateEventHandler eventHandler, BattleDataManager dataManager, BattleSync battleSynchronization) :
            base(eventHandler, battleSynchronization)
        {
            this.dataManager = dataManager;
        }

        protected override StateType StateType { get { return StateType.Singleplayer; } }
        public override StateType NextStateType { get { return StateType.Introduction; } }

        protected override void OnStartRoutine()
        {
            Singleton<GameStateManager>.Instance.GoToState(GameStateType.Tutorial);

            Singleton<ReplayManager>.Instance.Disable();

            battleSync.Reset();

            battleSync.PhotonPeer.SetOfflineMode();
            battleSync.PhotonPeer.AutoConnect();
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // Activate comes before GetMatchmakingData, and it leaves IsActive set for the
            // introduction step.
            Singleton<SinglePlayerManager>.Instance.Activate(); // it has to be triggered from UI button event
            MatchmakingData tutData = Singleton<SinglePlayerManager>.Instance.GetMatchmakingData();

            dataManager.OnMatchFound(tutData);
            MonoSingleton<MainGameplayManager>.Instance.InitMatch(dataManager);

            yield return new WaitUntil(() => battleSync.PhotonPeer.IsConnected);

            battleSync.PhotonPeer.JoinOrCreateRoom(tutData.RoomId);

            yield return new WaitUntil(() => battleSync.PhotonPeer.IsRoomFull());

            // The result of CloseDialog is wrapped so the coroutine resumes only once the dialog
            // has actually closed.
            yield return new WaitDialogClosed(CloseDialog());
        }

        public override void CleanUp()
        {
            CloseDialog();
        }
    }
}
