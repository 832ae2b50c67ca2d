/*
 * Advanced clan search filter dialog. Init copies the caller's current filters into the clan-type
 * switch, the rating switch and the location label. The browse button opens a country chooser, and
 * each country picked there replaces the stored country. The apply button reads both switches at
 * that moment, passes country, type and rating to Apply subscribers, then closes the dialog.
 * Button handlers are hooked in Awake, separately from Init.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Clans;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClansSearchAdvancedDialog : ClanBaseDialog
    {
        [SerializeField] private Text clanLocation = null;
        [SerializeField] private ClanTypeSwitch clanType = null;
        [SerializeField] private ClanPVPRatingSwitch pvpRatingRequired = null;
        [SerializeField] private HopeButton buttonBrowseLocation = null;
        [SerializeField] private HopeButton buttonApply = null;
        [SerializeField] private BackButton backButton = null;

        /// <summary>
        /// Set only through SetLocationData, so the field and the label always change together. It
        /// stays null until Init or the chooser sets it.
        /// </summary>
        private GameDataCountry country;

        /// <summary>
        /// Subscribers receive the chosen country, clan type and required PVP rating when the
        /// player confirms.
        /// </summary>
        public System.Action<GameDataCountry, ClanType, long> Apply;

        public void Init(GameDataCountry country, ClanType clanType, long pvpRatingRequired)
        {
            backButton.SetTargetSound(SoundIDs.CancelButton);
            buttonApply.SetTargetSound(SoundIDs.Confirm);
            this.clanType.Init(true);
            this.clanType.SetValue(clanType);
            this.pvpRatingRequired.SetValue(pvpRatingRequired);
            SetLocationData(country);
        }

        private void Awake()
        {
            buttonBrowseLocation.ButtonClicked += OnLocationBrowseButtonClick;
            buttonApply.ButtonClicked += OnApplyButtonClick;
        }

        private void OnLocationBrowseButtonClick()
        {
            var countryChooseDialog = TaltaTix.Utilities.MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<CountryChooseDialog>();
            TaltaTix.Utilities.MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(countryChooseDialog);
            // The chooser starts on the currently stored country. Each selection it reports goes
            // through SetLocationData, so the field and the label both update.
            countryChooseDialog.Init(country, true);
            countryChooseDialog.CountrySelected += SetLocationData;
        }

        private void SetLocationData(GameDataCountry value)
        {
            country = value;
            clanLocation.text = country.Country;
        }

        private void OnApplyButtonClick()
        {
            // Switch values are read here, not cached, so this passes whatever the player last
            // set.
            Apply.InvokeIfNotNull(country, clanType.GetValue(), pvpRatingRequired.GetValue());
            Close();
        }
    }
}
