/*
 * Turns the shared clan form into an edit flow for the player's own clan. Init loads the clan's
 * current values into every control and locks the name field. Because of that, only the
 * description is validated and the name is not part of the edit request. Saving shows a loading
 * overlay and sends the edit; OnClanEdited then either closes the dialog or shows an error.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanEditDialog : BaseClanCustomizationDialog
    {
        Clan clan;

        public void Init(Clan clan)
        {
            // The assertion requires the player's current clan. Init must run with it before the
            // main button is used, because OnMainButtonClicked reads clan.
            Debug.Assert(clan != null && clan == Singleton<ClanSystem>.Instance.PlayerClan, "Something is wrong with clan");
            this.clan = clan;

            clanType.Init(false);
            clanType.SetValue(clan.Data.Type);
            requiredPVPRatingSwitch.SetValue(clan.Data.PvpRatingRequired);
            SetLocationData(GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataCountry(clan.Data.Country));
            SetBadgeData(clan.Data.Badge);
            SetMainButtonText(LocalizationKeyExtension.Get("common/buttons/save"));
            SetupClanNameDisplay();
            clanDescription.text = clan.Data.Description;
        }

        private void SetupClanNameDisplay()
        {
            clanName.text = clan.Data.Name;
            clanName.interactable = false;
        }

        protected override bool IsFormValid()
        {
            return IsClanDescriptionValid();
        }

        protected override void OnMainButtonClicked()
        {
            if (IsFormValid() == false)
            {
                return;
            }
            LoadingOverlay.ShowLoading(true);
            clan.Edit(
                clanDescription.text,
                clanBadge.Data,
                location.CountryCode,
                requiredPVPRatingSwitch.GetValue(),
                clanType.GetValue(),
                OnClanEdited);
        }

        private void OnClanEdited(Response response)
        {
            LoadingOverlay.LoadingFinish();
            if (response.IsSuccess)
            {
                Close();
                return;
            }

            // On failure the dialog stays open with the entered values, so the user can retry.
            HopeDialogHelper.ShowMessage(
                LocalizationKeyExtension.Get("common/misc/error"),
                LocalizationKeyExtension.Get("clans/edit-dialog/error-message")
            );
        }
    }
}
