/*
 * Builds and shows the promote, demote and kick menu that one clan member (the viewer) gets for
 * another (the target). Init stores the clan, both members and the popup parent and builds the
 * three button entries once. ShowPopup then creates a fresh popup from the prefab on each call.
 * Each entry opens a confirmation or error dialog, and each confirmed action sends a clan request
 * behind a loading overlay, which OnRoleChanged removes when the response arrives.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using System;
    using System.Collections.Generic;
    using Backend;
    using Dialog;
    using Hope.Clans;
    using Hope.PlayerManagement;
    using Hope.UI.Common;
    using Hope.UI.Common.QuickMenu;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class ClanQuickMenuPopupManager : MonoBehaviour
    {
        [SerializeField, NotNull]
        private QuickMenuPopup quickMenuPopup;

        private Clan clan;
        private ClanMember viewer;
        private ClanMember target;

        /// <summary>
        /// Built once in Init, so each button's enabled state reflects the roles at that moment;
        /// later role changes need another Init to show up.
        /// </summary>
        private List<ButtonData> buttonDatas;
        private RectTransform popupParent;
        /// <summary>
        /// Handed to every popup that ShowPopup creates; ClanMemberUIElement passes one that clears
        /// its open-menu flag.
        /// </summary>
        private Action onDestroy;
        private bool isInitialized;

        public void Init(Clan clan, RectTransform popupParent, ClanMember viewer, ClanMember target, Action onDestroy = null)
        {
            Debug.Assert(clan != null, "Clan cannot be null");
            Debug.Assert(viewer != null, "Viewer clan member cannot be null");
            Debug.Assert(target != null, "Target clan member cannot be null");

            this.clan = clan;
            this.viewer = viewer;
            this.target = target;
            this.popupParent = popupParent;
            this.onDestroy = onDestroy;

            this.CreateButtonDatas();

            this.isInitialized = true;
        }

        public QuickMenuPopup ShowPopup()
        {
            Debug.Assert(this.isInitialized, $"{nameof(this.Init)} have to be called befor this method");

            // A new popup is instantiated on every call and returned to the caller;
            // ClanMemberUIElement destroys it when it goes back to the pool.
            var popup = Instantiate(this.quickMenuPopup);
            popup.Init(this.buttonDatas.ToArray(), 0f, string.Empty, this.popupParent);
            popup.SetOnDestroyCallback(this.onDestroy);
            return popup;
        }

        private void CreateButtonDatas()
        {
            this.buttonDatas = new List<ButtonData>
                               {
                                   this.CreatePromoteButtonData(),
                                   this.CreateDemoteButtonData(),
                                   this.CreateKickButtonData()
                               };
        }

        private ButtonData CreatePromoteButtonData()
        {
            // The code treats a smaller Role value as a higher rank, so promotion proposes the
            // value one below the target's. For example, a target at value 3 is offered value 2.
            // The cast does not throw if the result names no defined role; CanPromote decides
            // whether the button is enabled.
            var newRole = (Role)target.Role - 1;
            var isButtonActive = this.viewer.CanPromote(newRole);
            // Disabled entries are still added, so the button list always holds three entries.
            var buttonType = isButtonActive ? ButtonType.Normal : ButtonType.Disabled;
            return new ButtonData(buttonType, "clans/edit-member-popup/promote-button".Get(), () =>
            {
                this.OnPromoteButtonClicked(newRole);
            });
        }

        private ButtonData CreateDemoteButtonData()
        {
            // Demotion proposes the Role value one above the target's, which is one rank lower; a
            // target at value 2 is offered value 3.
            var newRole = (Role)target.Role + 1;
            var isButtonActive = this.viewer.CanDemote(newRole);
            var buttonType = isButtonActive ? ButtonType.Normal : ButtonType.Disabled;
            return new ButtonData(buttonType, "clans/edit-member-popup/demote-button".Get(), () =>
            {
                this.OnDemoteButtonClicked(newRole);
            });
        }

        private ButtonData CreateKickButtonData()
        {
            // The kick check uses the target's current role, since no new role is involved.
            var buttonType = this.viewer.CanKick(this.target.Role) ? ButtonType.Normal : ButtonType.Disabled;
            return new ButtonData(buttonType, "clans/edit-member-popup/kick-button".Get(), this.OnKickButtonClicked);
        }

        private void OnPromoteButtonClicked(Role newRole)
        {
            string title = string.Empty;
            string message = string.Empty;

            // Promotion to Leader gets its own fixed title and message with nothing filled in.
            // Other roles format the target's name and the localized new role into the message.
            if (newRole == Role.Leader)
            {
                title = "clans/edit-member-popup/promote-leader-title".Get();
                message = "clans/edit-member-popup/promote-leader-message".Get();
            }
            else
            {
                title = "clans/edit-member-popup/promote-confirm-title".Get();
                message = string.Format("clans/edit-member-popup/promote-confirm-message".Get(), this.target.Data.PlayerName, ClanLocalizationLookupHelper.GetRoleLocalization(newRole));
            }

            HopeDialogHelper.ShowConfirmation(title, message, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    // The new role is requested by the target's player ID; OnRoleChanged hides the
                    // overlay whether the request succeeds or fails.
                    this.clan.ChangeMemberRoleRequest(this.target.Data.PlayerID, newRole, this.OnRoleChanged);
                }
            });
        }

        private void OnDemoteButtonClicked(Role newRole)
        {
            string message = string.Format("clans/edit-member-popup/demote-confirm-message".Get(), this.target.Data.PlayerName, ClanLocalizationLookupHelper.GetRoleLocalization(newRole));

            HopeDialogHelper.ShowConfirmation("clans/edit-member-popup/demote-confirm-title".Get(), message, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    this.clan.ChangeMemberRoleRequest(this.target.Data.PlayerID, newRole, this.OnRoleChanged);
                }
            });
        }

        private void OnKickButtonClicked()
        {
            if (!this.clan.CanReduceMemberCount())
            {
                // If the clan is at its lower clan limit, disallow kicks and show error message.
                HopeDialogHelper.ShowMessage("clans/edit-member-popup/unable-to-kick-minimum-title".Get(), "clans/edit-member-popup/unable-to-kick-minimum-message".Get());
                return;
            }

            if (CurrentPlayer.Profile.ClanKickTimeStamp.HasValue)
            {
                var currentServerTime = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
                // timeLeft is the stored stamp minus server time. TotalMinutes is fractional, so
                // any positive remainder blocks the kick: a stamp 90 minutes ahead gives 90 and
                // shows hours and minutes. A stamp already past gives a negative value, and the
                // kick goes ahead.
                var timeLeft = (DateTime)CurrentPlayer.Profile.ClanKickTimeStamp - currentServerTime;

                // If the player cannot kick again yet, show an error message.
                if (timeLeft.TotalMinutes > 0)
                {
                    var timeString = TimeFormat.Format(timeLeft, TimeFormat.Component.Hour, TimeFormat.Component.Minute);
                    var message = string.Format("clans/edit-member-popup/kick-cooldown-message".Get(), timeString);

                    HopeDialogHelper.ShowMessage("clans/edit-member-popup/kick-cooldown-title".Get(), message);
                    return;
                }
            }

            var messageKick = string.Format("clans/edit-member-popup/kick-confirm-message".Get(), this.target.Data.PlayerName);

            HopeDialogHelper.ShowConfirmation("clans/edit-member-popup/kick-confirm-title".Get(), messageKick, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    // Kick results reuse OnRoleChanged for the same error and overlay handling.
                    this.clan.KickPlayer(this.target.Data.PlayerID, this.OnRoleChanged);
                }
            });
        }

        private void OnRoleChanged(Response response)
        {
            if (!response.IsSuccess)
            {
                HopeDialogHelper.ShowMessage("common/misc/error", response.ExceptionMessage);
            }

            // Runs on success and failure alike, pairing with the ShowLoading call made before
            // each request.
            LoadingOverlay.LoadingFinish();
        }
    }
}
