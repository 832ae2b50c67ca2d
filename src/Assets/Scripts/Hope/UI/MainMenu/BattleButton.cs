/*
 * Main-menu battle button that decides whether the player may enter a battle. It first requires
 * the active preset to be valid both locally and in the backend copy, and offers the inventory if
 * either check fails. If the daily rewarded-match limit is used up and has not yet expired, it
 * shows a confirmation with the time left and continues only if the player confirms. Finally the
 * tutorial manager chooses between an AI battle and the normal battle flow.
 */
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class BattleButton : HopeButton
    {
        /// <summary>
        /// Sets the matchmaking sound before the base class plays it.
        /// </summary>
        protected override void PlaySound()
        {
            SetTargetSound(SoundIDs.MatchmakingButton);
            base.PlaySound();
        }

        protected override void OnClicked()
        {
            var activePresetID = PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID;
            var isPresetValidOnClient = PlayerManagement.CurrentPlayer.PresetManager.IsPresetValid(activePresetID);
            var isPresetValidOnBackend = PlayerManagement.CurrentPlayer.PresetManager.IsPresetValidOnBackend(activePresetID);
            // The assertion only reports a mismatch. Either result being invalid still blocks the
            // battle below.
            Debug.Assert(isPresetValidOnClient == isPresetValidOnBackend, 
                $"Preset validation result is out of sync, preset: {activePresetID}, local valid: {isPresetValidOnClient}, backend valid: {isPresetValidOnBackend}");
            
            if (!isPresetValidOnClient || !isPresetValidOnBackend)
            {
                PresetDialogHelper.ShowValidationFailedDialog(ShowInventory);
                return;
            }

            if (CheckDailyBattleLimit())
            {
                ShowDailyBattleLimitPopup();
            }
            else
            {
                ProceedToBattle();
            }
        }

        /// <summary>
        /// The limit applies only while both conditions hold. For example, with a limit of 10, a
        /// count of 10 and expiry two hours away, this returns true; once the server time passes
        /// the expiry, it returns false even if the count is unchanged. Server time is used rather
        /// than the device clock.
        /// </summary>
        private bool CheckDailyBattleLimit()
        {
            var currentMatchCount = PlayerManagement.CurrentPlayer.Profile.CurrentDailyMatchCount;
            var matchCountLimit = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.LimitPVPReward;
            var utcNow = MonoSingleton<BackendService>.Instance.ServerDateTime;
            var expiredTime = PlayerManagement.CurrentPlayer.Profile.DailyMatchExpiredTime;
            if (currentMatchCount >= matchCountLimit && utcNow < expiredTime)
            {
                return true;
            }

            return false;
        }

        private void ShowDailyBattleLimitPopup()
        {
            var utcNow = MonoSingleton<BackendService>.Instance.ServerDateTime;
            var expiredTime = PlayerManagement.CurrentPlayer.Profile.DailyMatchExpiredTime;
            var timeRemaining = expiredTime.Subtract(utcNow);

            var timeRemainingString = TimeFormat.Format(timeRemaining, TimeFormat.Component.Auto, TimeFormat.Component.Second);
            var title = "matchmaking/popup/reward-limit-reached-warning-title".Get();
            var message = string.Format("matchmaking/popup/reward-limit-reached-warning-message".Get(), timeRemainingString);

            // Declining does nothing, so the player stays in the menu.
            HopeDialogHelper.ShowConfirmation(title, message, result =>
            {
                if (result)
                {
                    ProceedToBattle();
                }
            });
        }

        private void ProceedToBattle()
        {
            if (MonoSingleton<TutorialManager>.Instance.ShouldBattleWithAI())
            {
                MonoSingleton<TutorialManager>.Instance.BattleWithAI();
            }
            else
            {
                MonoSingleton<BattleController>.Instance.StartBattleFlow();
            }
        }

        private void ShowInventory()
        {
            var inventoryDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(inventoryDialog);
        }
    }
}
