/*
 * Battle state that prepares a recorded round for playback. It sorts the recorded players into
 * local and remote battle data by comparing each with the signed-in player's ID, resets the sync,
 * and connects Photon in offline mode. It then initialises the match and switches to the Replay
 * game state, and the update step just yields one frame before the state moves on to Introduction.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Battle
{
    class ReplayPreparationState : BattleState
    {
        private readonly BattleDataManager dataManager;

        public ReplayPreparationState(IBattleStateEventHandler handler, BattleDataManager dataManager,
            BattleSync battleSynchronization) : base(handler, battleSynchronization)
        {
            this.dataManager = dataManager;
        }

        protected override StateType StateType { get { return StateType.ReplayPreparation; } }
        public override StateType NextStateType { get { return StateType.Introduction; } }

        public override void CleanUp() { }
        protected override void OnStartRoutine()
        {
            var replayData = Singleton<ReplayManager>.Instance.RoundReplayData;
            var localPlayerID = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.User.PlayerId;
            // The entry whose key equals the local player ID becomes local data; every other entry
            // is passed to the remote setter.
            foreach (var kvp in replayData.GetAllPlayersReplayData())
            {
                if (kvp.Key == localPlayerID)
                    dataManager.SetLocalBattleData(kvp.Value.Player);
                else
                    dataManager.SetRemoteBattleData(kvp.Value.Player);
            }
            battleSync.Reset();

            // Photon is put into offline mode before connecting, so playback does not join an
            // online server.
            battleSync.PhotonPeer.SetOfflineMode();
            battleSync.PhotonPeer.AutoConnect();
            MonoSingleton<MainGameplayManager>.Instance.InitMatch(dataManager);

            Singleton<GameStateManager>.Instance.GoToState(GameStateType.Replay);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // All preparation happens in the start step; this only yields one frame.
            yield return null;
        }
    }
}
