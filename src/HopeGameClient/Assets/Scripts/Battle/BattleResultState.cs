/*
 * Runs the last step of a battle. After the final round it either plays the tutorial outro
 * cinematic or shows the result dialog, then tears the battle down and switches the game to the
 * clan main screen. OnStartRoutine changes the game state and arms the shared trigger.
 * OnUpdateRoutine then yields on that trigger twice: first until the result dialog's Next button
 * finishes it, then, after re-arming it, until the rank-progress callback finishes it. The
 * tutorial path instead mutes effects, plays the outro behind an overlay and returns early.
 * CleanUp closes any dialog still open.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.GameState;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.CinematicManagement;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.BattleFlow.Result;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Transition;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleResultState : BattleState
    {
        const int perfectWinRoundCount = 2;

        /// <summary>
        /// Effect-group volume saved by MuteSoundEffects before it sets the group to zero;
        /// RestoreSoundEffects writes it back and then clears it to 0.
        /// </summary>
        float effectVolume;

        readonly BattleDataManager dataManager;
        readonly BattleGameplayHolder gamePlayHolder;
        /// <summary>
        /// One trigger serves both waits in OnUpdateRoutine, so it has to be re-armed with Reset
        /// before each yield on it.
        /// </summary>
        readonly YieldTrigger trigger;

        public BattleResultState(IBattleStateEventHandler eventHandler, BattleSync battleSynchronization, BattleDataManager dataManager, BattleGameplayHolder holder)
            : base(eventHandler, battleSynchronization)
        {
            this.dataManager = dataManager;
            this.gamePlayHolder = holder;
            trigger = new YieldTrigger();
        }

        protected override StateType StateType
        {
            get { return StateType.BattleResult; }
        }

        public override StateType NextStateType
        {
            // None marks this as the last battle state; leaving the battle happens in
            // GoToMainMenu, which changes the game state directly.
            get { return StateType.None; }
        }

        public override void CleanUp()
        {
            // Closes the result dialog if the state is torn down while it is open; CloseDialog
            // does nothing when no dialog is held.
            CloseDialog();
        }

        protected override void OnStartRoutine()
        {
            GameStateManager.Instance.GoToState(GameStateList.BattleResult);

            // Armed here so that the first yield on trigger in OnUpdateRoutine waits for the Next
            // button to call Finish.
            trigger.Reset(float.MaxValue);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // Tutorial path: when the checkpoint is CombatCharacterComplete, the outro cinematic
            // replaces the result dialog, and the state leaves without showing results or rank
            // changes.
            if (MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.CombatCharacterComplete)
            {
                // Effects stay muted for the whole cinematic and are restored from the saved
                // volume once it has finished.
                MuteSoundEffects();

                var overlay = MonoSingleton<DialogManager>.Instance.GetComponent<DialogReferenceHolder>().TransitionOverlay;
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.StopPlayingMusic();
                MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.StopPlayingAmbience();
                // The overlay covers the screen while the cinematic starts and the avatars are
                // disabled, and is hidden again only after that.
                yield return MonoSingleton<DialogManager>.Instance.StartCoroutine(overlay.ShowOverlay());

                Singleton<CinematicManager>.Instance.Play(CinematicScene.Outro);
                MonoSingleton<MainGameplayManager>.Instance.DisableAvatars();
                MonoSingleton<HopeAnalytics>.Instance.General.LogCutsceneOutro();

                yield return MonoSingleton<DialogManager>.Instance.StartCoroutine(overlay.HideOverlay());
                // Blocks until the cinematic stops playing, so sound, notifications and the menu
                // switch all happen after the outro.
                yield return new WaitWhile(() => Singleton<CinematicManager>.Instance.IsPlaying);

                RestoreSoundEffects();
                EnableNotifications();
                GoToMainMenu();
                yield break;
            }

            MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.FadeMusicVolume();
            // Read once and used both for the draw check and to fill the result dialog.
            var battleResult = dataManager.GetBattleResult();
            var winState = battleResult.WinState;
            // A draw has no winner, so the winner emote sequence runs only for the other win
            // states.
            if (winState != BattleWinState.Draw)
            {
                yield return PlayWinSequenceAnimations();
            }

            // Allows quest notifications again; BattleRoundResultState turned them off when the
            // battle finished.
            EnableNotifications();

            MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.StopPlayingMusic();
            Singleton<SoundManager>.Instance.Play(MonoSingleton<MainGameplayManager>.Instance.BattleSoundManager.GetSound(Sound.SoundIDs.BattleResult), false);
            var resultDialog = OpenDialog<BattleResultDialog>();
            resultDialog.SetButtonText(LocalizationKeyExtension.Get("battle/result/button-text"));
            // The second argument tells the dialog whether this was a tournament PvP battle.
            resultDialog.Init(battleResult, MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP);
            resultDialog.NextClicked += () => trigger.Finish();
            yield return trigger;
            // CloseDialog returns the dialog it just closed, and WaitDialogClosed waits on it, so
            // teardown starts only once the dialog is gone.
            yield return new WaitDialogClosed(CloseDialog());
            // Battle objects are destroyed and the Photon peer disconnected only after the player
            // has dismissed the results.
            gamePlayHolder.Destroy();
            battleSync.PhotonPeer.Disconnect();
            // Re-armed because the first wait finished it; ShowRankUpDialog calls the callback at
            // once when there is no rank change, so the next yield still ends.
            trigger.Reset(float.MaxValue);
            ShowRankUpDialog(() => trigger.Finish());
            yield return trigger;

            GoToMainMenu();
        }

        /// <summary>
        /// Turns the quest in-game notification flag on only if it is off, then calls
        /// HideAllNotifications(false). Both endings of OnUpdateRoutine use this.
        /// </summary>
        private void EnableNotifications()
        {
            if (MonoSingleton<QuestManager>.Instance.IsInGameNotificationAllowed == false)
            {
                MonoSingleton<QuestManager>.Instance.SetIsInGameNotificationAllowed(true);
            }

            MonoSingleton<InGameNotificationManager>.Instance.HideAllNotifications(false);
        }

        /// <summary>
        /// Before switching to ClanMain, tells the player's clan tournament manager whether to
        /// auto-open its dialog. This is true only when the battle just ended was tournament PvP.
        /// If there is no clan or no tournament manager, this step is skipped.
        /// </summary>
        private void GoToMainMenu()
        {
            var clan = Singleton<ClanSystem>.Instance.PlayerClan;
            if (clan != null)
            {
                var clanTournamentManager = clan.TournamentManager;
                if (clanTournamentManager != null)
                {
                    clanTournamentManager.SetIsAutoOpenDialog(MonoSingleton<BattleController>.Instance.Type == BattleType.TournamentPVP);
                }
            }
            GameStateManager.Instance.GoToState(GameStateList.ClanMain);
        }

        /// <summary>
        /// When the data manager holds a winner emote, switches the camera to default mode, plays
        /// the emote on the winner, and hides the winner's weapons and the other avatar. It then
        /// waits to the end of the frame and until the winner's Animator finishes. Without an emote
        /// it returns at once.
        /// </summary>
        IEnumerator PlayWinSequenceAnimations()
        {
            var winner = dataManager.GetWinner();

            Debug.Assert(winner != null, "Winner is null while the battle is not a draw, this should not happen!");

            if (dataManager.WinnerEmote != null)
            {
                MonoSingleton<MainGameplayManager>.Instance.CameraController.SetCameraMode(CameraMode.Default);
                winner.PlayEmote(dataManager.WinnerEmote.AnimationStateName);
                winner.Avatar.ShowWeapons(false);
                winner.Other.Avatar.gameObject.SetActive(false);

                yield return new WaitForEndOfFrame();
                yield return new WaitAnimationEnd(winner.Avatar.GetComponent<Animator>());
            }
        }

        /// <summary>
        /// When the rank changed, creates the rank progress dialog from the ranks looked up for the
        /// before and after values and gives it the callback. Otherwise it invokes the callback at
        /// once, so the caller's wait ends either way.
        /// </summary>
        void ShowRankUpDialog(System.Action callback)
        {
            // PvP rank update
            if (dataManager.IsRankUpdatedAfterBattle)
            {
                // Upon battle result, check if my PVP rank will be updated
                var rankupDialog = RankProgressDialog.Create();

                rankupDialog.Init(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByValue(dataManager.RankBeforeBattle),
                                  Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByValue(dataManager.RankAfterBattle),
                                  callback);
                MonoSingleton<DialogManager>.Instance.ShowDialog(rankupDialog);
            }
            else
            {
                callback?.Invoke();
            }
        }

        int GetQuestProgressByID(string questDBID)
        {
            Debug.Assert(MonoSingleton<QuestManager>.Instance.ProgressedQuestsLookup.ContainsKey(questDBID), "Cannot find QuestID: " + questDBID);
            return MonoSingleton<QuestManager>.Instance.ProgressedQuestsLookup[questDBID];
        }

        private void MuteSoundEffects()
        {
            // Saves the current effect volume so RestoreSoundEffects can put it back.
            effectVolume = Singleton<SoundManager>.Instance.GetVolume(SoundGroupID.Effect);
            Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Effect, 0f);
        }

        private void RestoreSoundEffects()
        {
            // Only a positive saved value is restored and then zeroed, so a second call, or a call
            // without a prior mute, does nothing.
            if (effectVolume > 0f)
            {
                Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Effect, effectVolume);
                effectVolume = 0f;
            }
        }
    }
}
