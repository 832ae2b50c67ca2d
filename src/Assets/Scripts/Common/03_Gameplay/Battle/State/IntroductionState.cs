/*
 * Battle state that bridges a found or replayed match into the live battle. The start step opens
 * the place dialog, subscribes to scene changes and switches the game to the Battle state. The
 * update coroutine agrees a sync window with the peer, mutes effects while the combat scene loads,
 * creates the simulation once a seed exists, and seeds it from the replay or single-player data.
 * Between these steps it waits on shared Acknowledge barriers, then plays the intro or the
 * tutorial cinematic. Effect volume is kept in a field so the cutscene path or CleanUp can restore
 * it.
 */
using System.Collections;

using UnityEngine;

using TaltaTix.Dialog;
using TaltaTix.GameScene;
using TaltaTix.GameState;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using TaltaTix.Hope.CinematicManagement;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.BattleFlow;

namespace TaltaTix.Hope.Battle
{
    public class IntroductionState : BattleState
    {
        private readonly BattleGameplayHolder gamePlayHolder;
        private readonly BattleDataManager dataManager;
        /// <summary>
        /// Finished by OnSceneLoaded and awaited in the update coroutine.
        /// </summary>
        private readonly YieldTrigger sceneLoadedTrigger;

        /// <summary>
        /// Effect volume saved by MuteSoundEffects; 0 means there is nothing left to restore.
        /// </summary>
        private float effectVolume;
        /// <summary>
        /// Filled in by EvaluateSyncWindow and applied to the TrueSync config once the gameplay
        /// holder is created.
        /// </summary>
        private int syncWindow;

        public IntroductionState(IBattleStateEventHandler eventHandler, BattleDataManager dataManager, BattleSync battleSynchronization,
            BattleGameplayHolder gameplayHolder) : base(eventHandler, battleSynchronization)
        {
            gamePlayHolder = gameplayHolder;
            this.dataManager = dataManager;
            sceneLoadedTrigger = new YieldTrigger();
        }

        protected override StateType StateType { get { return StateType.Introduction; } }
        /// <summary>
        /// Read after this state ends: a replay continues in BattleReplay, and every other battle
        /// continues in BattleRound.
        /// </summary>
        public override StateType NextStateType { get { return Singleton<ReplayManager>.Instance.IsReplaying ? StateType.BattleReplay : StateType.BattleRound; } }

        #region Implement BattleState

        protected override void OnStartRoutine()
        {
            MonoSingleton<DialogManager>.Instance.CloseAll(); // close MatchFoundDialog
            OpenDialog<PlaceDialog>();

            // The handler is subscribed and the trigger reset before GoToState, so a scene change
            // raised by that call is not missed.
            Singleton<GameSceneManager>.Instance.SceneChanged += OnSceneLoaded;
            sceneLoadedTrigger.Reset();

            Singleton<GameStateManager>.Instance.GoToState(GameStateType.Battle);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // Runs first because it may itself wait on an Acknowledge exchange with the peer.
            yield return EvaluateSyncWindow();

            Singleton<SoundManager>.Instance.Stop(SoundTypeID.Music);
            MuteSoundEffects();

            yield return sceneLoadedTrigger; // Wait for the combat scene to finish loading

            // Create battle simulation entities
            battleSync.GenerateRandomSeed();
            // Create runs only after the seed is known, so both sides build the simulation from
            // the same seed.
            yield return new WaitUntil(() => battleSync.HasSeed);
            gamePlayHolder.Create();
            // Set right after Create, because the TrueSync config is reached through the freshly
            // created holder.
            gamePlayHolder.TrueSyncManager.customConfig.syncWindow = syncWindow;

            if (Singleton<ReplayManager>.Instance.IsRecording)
            {
                // A recording stores the locked time step so the replay can use the same frame
                // time.
                Singleton<ReplayManager>.Instance.RoundReplayData.SetNetworkFrameTime(gamePlayHolder.TrueSyncManager.customConfig.lockedTimeStep);
            }

            // Wait for players to create the required initial states
            yield return battleSync.Acknowledge();
            // Waits one extra frame before seeding.
            yield return null;

            if (Singleton<ReplayManager>.Instance.IsReplaying)
            {
                var replayData = Singleton<ReplayManager>.Instance.RoundReplayData;
                // A replay restores all three recorded seeds so the simulation repeats the
                // recorded round.
                MonoSingleton<MainGameplayManager>.Instance.SetSeed(replayData.GameplaySeed, replayData.LocalSeed, replayData.RemoteSeed);
                Singleton<ReplayManager>.Instance.InitBattleData(gamePlayHolder);
            }
            else if (Singleton<SinglePlayerManager>.Instance.IsActive)
            {
                Singleton<SinglePlayerManager>.Instance.InitBattleData(gamePlayHolder);
            }

            yield return new WaitUntil(MonoSingleton<MainGameplayManager>.Instance.AreAvatarsInstantiated);
            MonoSingleton<MainGameplayManager>.Instance.Preload();

            // Wait for all entities to fully initialize
            yield return battleSync.Acknowledge();

            if (MonoSingleton<TutorialManager>.Instance.Checkpoint != TutorialCheckpoint.CombatStart)
            {
                // Restore sound effects only if the intro cutscene is NOT about to play
                // Otherwise, restore sound effects after the intro cutscene has finished playing

                RestoreSoundEffects();
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.PlayAmbience();
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.PlayMusic();
            }

            CloseDialog();
            MonoSingleton<MainGameplayManager>.Instance.InitPerformanceCollectors();

            // Reference: BCAPPC-5129, 5046 -- Initiate Intro Cutscene

            if (!MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                yield return MonoSingleton<MainGameplayManager>.Instance.IntroductionController.Play(this.dataManager); // Prexisting Introduction Cutscene Logic
            }
            else if (MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.CombatStart)
            {
                Singleton<CinematicManager>.Instance.Play(CinematicScene.Intro);
                MonoSingleton<MainGameplayManager>.Instance.DisableAvatars();
                MonoSingleton<HopeAnalytics>.Instance.General.LogCutsceneIntro();

                yield return new WaitWhile(() => Singleton<CinematicManager>.Instance.IsPlaying); // Stop stalling when Intro Cutscene has finished playing

                RestoreSoundEffects(); // Restore sound effects after the intro cutscene has finished playing
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.PlayAmbience();
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.PlayMusic();

                MonoSingleton<MainGameplayManager>.Instance.EnableAvatars();
            }

            // Signal that we are proceeding to the actual battle
            yield return battleSync.Acknowledge();
        }

        public override void CleanUp()
        {
            // Also reached when the state is aborted, so this must work whatever step the
            // coroutine stopped at.
            MonoSingleton<MainGameplayManager>.Instance.IntroductionController.CleanUp();

            // In case of error, either set effect volume back or set it back to zero
            RestoreSoundEffects();

            // Disable these line for the battle state
            Singleton<GameSceneManager>.Instance.SceneChanged -= OnSceneLoaded;
            CloseDialog();
        }

        #endregion

        /// <summary>
        /// The effect group's current volume is saved before it is zeroed. Calling this again
        /// before a restore would save 0 and lose the earlier volume.
        /// </summary>
        private void MuteSoundEffects()
        {
            effectVolume =
                Singleton<SoundManager>.Instance.GetVolume(SoundGroupID.Effect);
            Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Effect, 0);
        }

        /// <summary>
        /// effectVolume is reset to 0 after use, so a second call, for example the cutscene restore
        /// followed by CleanUp, changes nothing. A volume that was already 0 when muted is left at
        /// 0.
        /// </summary>
        private void RestoreSoundEffects()
        {
            if (effectVolume > 0)
            {
                Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Effect, effectVolume);
                effectVolume = 0;
            }
        }

        #region GameScene event handlers

        /// <summary>
        /// Any scene change finishes the trigger; the scene name is not checked.
        /// </summary>
        void OnSceneLoaded(string scene)
        {
            sceneLoadedTrigger.Finish();
        }

        #endregion

        #region Auto Sync Window Logic

        /// <summary>
        /// Without a networking peer the default window is used at once. Otherwise the local
        /// round-trip time is sent through an Acknowledge barrier and the peer's value comes back
        /// in its payload. Taking the larger of the two gives both sides the same input: local 80
        /// and remote 120 both yield CalculateSyncWindow(120).
        /// </summary>
        private IEnumerator EvaluateSyncWindow()
        {
            if (PhotonNetwork.networkingPeer == null)
            {
                syncWindow = LagDetection.GetDefaultSyncWindow();
                yield break;
            }

            var localRT = PhotonNetwork.networkingPeer.RoundTripTime;

            var dataAck = battleSync.Acknowledge(localRT);

            yield return dataAck;

            // The payload must be a boxed int; any other type fails the cast below.
            Debug.Assert(dataAck.Payload is int, "Invalid RT data!");
            var remoteRT = (int)dataAck.Payload;

            var maxRT = Mathf.Max(localRT, remoteRT);
            syncWindow = LagDetection.CalculateSyncWindow(maxRT);
        }

        #endregion Auto Sync Window Logic
    }
}
