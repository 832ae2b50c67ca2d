/*
 * Turns the shared clan form into a create-clan flow. Init fills in defaults and shows the
 * soft-currency price on the main button. The main button then checks the form, the player's soft
 * currency and the clan system's join conditions, in that order. Only if all three pass does it
 * send the create request under a loading overlay.
 */
using TaltaTix.Analytics;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanCreationDialog : BaseClanCustomizationDialog
    {
        public void Init()
        {
            clanType.Init(false);
            SetBadgeData(ClanBadgeData.GetDefaultBadgeData());
            SetLocationData(GameAuthentication<PlayerData,GameData>.Instance.GameData.GetGameDataCountryInternational());
            SetMainButtonText(GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.CreateClanPriceSoft.ToString());
            // Runs after Awake, so this replaces the chat-length limit set there with the clan
            // description maximum.
            clanDescription.characterLimit = gameConfig.ClanDescriptionMaxLength;
        }

        protected override bool IsFormValid()
        {
            // Name checks run first, and a failing name stops before the description is checked.
            return IsClanNameValid() && IsClanDescriptionValid();
        }

        protected override void OnMainButtonClicked()
        {
            if (IsFormValid() == false)
            {
                return;
            }

            var price = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.CreateClanPriceSoft;
            // Example: with a price of 1000 and 800 soft currency, the not-enough dialog opens and
            // no request is sent.
            if (GameAuthentication<PlayerData, GameData>.Instance.PlayerData.User.SoftCurrency < price)
            {
                CommonModalDialog dialog = HopeDialogHelper.ShowCurrencyNotEnough(
                    TaltaTix.Hope.Analytics.AnalyticsEnum.PurchaseType.CreateClan,
                    null, price, UserAuthentication.CurrencyID.SoftCurrency);
                return;
            }

            if (ClanSystem.Instance.CheckCreateAndJoinClanCommonConditions() == false)
            {
                return;
            }

            // The overlay is cleared in the callback whatever the outcome. On failure the dialog
            // stays open.
            LoadingOverlay.ShowLoading(true);
            Singleton<SoundManager>.Instance.Play(SoundIDs.SpendSoftCurrency.Path, false);
            ClanSystem.Instance.CreateClan(
                clanName.text,
                clanDescription.text,
                clanBadge.Data,
                location.CountryCode,
                requiredPVPRatingSwitch.GetValue(),
                clanType.GetValue(),
                (isSuccess, clanData) =>
                {
                    LoadingOverlay.LoadingFinish();
                if (isSuccess)
                {
                    // On success every clan dialog closes, including this one, and the new clan's
                    // dialog opens by its ID.
                    ClanUIUtils.CloseAllClanDialogs();
                    ClanDialog.ShowOnJoin(clanData.ID);
                }
            });
        }
    }
}
