/*
 * Provides the shared form behind both clan creation and clan editing. On Awake it caches the game
 * config, spawns the top bar and badge preview from placeholders, wires the browse and main
 * buttons, and caps the description length. Subclasses fill the form in their Init and override
 * IsFormValid and OnMainButtonClicked. They build on the name and description checks here, each of
 * which shows its own message dialog when it fails. The badge and country pickers open child
 * dialogs and write the choice back through SetBadgeData and SetLocationData, so clanBadge and
 * location hold what the main button submits.
 */
using TaltaTix.BadWord;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using UA = TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Clans
{
    /// <summary>
    /// This dialog includes edit and create functional
    /// </summary>
    public class BaseClanCustomizationDialog : ClanBaseDialog
    {
        [SerializeField, NotNull] protected PrefabPlaceholder clanBadgePlaceholder;
        [SerializeField, NotNull] protected PrefabPlaceholder topbarPrefabPlaceholder;
        [SerializeField, NotNull] protected InputField clanName;
        [SerializeField, NotNull] protected InputField clanDescription;
        [SerializeField, NotNull] protected Text clanLocation;
        [SerializeField, NotNull] protected ClanTypeSwitch clanType;
        [SerializeField, NotNull] protected ClanPVPRatingSwitch requiredPVPRatingSwitch;
        [SerializeField, NotNull] protected HopeButton browseLocationButton;
        [SerializeField, NotNull] protected HopeButton browseBadgeButton;
        [SerializeField, NotNull] protected HopeButton mainButton;
        [SerializeField, NotNull] protected Text mainButtonText;

        /// <summary>
        /// Preview badge instantiated in Awake. Subclasses submit its Data, so SetBadgeData can
        /// only run after Awake has created it.
        /// </summary>
        protected ClanBadge clanBadge;
        /// <summary>
        /// Country chosen for the clan, set only through SetLocationData. Its CountryCode is what
        /// gets sent on submit.
        /// </summary>
        protected UA.GameDataCountry location;

        private TopBar topBar;
        /// <summary>
        /// Cached in Awake from the authenticated game data. The length checks below read their
        /// limits from it.
        /// </summary>
        protected UA.GameConfig gameConfig;

        /// <summary>
        /// Does nothing here; subclasses override it to validate and submit. SetupButtonListeners
        /// subscribes it as a virtual method group, so the most derived override is what runs on
        /// click.
        /// </summary>
        protected virtual void OnMainButtonClicked()
        { }

        protected void Awake()
        {
            // Must come first, because the description limit set at the end of Awake reads from
            // gameConfig.
            gameConfig = GameAuthentication<UA.PlayerData, UA.GameData>.Instance.GameData.GameConfig;
            SetupTopbar();
            SetupClanBadge();
            SetupButtonListeners();
            // Uses the chat message limit. ClanCreationDialog.Init later replaces it with the clan
            // description maximum.
            SetClanDescriptionCharacterLimit(gameConfig.ChatMessageMaxCharacters);
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing check, so the user sees one message at a
        /// time. An empty name shows only the not-valid message, and a name with a bad word never
        /// reaches the length checks.
        /// </summary>
        protected virtual bool IsClanNameValid()
        {
            return !IsClanNameEmpty() && !ContainsBadWord(clanName.text) &&
                !IsClanNameTooShort() && !IsClanNameTooLong();
        }

        protected virtual bool IsClanDescriptionValid()
        {
            return !IsClanDescriptionEmpty() && !ContainsBadWord(clanDescription.text) &&
                !IsClanDescriptionTooShort() && !IsClanDescriptionTooLong();
        }

        /// <summary>
        /// Each Is... check has a side effect: when it fails, it opens a message dialog before
        /// returning true. Calling one just to test a value will still show the message.
        /// </summary>
        protected bool IsClanNameEmpty()
        {
            if (string.IsNullOrEmpty(clanName.text))
            {
                DisplayInvalidInformationError();
                return true;
            }

            return false;
        }
        protected bool IsClanNameTooShort()
        {
            // The comparisons are strict, so a name whose length equals the minimum or the maximum
            // passes both length checks. With a minimum of 3, a two-letter name fails here.
            if (clanName.text.Length < gameConfig.ClanNameMinLength)
            {
                HopeDialogHelper.ShowMessage(
                    LocalizationKeyExtension.Get("clans/creation-dialog/name-short/title"),
                    LocalizationKeyExtension.Get("clans/creation-dialog/name-short/description"));
                return true;
            }
            return false;
        }

        protected bool IsClanNameTooLong()
        {
            if (clanName.text.Length > gameConfig.ClanNameMaxLength)
            {
                HopeDialogHelper.ShowMessage(
                    LocalizationKeyExtension.Get("clans/creation-dialog/name-long/title"),
                    LocalizationKeyExtension.Get("clans/creation-dialog/name-long/description")
                );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true and shows the bad-word message when BadWordFilter flags the text. It is
        /// used for both the name and the description.
        /// </summary>
        protected bool ContainsBadWord(string words)
        {
            if (BadWordFilter.Instance.HasBadWord(words))
            {
                DisplayBadWordError();
                return true;
            }

            return false;
        }
        protected bool IsClanDescriptionEmpty()
        {
            if (string.IsNullOrEmpty(clanDescription.text))
            {
                DisplayInvalidInformationError();
                return true;
            }

            return false;
        }

        protected bool IsClanDescriptionTooShort()
        {
            if (clanDescription.text.Length < gameConfig.ClanDescriptionMinLength)
            {
                HopeDialogHelper.ShowMessage(
                    LocalizationKeyExtension.Get("clans/create-dialog/description-short/title"),
                    LocalizationKeyExtension.Get("clans/create-dialog/description-short/description")
                );
                return true;
            }
            return false;
        }

        protected bool IsClanDescriptionTooLong()
        {
            if (clanDescription.text.Length > gameConfig.ClanDescriptionMaxLength)
            {
                HopeDialogHelper.ShowMessage(
                    LocalizationKeyExtension.Get("clans/creation-dialog/description-long/title"),
                    LocalizationKeyExtension.Get("clans/creation-dialog/description-long/description")
                );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared by the empty-name and empty-description checks, so both show the same not-valid
        /// message.
        /// </summary>
        private void DisplayInvalidInformationError()
        {
            HopeDialogHelper.ShowMessage(
                LocalizationKeyExtension.Get("clans/creation-dialog/not-valid/title"),
                LocalizationKeyExtension.Get("clans/creation-dialog/not-valid/description")
            );
        }

        protected void DisplayBadWordError()
        {
            HopeDialogHelper.ShowMessage(
                    LocalizationKeyExtension.Get("clans/creation-dialog/bad-word/title"),
                    LocalizationKeyExtension.Get("clans/creation-dialog/bad-word/description")
                );
        }

        /// <summary>
        /// Returns false unless overridden; each dialog decides which fields must pass.
        /// </summary>
        protected virtual bool IsFormValid()
        {
            return default;
        }

        private void SetClanDescriptionCharacterLimit(int characterLimits)
        {
            clanDescription.characterLimit = characterLimits;
        }

        private void SetupClanBadge()
        {
            // Created once in Awake. SetBadgeData later only changes the data of this same
            // instance.
            clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
            (clanBadge.transform as RectTransform).CenterAnchors();
        }
        private void SetupTopbar()
        {
            topBar = topbarPrefabPlaceholder.Instantiate<TopBar>();
            topBar.SetTitle(LocalizationKeyExtension.Get("common/top-bar/title-clan"));
        }

        /// <summary>
        /// Virtual so subclasses can add listeners. An override should call the base to keep the
        /// browse and main buttons wired.
        /// </summary>
        protected virtual void SetupButtonListeners()
        {
            browseLocationButton.ButtonClicked += OnBrowseLocationButtonClicked;
            browseBadgeButton.ButtonClicked += OnBrowseBadgeButtonClicked;
            mainButton.ButtonClicked += OnMainButtonClicked;
        }

        protected void SetBadgeData(ClanBadgeData badgeData)
        {
            clanBadge.SetData(badgeData);
        }

        /// <summary>
        /// Keeps the whole country record for later submission, while the label shows only its
        /// Country text.
        /// </summary>
        protected void SetLocationData(UA.GameDataCountry gameDataCountry)
        {
            location = gameDataCountry;
            clanLocation.text = location.Country;
        }

        protected void SetMainButtonText(string text)
        {
            mainButtonText.text = text;
        }
        /// <summary>
        /// Each click creates and shows a new badge picker and hands it the current preview badge.
        /// It then subscribes SetBadgeData, so the picked data lands on the preview when the picker
        /// confirms.
        /// </summary>
        protected void OnBrowseBadgeButtonClicked()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ClanBadgeSelectDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            dialog.Init(clanBadge);
            dialog.BadgeSelected += SetBadgeData;
        }

        /// <summary>
        /// Same pattern for the country picker. The current location seeds it, and CountrySelected
        /// writes the choice back through SetLocationData.
        /// </summary>
        protected void OnBrowseLocationButtonClicked()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CountryChooseDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            dialog.Init(location, false);
            dialog.CountrySelected += SetLocationData;
        }
    }
}
