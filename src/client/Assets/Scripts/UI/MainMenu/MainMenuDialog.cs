/*
 * Drives the main menu screen through the dialog lifecycle. OnCreated initializes the avatar
 * renderer and background, marks the store service game-ready and hooks the notification
 * controller to user data changes. OnActive registers the preset toggle handler once, refreshes
 * badges, toggles and avatar, and reports declined clan join requests. OnInactive returns the
 * avatar and logs frame-rate stats, and OnClosed unloads the preset avatars. Preset switches
 * arrive through OnPresetChanged, which changes and saves the player's active preset. The avatar
 * model is cached by preset ID, so it reloads only when the active preset changes.
 */
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Store;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Utilities.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class MainMenuDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private PresetWeaponTypeTogglesPanel presetTypeTogglesPanel = null;

        [SerializeField]
        [NotNull]
        private MainMenuAvatarRenderer avatarRenderer = null;

        [SerializeField]
        [NotNull]
        private UINotificationController notificationController = null;

        [SerializeField]
        [NotNull]
        private BackgroundController backgroundController = null;

        [SerializeField]
        [NotNull]
        private VerticalLayoutGroup leftSideUI = null;

        [SerializeField]
        [NotNull]
        private CollapsibleBar rightSideUI = null;

        [SerializeField]
        [NotNull]
        private BattleButton battleButton = null;

        [SerializeField]
        [NotNull]
        private ClanButton clanButton = null;

        [SerializeField]
        [NotNull]
        private TournamentButton tournamentButton = null;

        [SerializeField]
        [NotNull]
        private InventoryButton inventoryButton = null;

        /// <summary>
        /// Set once OnActive has added OnPresetChanged to the toggle panel, so later activations do
        /// not subscribe it again.
        /// </summary>
        private bool isRegisteredUIEvent;
        /// <summary>
        /// Preset ID whose model the avatar renderer last loaded; RenderAvatar compares it with the
        /// active preset.
        /// </summary>
        private int showingAvatarID;
        /// <summary>
        /// Weapon type of the active preset as of the last activation or switch; OnPresetChanged
        /// ignores selections equal to it.
        /// </summary>
        private WeaponType prevWeaponType;

        //Performance Stats
        private FPSCollector fpsCollector;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// Turning off the layout group stops it from arranging the left-side children, so they
        /// keep whatever positions they have.
        /// </summary>
        public void DisableLayout(bool disable)
        {
            leftSideUI.enabled = !disable;
        }

        public void DisablePresetToggles(bool disable)
        {
            presetTypeTogglesPanel.DisablePresetToggles(disable);
        }

        public BattleButton GetBattleButton()
        {
            return this.battleButton;
        }

        public ClanButton GetClanButton()
        {
            return this.clanButton;
        }

        public TournamentButton GetTournamentButton()
        {
            return this.tournamentButton;
        }

        public InventoryButton GetInventoryButton()
        {
            return this.inventoryButton;
        }

        /// <summary>
        /// Being first in sibling order makes the background draw behind the other UI under the
        /// same parent.
        /// </summary>
        public void MoveBackgroundToLowest()
        {
            backgroundController.transform.SetAsFirstSibling();
        }

        public TabPresetWeaponTypeToggle GetWeaponTypeToggle(WeaponType type)
        {
            return this.presetTypeTogglesPanel.GetWeaponTypeToggle(type);
        }

        /// <summary>
        /// Switching order: play the switch sound, resolve the preset ID from the weapon type's
        /// active sequence, populate and activate it, redraw avatar and toggles, then save dirty
        /// presets.
        /// </summary>
        private void OnPresetChanged(WeaponType weaponType)
        {
            if (weaponType != this.prevWeaponType)
            {
                Singleton<SoundManager>.Instance.Play(SoundIDs.SwitchPreset.Path, false, 1.0f);
                var sequenceID = CurrentPlayer.PresetManager.GetActiveSequenceByWeaponType(weaponType).ID;
                // Presets for the new sequence are populated while the old preset is still active,
                // and only then is the new one set active.
                CurrentPlayer.PresetManager.PopulatePresets(sequenceID, CurrentPlayer.PresetManager.ActivePresetID);
                CurrentPlayer.PresetManager.SetActivePreset(sequenceID);
                
                RenderAvatar();
                UpdatePresetToggle();
                
                CurrentPlayer.PresetManager.SaveDirtyPresets(true);

                // Recorded last, so a repeated selection of the same type does nothing.
                this.prevWeaponType = weaponType;
            }
        }

        private void RegisterUIEvent()
        {
            presetTypeTogglesPanel.PresetToggleSelected += this.OnPresetChanged;
            presetTypeTogglesPanel.RefreshUI();
        }

        protected override void OnCreated()
        {
            base.OnCreated();

            avatarRenderer.Init();
            backgroundController.Init();

            Singleton<TAStoreService>.Instance.SetGameReady(true);

            // Removed again in OnDestroy; from here on every user data change refreshes all main
            // menu badges.
            CurrentPlayer.Data.UserDataChanged += notificationController.UpdateNotifications;

            // Reset on each creation so the next OnActive adds the toggle handler.
            isRegisteredUIEvent = false;

            this.InitFPSCollector();

            RenderAvatar();
            notificationController.UpdateNotifications();
            UpdatePresetToggle();
        }

        protected override void OnActive()
        {
            base.OnActive();
            // Sampling restarts on every activation and stops in OnInactive, where its min,
            // average and max are logged.
            if (fpsCollector != null)
            {
                fpsCollector.StartCounter(0.5f);
            }    

            if (!isRegisteredUIEvent)
            {
                this.RegisterUIEvent();
                isRegisteredUIEvent = true;
            }

            // Synced with the active preset before the toggles refresh, so a selection of the
            // current type does not redo the switch.
            this.prevWeaponType = CurrentPlayer.PresetManager.ActivePreset.WeaponType;
            UpdatePresetToggle();

            notificationController.UpdateNotifications();
            backgroundController.StartParallax();

            RenderAvatar();
            
            // Each declined request queues one in-game notification with its clan name, and its
            // clan ID goes into a single request that marks them seen.
            if (CurrentPlayer.Data.HaveDeclinedRequestToJoinClan())
            {
                List<PlayerClanJoinRequest> declinedJoinRequests = CurrentPlayer.Data.GetDeclinedRequestToJoinClans();
                
                string[] idsArr = new string[declinedJoinRequests.Count];
                
                for (int i = 0; i < idsArr.Length; i++)
                {
                    MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(null, new DeclinedClanEvent(), declinedJoinRequests[i].ClanName));
                    idsArr[i] = declinedJoinRequests[i].ClanID;
                }
                
                MarkDeclinedSeenRequest.Params requestParams = new MarkDeclinedSeenRequest.Params()
                {
                    PlayerID = CurrentPlayer.Profile.PlayerId,
                    ClanIDs = idsArr
                };

                // Local declined requests are cleared only on success. After a failure they stay,
                // so the next activation shows the notifications and sends the request again.
                MonoSingleton<BackendService>.Instance.SendRequest(new MarkDeclinedSeenRequest(requestParams, (Response result) =>
                {
                    if (result.IsSuccess)
                    {
                        CurrentPlayer.Data.RemoveAllDeclinedClanJoinRequests();
                    }
                }));
            }
        }

        protected override void OnInactive()
        {
            base.OnInactive();
            // The avatar is released while the menu is inactive; RenderAvatar in OnActive loads it
            // again when needed.
            if (avatarRenderer.Avatar != null)
            {
                avatarRenderer.ReturnAvatarToPool();
            }
            
            if (fpsCollector != null)
            {
                fpsCollector.StopCounter();
                // Average is cast to float for the analytics call; the numbers cover the time
                // since the last StartCounter.
                MonoSingleton<HopeAnalytics>.Instance.General.LogLeavingMainMenu(fpsCollector.Min, (float)fpsCollector.Average, fpsCollector.Max);
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            // Preset numbers run from 1 to the configured count inclusive; with 3 presets, avatars
            // 1, 2 and 3 are unloaded.
            for (int i = 1; i <= Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.Presets; ++i)
            {
                MonoSingleton<AvatarHolder>.Instance.UnloadAvatar(i);
            }
        }

        private void RenderAvatar()
        {
            // The model is reloaded only when there is no avatar or the active preset differs from
            // the one last shown.
            if (avatarRenderer.Avatar == null || showingAvatarID != CurrentPlayer.PresetManager.ActivePresetID)
            {
                showingAvatarID = CurrentPlayer.PresetManager.ActivePresetID;
                avatarRenderer.UpdateAvatarModel(showingAvatarID);
            }
        }

        private void OnDestroy()
        {
            // If the player no longer exists, its data is not touched and no unsubscribe is
            // attempted.
            if (CurrentPlayer.Exists)
            {
                CurrentPlayer.Data.UserDataChanged -= notificationController.UpdateNotifications;
            }
        }

        private void Awake()
        {
            Debug.Assert(battleButton != null, "BattleButton cannot be null");

            avatarRenderer.gameObject.SetActive(true);

            Singleton<SoundManager>.Instance.Play(SoundIDs.MainTheme.Path, true, 1.0f);
        }

        private void InitFPSCollector()
        {
            fpsCollector = PerformanceStatsCollector<FPSCollector>.Create();
            // As a child of this dialog, the collector is destroyed along with it.
            fpsCollector.transform.SetParent(this.transform);
        }
        
        private void UpdatePresetToggle()
        {
            this.presetTypeTogglesPanel.RefreshUI();
        }
    }
}
