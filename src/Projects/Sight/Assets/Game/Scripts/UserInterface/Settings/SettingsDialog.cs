/*
 * Runs the settings screen. When it becomes active it fills labels for the version, player id,
 * country and background, and loads the saved music and effect volumes into two sliders. Moving a
 * slider sets the matching sound group volume at once. The country and background pickers open
 * child dialogs, and their selection events only refresh the matching label. The top bar's back
 * and home buttons start a confirmation when the graphics quality switch differs from its starting
 * value, and the answer to that confirmation closes the dialog. Volumes are saved through the
 * settings manager when the dialog closes or the application quits.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using SettingsManager = TaltaTix.Hope.SettingsManagement.SettingsManager;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Settings
{
    public class SettingsDialog : BaseDialog
    {
        /// <summary>
        /// These sliders forward every change to the sound manager straight away. Their values are
        /// written to settings only in OnClosed and OnApplicationQuit.
        /// </summary>
        [SerializeField, NotNull] private Slider volumeMusic;
        [SerializeField, NotNull] private Slider volumeSound;
        [SerializeField, NotNull] private SwitchLocalizationLanguage localizationLanguage;
        [SerializeField, NotNull] private SwitchQuality graphicsQuality;
        [SerializeField, NotNull] private Text countryLabel;
        [SerializeField, NotNull] private HopeButton countryBrowseButton;

        [SerializeField, NotNull] private Text backgroundLabel;
        [SerializeField, NotNull] private HopeButton backgroundBrowseButton;


        [SerializeField, NotNull] private Text gameVersionLabel;
        [SerializeField, NotNull] private Text playerIdLabel;

        [SerializeField, NotNull] private PrefabPlaceholder prefabPlaceHolder;

        private TopBar topBar;

        /// <summary>
        /// Subscriptions are made once for the component's lifetime. The top bar is instantiated
        /// from the placeholder here, so its buttons can only be wired after that instantiation.
        /// </summary>
        private void Awake()
        {
            countryBrowseButton.ButtonClicked += OnCountryBrowseButtonClick;
            backgroundBrowseButton.ButtonClicked += OnBackgroundBrowseClick;
            volumeMusic.onValueChanged.AddListener(OnMusicVolumeChanged);
            volumeSound.onValueChanged.AddListener(OnSoundVolumeChanged);
            graphicsQuality.SelectedQualityConfirmed += OnSelectedQualityConfirmed;
            topBar = prefabPlaceHolder.Instantiate<TopBar>();
            // Back and home both run the same handler. It opens the quality confirmation only when
            // the selection differs from the value read when the switch woke.
            topBar.GetBackButton().ButtonClicked += SaveGraphicQualitySetting;
            topBar.GetHomeButton().ButtonClicked += SaveGraphicQualitySetting;
            // Both buttons get ReadyToCloseDialog as their validation check. It answers false
            // while a quality change is pending.
            topBar.GetBackButton().SetValidationFunction(ReadyToCloseDialog);
            topBar.GetHomeButton().SetValidationFunction(ReadyToCloseDialog);
        }

        /// <summary>
        /// Closes on either answer, because the bool is never inspected. Declining leaves the
        /// applied quality unchanged but still dismisses the dialog.
        /// </summary>
        private void OnSelectedQualityConfirmed(bool result)
        {
            Close();
        }

        private bool ReadyToCloseDialog()
        {
            return !graphicsQuality.QualityChanged;
        }

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        
        /// <summary>
        /// Assigning a slider value raises onValueChanged whenever the value actually differs. So
        /// the handlers below push the saved volumes into the sound manager as a side effect.
        /// </summary>
        protected override void OnActive()
        {
            gameVersionLabel.text = Application.version;
            playerIdLabel.text = PlayerManagement.CurrentPlayer.Profile.PlayerId.ToString();
            
            SetCountry(GameAuthentication.Instance.GameData.GetGameDataCountryInternational());
            SetBackground(UIBackgroundsManager.Instance.GetActiveBackground());

            volumeMusic.value = SettingsManager.Instance.GetBackgroundVolume();
            volumeSound.value = SettingsManager.Instance.GetEffectVolume();
        }

        protected override void OnClosed()
        {
            // Saves the slider positions rather than reading the sound manager. The two agree
            // because every slider change is forwarded immediately.
            SettingsManager.Instance.SaveVolume(volumeMusic.value, volumeSound.value);
        }

        private void OnCountryBrowseButtonClick()
        {
            CountryChooseDialog countryChooseDialog = DialogManager.Instance.Factory.Create<CountryChooseDialog>();
            DialogManager.Instance.ShowDialog(countryChooseDialog);

            // Init runs after ShowDialog and is seeded with the country stored in game data.
            countryChooseDialog.Init(GameAuthentication.Instance.GameData.GetGameDataCountryInternational(), false);
            // This handler only refreshes this dialog's label and stores nothing itself.
            countryChooseDialog.CountrySelected += (gameDataCountry) => SetCountry(gameDataCountry);
        }

        private void OnBackgroundBrowseClick()
        {
            BackgroundChooseDialog BackgroundChooseDialog = DialogManager.Instance.Factory.Create<BackgroundChooseDialog>();
            DialogManager.Instance.ShowDialog(BackgroundChooseDialog);

            // As with country, the selection only updates the label shown here.
            BackgroundChooseDialog.BackgroundSelected += (background) => SetBackground(background);
        }

        private void SaveGraphicQualitySetting()
        {
            // Does nothing when the selection matches the starting value, so no prompt appears in
            // that case.
            if (graphicsQuality.QualityChanged)
            {
                graphicsQuality.ConfirmSelectedQuality();
            }
        }

        private void SetCountry(GameDataCountry gameDataCountry)
        {
            countryLabel.text = gameDataCountry.Country;
        }

        private void SetBackground(UIBackgroundData background)
        {
            backgroundLabel.text = background.Name;
        }

        private void OnMusicVolumeChanged(float value)
        {
            // The Background group follows the music slider and the Effect group follows the sound
            // slider. Slider values are passed through without scaling.
            TaltaTix.Sound.SoundManager.Instance.SetVolume(TaltaTix.Sound.Enum.SoundGroupID.Background,value);
        }

        private void OnSoundVolumeChanged(float value)
        {
            TaltaTix.Sound.SoundManager.Instance.SetVolume(TaltaTix.Sound.Enum.SoundGroupID.Effect,value);
        }
        
        private void OnApplicationQuit()
        {
            // Writes the same pair that OnClosed writes, so volume changes are also kept when the
            // app quits with the dialog open.
            SettingsManager.Instance.SaveVolume(volumeMusic.value, volumeSound.value);
        }
    }
}
