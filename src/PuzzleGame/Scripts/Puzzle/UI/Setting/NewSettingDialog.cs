/*
 * A settings screen with music and effects volume sliders, a graphics quality toggle, terms and
 * privacy links, and a top bar instantiated from a placeholder. Moving a slider applies the volume
 * at once through SoundManager. The stored volumes are loaded into the sliders on every activation
 * and saved on close and on application quit. The top bar's back and home buttons confirm a
 * pending quality change, and their validation reports not ready while a change is unconfirmed.
 * Confirming a quality choice closes the dialog. The top bar title is refreshed on language
 * changes until OnClosed removes that handler.
 */
using TaltaTix.Utilities.Inspector;
using TaltaTix.Sound;
using TaltaTix.Hope.SettingsManagement;
using UnityEngine.UI;
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Dialog;
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.Localization;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Settings
{
    public class NewSettingDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Slider backgroundMusicSlider;

        [SerializeField]
        [NotNull]
        private Slider soundEffectsSlider;

        [SerializeField]
        [NotNull]
        private PrefabPlaceholder prefabPlaceHolder;

        [SerializeField]
        [NotNull]
        private ToggleChangeGraphicQuality toggleChangeGraphicQuality;

        [SerializeField]
        [NotNull]
        private HopeButton termOfUseButton;

        [SerializeField]
        [NotNull]
        private HopeButton privacyButton;

        /// <summary>
        /// Created in SetupTopBar during Awake. SetTopBarTitle depends on it, so the language
        /// handler must not fire before Awake runs.
        /// </summary>
        private TopBar topBar;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        private void Awake()
        {
            SetupTopBar();

            toggleChangeGraphicQuality.SelectedQualityConfirmed += OnSelectedQualityConfirmed;
            backgroundMusicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
            soundEffectsSlider.onValueChanged.AddListener(OnSoundVolumeChanged);
            // Re-applies whichever background is already active.
            Singleton<UIBackgroundsManager>.Instance.SetActiveBackground(Singleton<UIBackgroundsManager>.Instance.GetActiveBackground());
            Singleton<Localization.LocalizationManager>.Instance.LanguageDataParsed += SetTopBarTitle;

            // Init runs after SelectedQualityConfirmed is subscribed, so any confirmation raised
            // during Init still reaches OnSelectedQualityConfirmed.
            toggleChangeGraphicQuality.Init();
            termOfUseButton.ButtonClicked += OnTermOfUseClicked;
            privacyButton.ButtonClicked += OnPrivacyClicked;
        }

        protected override void OnActive()
        {
            base.OnActive();

            // Setting Slider.value raises onValueChanged when the value differs, so the listeners
            // added in Awake also push the stored volumes into SoundManager.
            backgroundMusicSlider.value = Singleton<SettingsManager>.Instance.GetBackgroundVolume();
            soundEffectsSlider.value = Singleton<SettingsManager>.Instance.GetEffectVolume();
        }

        private void SetupTopBar()
        {
            topBar = prefabPlaceHolder.Instantiate<TopBar>();
            // Both buttons confirm a pending graphics quality change when clicked.
            topBar.GetBackButton().ButtonClicked += SaveGraphicQualitySetting;
            topBar.GetHomeButton().ButtonClicked += SaveGraphicQualitySetting;

            // ReadyToCloseDialog is the validation for both buttons. It returns false while a
            // quality change is unconfirmed.
            topBar.GetBackButton().SetValidationFunction(ReadyToCloseDialog);
            topBar.GetHomeButton().SetValidationFunction(ReadyToCloseDialog);
            SetTopBarTitle();
        }

        private void SetTopBarTitle()
        {
            topBar.SetTitle(LocalizationKey.CommonTopBarTitleSetting.Get());
        }

        protected override void OnClosed()
        {
            // The slider values are persisted here. Dragging a slider only changes the live
            // SoundManager volume.
            Singleton<SettingsManager>.Instance.SaveVolume(backgroundMusicSlider.value, soundEffectsSlider.value);
            Singleton<Localization.LocalizationManager>.Instance.LanguageDataParsed -= SetTopBarTitle;
        }

        private void OnPrivacyClicked()
        {
            Application.OpenURL(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PrivacyURL);
        }

        private void OnTermOfUseClicked()
        {
            Application.OpenURL(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.TermsURL);
        }

        private void SaveGraphicQualitySetting()
        {
            if (toggleChangeGraphicQuality.QualityChanged)
            {
                toggleChangeGraphicQuality.ConfirmSelectedQuality();
            }
        }

        /// <summary>
        /// The confirm flag is ignored, so the dialog closes whether the choice was accepted or
        /// not.
        /// </summary>
        private void OnSelectedQualityConfirmed(bool confirm)
        {
            Close();
        }

        private bool ReadyToCloseDialog()
        {
            return !toggleChangeGraphicQuality.QualityChanged;
        }

        private void OnMusicVolumeChanged(float value)
        {
            Singleton<SoundManager>.Instance.SetVolume(TaltaTix.Sound.Enum.SoundGroupID.Background, value);
        }

        private void OnSoundVolumeChanged(float value)
        {
            Singleton<SoundManager>.Instance.SetVolume(TaltaTix.Sound.Enum.SoundGroupID.Effect, value);
        }

        private void OnApplicationQuit()
        {
            // Saves volumes here as well, so quitting while the dialog is open still stores the
            // slider positions.
            Singleton<SettingsManager>.Instance.SaveVolume(backgroundMusicSlider.value, soundEffectsSlider.value);
        }
    }
}
