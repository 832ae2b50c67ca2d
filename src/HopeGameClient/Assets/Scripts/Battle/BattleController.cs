// The battle flow: runs one battle's chain of BattleStates (matchmaking, single player, friendly match or replay
// preparation, then introduction, rounds and results), each state naming the next, until one names None.
using System;
using System.Collections;
using System.Collections.Generic;
using TaltaTix.GameState;
using TaltaTix.Hope.Enums;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    /// <summary>
    /// Holds one BattleState per StateType and runs at most one flow coroutine at a time. States
    /// report back through IBattleStateEventHandler, which is how CurrentStateType stays current.
    /// </summary>
    public class BattleController : MonoSingleton<BattleController>, IBattleStateEventHandler
    {
        [SerializeField] private PhotonPeer photonPeer;
        [SerializeField] private BattleGameplayHolder gameplayHolder;

        // A lost connection ends the battle through the reconnect state once a match is found and until its result.
        private readonly StateType[] fightingStates = { StateType.Introduction, StateType.BattleRound, StateType.BattleRoundResult };
        /// <summary>
        /// Filled once in Awake, and FlowRoutine looks states up here. If a state names a StateType
        /// with no entry as its next state, the lookup throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<StateType, BattleState> states = new Dictionary<StateType, BattleState>();

        private BattleDataManager dataManager;
        private MatchmakingService matchmakingService;
        private BattleSync battleSync;
        private BattleState currentState;
        /// <summary>
        /// A non-null flow means a battle is running, and StartFlow refuses to start another while
        /// it is set.
        /// </summary>
        private Coroutine flow;

        public BattleType Type { get; private set; }

        public StateType CurrentStateType { get; private set; }

        public override void Awake()
        {
            // base.Awake registers this object as the singleton instance, or destroys it if
            // another instance already exists.
            base.Awake();

            dataManager = new BattleDataManager();
            matchmakingService = new MatchmakingService();
            battleSync = new BattleSync(photonPeer);

            // All states share one dataManager and one battleSync, which is how data gathered in
            // one state reaches the states after it.
            states.Add(StateType.Matchmaking, new MatchmakingState(this, matchmakingService, dataManager, battleSync));
            states.Add(StateType.Singleplayer, new SinglePlayerState(this, dataManager, battleSync));
            states.Add(StateType.FriendlyBattle, new FriendlyBattleState(this, dataManager, battleSync));
            states.Add(StateType.ReplayPreparation, new ReplayPreparationState(this, dataManager, battleSync));
            states.Add(StateType.Introduction, new IntroductionState(this, dataManager, battleSync, gameplayHolder));
            states.Add(StateType.BattleRound, new BattleRoundState(this, battleSync, dataManager));
            states.Add(StateType.BattleRoundResult, new BattleRoundResultState(this, battleSync, dataManager));
            states.Add(StateType.BattleResult, new BattleResultState(this, battleSync, dataManager, gameplayHolder));
            states.Add(StateType.BattleReconnect, new BattleReconnectState(this, battleSync, gameplayHolder, dataManager));
            states.Add(StateType.BattleReplay, new BattleReplayState(this, battleSync));

            // These events are removed in OnDestroy. OnDisconnected ignores those that do not
            // concern a running online battle.
            photonPeer.OpponentDisconnected += OnOpponentDisconnected;
            photonPeer.PlayerDisconnected += OnPlayerDisconnected;
        }

        public override void OnDestroy()
        {
            // photonPeer may be unassigned or already destroyed at teardown, so it is checked
            // before unsubscribing.
            if (photonPeer != null)
            {
                photonPeer.OpponentDisconnected -= OnOpponentDisconnected;
                photonPeer.PlayerDisconnected -= OnPlayerDisconnected;
            }

            battleSync?.OnDestroy();
            base.OnDestroy();
        }

        // The server builds a ranked or tournament match from the saved active preset: the weapon chosen on the menu is saved
        // first, as the profile button does (the server answers the requests in order).
        public void StartBattleFlow()
        {
            CurrentPlayer.PresetManager.SaveActivePreset(null);
            StartFlow(BattleType.PVP, StateType.Matchmaking);
        }

        public void StartTournamentBattleFlow()
        {
            CurrentPlayer.PresetManager.SaveActivePreset(null);
            StartFlow(BattleType.TournamentPVP, StateType.Matchmaking);
        }

        /// <summary>
        /// Friendly, single-player and replay flows skip matchmaking and the preset save, and each
        /// starts at its own preparation state.
        /// </summary>
        public void StartFriendlyMatchFlow()
        {
            StartFlow(BattleType.FriendlyPVP, StateType.FriendlyBattle);
        }

        public void StartSingleplayerFlow()
        {
            StartFlow(BattleType.Singleplayer, StateType.Singleplayer);
        }

        public void StartReplayFlow()
        {
            StartFlow(BattleType.Replay, StateType.ReplayPreparation);
        }

        public void AbortBattleFlow()
        {
            if (currentState == null)
            {
                return;
            }

            // A replay is local: nothing to undo elsewhere, so it stops at once.
            if (Type == BattleType.Replay)
            {
                StopFlow();
                return;
            }

            // The state is captured so that a late TryAbort answer stops the flow only if that
            // same state is still running. If the abort failed, or the flow moved on or ended, the
            // flow continues.
            BattleState abortedState = currentState;
            abortedState.TryAbort(success =>
            {
                if (success && currentState == abortedState)
                {
                    StopFlow();
                }
            });
        }

        private void StartFlow(BattleType type, StateType firstState)
        {
            // Only one flow runs at a time: a second start is logged and ignored, and Type keeps
            // the running flow's value.
            if (flow != null)
            {
                Debug.LogWarningFormat("Battle flow {0} not started: {1} is running", type, Type);
                return;
            }

            Type = type;
            // dataManager is reset with the new type before the first state runs.
            dataManager.Reset(type);
            flow = StartCoroutine(FlowRoutine(firstState));
        }

        private IEnumerator FlowRoutine(StateType stateType)
        {
            while (stateType != StateType.None)
            {
                currentState = states[stateType];
                yield return currentState.StateRoutine();

                // NextStateType is read after CleanUp, so CleanUp must leave it as the state set
                // it. A state naming None ends the loop.
                currentState.CleanUp();
                stateType = currentState.NextStateType;
            }

            // This is reached only when the loop ends normally. StopFlow and OnDisconnected stop
            // the coroutine from outside and do their own clearing.
            currentState = null;
            flow = null;
            EndFlow();
        }

        // Leaves the running state at once and goes back to the main menu.
        private void StopFlow()
        {
            StopCoroutine(flow);
            flow = null;

            // currentState must be set here, or state.CleanUp throws NullReferenceException. It is
            // cleared first so that anything CleanUp triggers already sees no running state.
            BattleState state = currentState;
            currentState = null;
            state.CleanUp();

            EndFlow();
            // Unlike a normal end of the flow, a stop also sends the game to the main menu state.
            Singleton<GameStateManager>.Instance.GoToState((int)GameStateID.MainMenu);
        }

        private void EndFlow()
        {
            // Only ranked and tournament flows start in matchmaking, so only they clean up the
            // matchmaking service.
            if (Type == BattleType.PVP || Type == BattleType.TournamentPVP)
            {
                matchmakingService.CleanUp();
            }

            if (Singleton<SinglePlayerManager>.Instance.IsActive)
            {
                Singleton<SinglePlayerManager>.Instance.CleanUp();
            }

            Singleton<ReplayManager>.Instance.CleanUp();

            if (MonoSingleton<MainGameplayManager>.Instance.IsInBattle)
            {
                MonoSingleton<MainGameplayManager>.Instance.CleanUp();
            }

            // Type is reset last so that the checks above still see the flow's type.
            Type = BattleType.None;
            CurrentStateType = StateType.None;
        }

        private void OnOpponentDisconnected()
        {
            OnDisconnected(BattleEndReason.OpponentDisconnected);
        }

        private void OnPlayerDisconnected()
        {
            OnDisconnected(BattleEndReason.PlayerDisconnected);
        }

        private void OnDisconnected(BattleEndReason reason)
        {
            bool matchFound = CurrentStateType == StateType.Matchmaking && dataManager.WasMatchFound;
            // A disconnect is handled only while an online flow runs and either a fighting state
            // is current or matchmaking has found a match. For example, a disconnect during
            // BattleResult, or during matchmaking before a match, is ignored.
            if (flow == null || photonPeer.OfflineMode || (!matchFound && Array.IndexOf(fightingStates, CurrentStateType) < 0))
            {
                return;
            }

            dataManager.SetBattleEndReason(reason);

            // The running state is cleaned up without its next state being read, and Type and
            // dataManager are not reset. The end reason set above therefore stays for the
            // reconnect flow.
            StopCoroutine(flow);
            currentState.CleanUp();
            flow = StartCoroutine(FlowRoutine(StateType.BattleReconnect));
        }

        #region IBattleStateEventHandler

        void IBattleStateEventHandler.OnStateStarted(StateType stateType)
        {
            // Apart from EndFlow, this is the only place CurrentStateType changes, and
            // OnDisconnected decides on it.
            CurrentStateType = stateType;
        }

        void IBattleStateEventHandler.OnStateEnded(StateType stateType)
        {
        }

        void IBattleStateEventHandler.OnStateFailed(StateType stateType, FailReason reason, string errorMessage)
        {
            Debug.LogWarningFormat("Battle state {0} failed ({1}): {2}", stateType, reason, errorMessage);
            // The flow is stopped first; then the failing state's error text is shown under a
            // fixed title.
            StopFlow();
            HopeDialogHelper.ShowMessage("Battle cancelled", errorMessage);
        }

        #endregion
    }
}
