/*
 * Drives the character appearance tab of the shop: it edits the player's name, gender, face preset
 * and eye, hair and skin colors, previews the result on the shop's avatar renderer, and saves it
 * through a ChangeAppearanceRequest. Two CharacterAvatarCustomizationAssetData objects are kept:
 * avatarData follows the live selection, while compareAvatarData holds the saved baseline. Every
 * change handler writes into avatarData, re-renders the avatar and calls RefreshOKButton, which
 * recomputes isAnySettingChanged. That flag gates leaving the tab, going back and buying. A player
 * who has not created a character yet gets a free create button; later edits cost TailorShopPrice
 * in hard currency.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Backend;
using TaltaTix.BadWord;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopPanel : BaseShopPanel
    {
        #region Serialized Fields
        [SerializeField]
        private InputField nameInput;
        [SerializeField]
        private HopeButton editNameButton;
        [SerializeField]
        private Toggle maleToggle;
        [SerializeField]
        private Toggle femaleToggle;
        [SerializeField]
        private CharacterShopFacePresetToggleHolder facePresetHolder;
        [SerializeField]
        private CharacterShopEyeColorHolder eyeColorHolder;
        [SerializeField]
        private CharacterShopHairColorHolder hairColorHolder;
        [SerializeField]
        private CharacterShopSkinColorHolder skinColorHolder;
        [SerializeField]
        private ShopBuyButton okButton;
        [SerializeField]
        private GameObject disableButton;
        [SerializeField]
        private HopeButton createFreeButton;
        [SerializeField]
        private GameObject createFreeDisableButton;
        [SerializeField]
        private GameObject tutorialBlockPanel;
        [SerializeField]
        private CharacterNameConfig characterNameConfig;

        #endregion
        /// <summary>
        /// Backing delegate for SavedCharacterSetting, raised only after a successful appearance
        /// save.
        /// </summary>
        private event Action savedCharacterSetting;
        public event Action SavedCharacterSetting
        {
            add
            {
                savedCharacterSetting += value;
            }
            remove
            {
                savedCharacterSetting -= value;
            }
        }

        /// <summary>
        /// Name held in the input when an edit session starts, restored if the edited name is
        /// rejected.
        /// </summary>
        private string nameBeforeEdit;
        /// <summary>
        /// Cached result of the last RefreshOKButton call; OnBack, OnBeforeTabChange and
        /// OnOkButtonClicked read it instead of recomputing.
        /// </summary>
        private bool isAnySettingChanged;
        /// <summary>
        /// Live selection in asset-name form, which is what the avatar renderer consumes.
        /// </summary>
        private CharacterAvatarCustomizationAssetData avatarData;
        /// <summary>
        /// Baseline that IsSettingChanged compares against; set from the profile in Awake and
        /// replaced after each successful save.
        /// </summary>
        private CharacterAvatarCustomizationAssetData compareAvatarData;

        private ShopConfirmationPopup popup;

        private ShopPanelType panelTypeToChangeTo;

        /// <summary>
        /// True while the profile's CharacterCreated flag is false, which switches the panel
        /// between free-create mode and paid-change mode.
        /// </summary>
        private bool isFirstCreate { get { return !PlayerManagement.CurrentPlayer.Profile.CharacterCreated; } }

        public override ShopPanelType GetPanelType()
        {
            return ShopPanelType.Character;
        }

        public override string GetTitle()
        {
            return LocalizationKeyExtension.Get("shop/character-shop-panel/title");
        }

        public void SetActiveTutorialBlockPanel(bool isActive)
        {
            tutorialBlockPanel.SetActive(isActive);
        }

        /// <summary>
        /// Initializes the shared avatar renderer lazily on the first selection, shows it, clears
        /// the NPC slot and renders the current selection, so unsaved edits reappear when the tab
        /// is reselected.
        /// </summary>
        public override void Select()
        {
            if (!shopDialog.GetCharacterShopAvatarRenderer().IsInitialize)
            {
                shopDialog.GetCharacterShopAvatarRenderer().Init();
            }
            shopDialog.GetCharacterShopAvatarRenderer().gameObject.SetActive(true);
            shopDialog.GetCharacterShopAvatarRenderer().SetRender(true);
            shopDialog.SetNPC(null, true);
            UpdateAvatar();
        }

        /// <summary>
        /// Hides and stops the shared renderer so it does not keep drawing while another tab is
        /// shown.
        /// </summary>
        public override void OnDeselect()
        {
            shopDialog.GetCharacterShopAvatarRenderer().gameObject.SetActive(false);
            shopDialog.GetCharacterShopAvatarRenderer().SetRender(false);
        }

        #region Internal Methods

        /// <summary>
        /// Hooks OnBack into the back button's validation and OnBeforeTabChange into tab switching;
        /// in both, returning false cancels the action until the user confirms discarding changes.
        /// </summary>
        public override void SetDialog(ShopDialog shopDialog)
        {
            base.SetDialog(shopDialog);

            shopDialog.GetBackButton().SetValidationFunction(OnBack);
            shopDialog.BeforeTabChange += OnBeforeTabChange;
        }

        private void Awake()
        {
            // Each profile field holds a customization ID, which is resolved through game data to
            // the preset asset name the renderer uses.
            avatarData = new CharacterAvatarCustomizationAssetData
            {
                GenderAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(PlayerManagement.CurrentPlayer.Profile.Gender).PresetAssetName,
                EyeColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(PlayerManagement.CurrentPlayer.Profile.EyeColor).PresetAssetName,
                SkinColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(PlayerManagement.CurrentPlayer.Profile.SkinColor).PresetAssetName,
                HairColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(PlayerManagement.CurrentPlayer.Profile.HairColor).PresetAssetName,
                FacePresetAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(PlayerManagement.CurrentPlayer.Profile.FacePreset).PresetAssetName
            };
            // Built as a separate object with the same values so the selection and the baseline
            // start out equal.
            compareAvatarData = new CharacterAvatarCustomizationAssetData
            {
                GenderAsset = avatarData.GenderAsset,
                EyeColorAsset = avatarData.EyeColorAsset,
                SkinColorAsset = avatarData.SkinColorAsset,
                HairColorAsset = avatarData.HairColorAsset,
                FacePresetAsset = avatarData.FacePresetAsset
            };

            // On first creation the profile name is not written into the input, so the field
            // starts with whatever the input already holds.
            if (!isFirstCreate)
            {
                nameInput.text = PlayerManagement.CurrentPlayer.Profile.Name;
            }

            // The toggles are set before their listeners are attached, so restoring the saved
            // gender here does not run the change handlers.
            maleToggle.isOn = PlayerManagement.CurrentPlayer.Profile.IsMale();
            femaleToggle.isOn = !PlayerManagement.CurrentPlayer.Profile.IsMale();

            // Sets up the initial button state before any listeners exist.
            RefreshOKButton();

            maleToggle.onValueChanged.AddListener(OnMaleToggleChanged);
            femaleToggle.onValueChanged.AddListener(OnFemaleToggleChanged);

            editNameButton.ButtonClicked += OnEditNameClicked;

            facePresetHolder.OnStarted += () => { facePresetHolder.DataChanged += OnFacePresetChanged; }; // to ensure toggle ison set from PlayerData
            eyeColorHolder.OnStarted += () => { eyeColorHolder.DataChanged += OnEyeColorChanged; };
            hairColorHolder.OnStarted += () => { hairColorHolder.DataChanged += OnHairColorChanged; };
            skinColorHolder.OnStarted += () => { skinColorHolder.DataChanged += OnSkinColorChanged; };

            okButton.ButtonClicked += OnOkButtonClicked;
            createFreeButton.ButtonClicked += OnFreeCreateButtonClikced;
            SetActiveTutorialBlockPanel(false);
        }

        /// <summary>
        /// Blocks leaving this tab while there are unsaved changes. If the user confirms, the UI is
        /// reset to the profile and the requested tab is selected from inside the callback; the
        /// baseline is then restored and the buttons are refreshed. Switches that start from other
        /// tabs always pass.
        /// </summary>
        private bool OnBeforeTabChange(ShopPanelType beforeType, ShopPanelType afterType)
        {
            if (beforeType == GetPanelType() && isAnySettingChanged)
            {
                var title = LocalizationKeyExtension.Get("shop/common/change-tab/title");
                var description = LocalizationKeyExtension.Get("shop/common/change-tab/description");
                HopeDialogHelper.ShowConfirmation(title, description,
                    (isOk) =>
                    {
                        if (isOk)
                        {
                            nameInput.text = PlayerManagement.CurrentPlayer.Profile.Name;
                            maleToggle.isOn = PlayerManagement.CurrentPlayer.Profile.IsMale();
                            femaleToggle.isOn = !PlayerManagement.CurrentPlayer.Profile.IsMale();

                            facePresetHolder.ResetToggle();
                            eyeColorHolder.ResetToggle();
                            hairColorHolder.ResetToggle();
                            skinColorHolder.ResetToggle();

                            shopDialog.SelectTab(afterType);
                            avatarData = compareAvatarData;
                            RefreshOKButton();
                        }
                    });
                return false;
            }
            // No pending changes, or the switch does not start from this panel, so the tab change
            // goes ahead.
            return true;
        }

        private void UpdateAvatar()
        {
            shopDialog.GetCharacterShopAvatarRenderer().SetAppearance(avatarData);
        }

        /// <summary>
        /// Lets the back action run directly when nothing has changed. Otherwise it returns false
        /// to stop it, and performs the back navigation itself only after the user confirms.
        /// </summary>
        private bool OnBack()
        {
            if (!isAnySettingChanged)
            {
                return true;
            }
            var title = LocalizationKeyExtension.Get("shop/common/back/title");
            var description = LocalizationKeyExtension.Get("shop/common/back/description");
            HopeDialogHelper.ShowConfirmation(title, description,
                (isOk) =>
                {
                    if (isOk)
                    {
                        DialogManager.Instance.Back();
                    }
                });
            return false;
        }

        /// <summary>
        /// Toggle groups raise an event for the toggle turned off as well, so only the one turned
        /// on acts. The face preset list is filtered to the chosen gender before the avatar is
        /// redrawn.
        /// </summary>
        private void OnMaleToggleChanged(bool isOn)
        {
            if (isOn)
            {
                avatarData.GenderAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID("ch_gender_m").PresetAssetName;
                UpdateFaceHolder(true);
                UpdateAvatar();
                RefreshOKButton();
            }
        }

        private void UpdateFaceHolder(bool isMale)
        {
            facePresetHolder.SetGenderFilter(isMale);
        }

        private void OnFemaleToggleChanged(bool isOn)
        {
            if (isOn)
            {
                avatarData.GenderAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID("ch_gender_f").PresetAssetName;
                UpdateFaceHolder(false);
                UpdateAvatar();
                RefreshOKButton();
            }
        }

        /// <summary>
        /// The four holder handlers share one pattern: resolve the chosen PresetID to its asset
        /// name, store it in avatarData, re-render, then recompute the buttons.
        /// </summary>
        private void OnFacePresetChanged(GameDataCharacterCustomization facePresetData)
        {
            avatarData.FacePresetAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(facePresetData.PresetID).PresetAssetName;
            UpdateAvatar();
            RefreshOKButton();
        }

        private void OnEyeColorChanged(GameDataCharacterCustomization eyeColorData)
        {
            avatarData.EyeColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(eyeColorData.PresetID).PresetAssetName;
            UpdateAvatar();
            RefreshOKButton();
        }

        private void OnHairColorChanged(GameDataCharacterCustomization hairColorData)
        {
            avatarData.HairColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(hairColorData.PresetID).PresetAssetName;
            UpdateAvatar();
            RefreshOKButton();
        }

        private void OnSkinColorChanged(GameDataCharacterCustomization skinColorData)
        {
            avatarData.SkinColorAsset = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterCustomizationByID(skinColorData.PresetID).PresetAssetName;
            UpdateAvatar();
            RefreshOKButton();
        }

        /// <summary>
        /// Acts only in paid-change mode with pending changes; the button is also hidden in every
        /// other case.
        /// </summary>
        private void OnOkButtonClicked()
        {
            if (isAnySettingChanged)
            {
                ShowChangeConfirmation();
            }
        }

        /// <summary>
        /// Free path used on first creation: after confirmation the create button is disabled to
        /// prevent a second submit, and the request is sent without a charge.
        /// </summary>
        private void OnFreeCreateButtonClikced()
        {
            var title = LocalizationKeyExtension.Get("shop/character-shop-panel/confirm-create/title");
            var description = LocalizationKeyExtension.Get("shop/character-shop-panel/confirm-create/description");
            HopeDialogHelper.ShowConfirmation(title, description,
                (isOk) =>
                {
                    if (isOk)
                    {
                        createFreeButton.interactable = false;
                        SendChangeRequest(true);
                    }
                });
        }

        /// <summary>
        /// Checks the tailor price against the player's hard currency before asking for
        /// confirmation. The confirmation shows the price, and a short balance opens the
        /// not-enough-currency popup instead. The OK button is disabled before the request so it
        /// cannot be sent twice.
        /// </summary>
        private void ShowChangeConfirmation()
        {
            var price = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TailorShopPrice;
            if (PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(price, CurrencyID.HardCurrency))
            {
                var title = LocalizationKeyExtension.Get("shop/character-shop-panel/confirm-change/title");
                var description = LocalizationKeyExtension.Get("shop/character-shop-panel/confirm-change/description");
                var modalDialog = HopeDialogHelper.ShowConfirmation(title, description,
                (isOk) =>
                {
                    if (isOk)
                    {
                        okButton.SetInteractable(false);
                        SendChangeRequest(false);
                    }
                });
                modalDialog.SetShowCurrency(price, CurrencyID.HardCurrency);
            }
            else
            {
                shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.CustomizeCharacter, null, price, CurrencyID.HardCurrency);
            }
        }

        /// <summary>
        /// Request fields come from the UI state: the gender ID from the male toggle and the preset
        /// IDs from each holder's CurrentData. The name is taken as it currently stands in the
        /// input.
        /// </summary>
        private void SendChangeRequest(bool isFree)
        {
            var changeAppearanceParams = new ChangeAppearanceRequest.Params
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                Name = nameInput.text,
                Gender = maleToggle.isOn ? "ch_gender_m" : "ch_gender_f",
                FacePreset = facePresetHolder.CurrentData.PresetID,
                EyeColor = eyeColorHolder.CurrentData.PresetID,
                HairColor = hairColorHolder.CurrentData.PresetID,
                SkinColor = skinColorHolder.CurrentData.PresetID
            };

            LoadingOverlay.ShowLoading();
            BackendService.Instance.SendRequest(new ChangeAppearanceRequest(changeAppearanceParams, (response) =>
            {
                // On success the current selection becomes the new baseline and the server's user
                // data replaces the local copy. Listeners are then notified, and the spend sound
                // plays only for paid changes.
                LoadingOverlay.LoadingFinish();
                if (response.IsSuccess)
                {
                    compareAvatarData = avatarData;
                    var result = ((ResponseSuccess)response).ModelData as ChangeAppearanceResult;
                    PlayerManagement.CurrentPlayer.Data.User = result.User;
                    PlayerManagement.CurrentPlayer.Data.RaiseUserDataChanged();
                    RefreshOKButton();
                    if (savedCharacterSetting != null)
                    {
                        savedCharacterSetting();
                    }
                    HopeAnalytics.Instance.Shop.LogCharacterCustomized(changeAppearanceParams.FacePreset, changeAppearanceParams.HairColor, changeAppearanceParams.EyeColor, changeAppearanceParams.SkinColor, changeAppearanceParams.Gender);
                    if (!isFree)
                    {
                        PlaySpendCurrencySound(CurrencyID.HardCurrency);
                    }
                }
                else
                {
                    var title = LocalizationKeyExtension.Get("shop/character-shop-panel/error/title");
                    var description = LocalizationKeyExtension.Get("shop/character-shop-panel/error/description");
                    // The error description is a format string that receives the response status
                    // code.
                    HopeDialogHelper.ShowMessage(title, string.Format(description, ((ResponseError)response).StatusCode), null);
                }
            }));
        }

        /// <summary>
        /// Validation and end-edit listeners are attached only for the duration of one edit
        /// session; OnNameEndEdit detaches them again.
        /// </summary>
        private void OnEditNameClicked()
        {
            nameBeforeEdit = nameInput.text;
            nameInput.onEndEdit.AddListener(OnNameEndEdit);
            nameInput.onValidateInput += OnNameValidate;
            nameInput.interactable = true;
            nameInput.Select();
            nameInput.ActivateInputField();
        }

        private void OnNameEndEdit(string name)
        {
            nameInput.onEndEdit.RemoveListener(OnNameEndEdit);
            nameInput.onValidateInput -= OnNameValidate;

            // The name is accepted only when the save pattern matches the whole string, not just a
            // substring, and it contains no bad word. For example, if the match covers only part
            // of the name, the match value differs from the name and the name is rejected.
            var match = System.Text.RegularExpressions.Regex.Match(name, characterNameConfig.NameMatchSavePattern);
            var success = match.Success && match.Value == name;

            if (!success || BadWordFilter.Instance.HasBadWord(name))
            {
                // The message is formatted with the configured minimum and maximum name lengths.
                var message = string.Format(LocalizationKeyExtension.Get("shop/character-shop-panel/invalid-name/message"), characterNameConfig.MinimumNameLength, characterNameConfig.MaximumNameLength);
                HopeDialogHelper.ShowMessage(LocalizationKeyExtension.Get("shop/character-shop-panel/invalid-name/title"), message, null);
                nameInput.text = nameBeforeEdit;
            }
            else
            {
                RefreshOKButton();
            }
        }

        /// <summary>
        /// Per-keystroke filter: the character is tried at its insertion point, and the resulting
        /// text must fully match the keyboard pattern. Returning '\0' makes the Unity InputField
        /// drop the character.
        /// </summary>
        private char OnNameValidate(string text, int charIndex, char addedChar)
        {
            var insertedText = text.Insert(charIndex, addedChar.ToString());

            var match = System.Text.RegularExpressions.Regex.Match(insertedText, characterNameConfig.NameMatchKeyboardPattern);
            if (match.Success && match.Value == insertedText)
            {
                return addedChar;
            }
            else
            {
                return '\0';
            }
        }

        /// <summary>
        /// Compares asset names, not toggle history, so switching gender away and back to the saved
        /// value counts as unchanged. The name is compared with the profile, not with the baseline.
        /// </summary>
        private bool IsSettingChanged()
        {
            return (avatarData.GenderAsset != compareAvatarData.GenderAsset) ||
                (avatarData.FacePresetAsset != compareAvatarData.FacePresetAsset) ||
                (avatarData.EyeColorAsset != compareAvatarData.EyeColorAsset) ||
                (avatarData.HairColorAsset != compareAvatarData.HairColorAsset) ||
                (avatarData.SkinColorAsset != compareAvatarData.SkinColorAsset) ||
                (PlayerManagement.CurrentPlayer.Profile.Name != nameInput.text);
        }

        /// <summary>
        /// In paid mode the flag reflects real differences from the baseline, and the price label
        /// is refreshed. In first-create mode any non-empty name counts as ready.
        /// </summary>
        private void RefreshOKButton()
        {
            if (!isFirstCreate)
            {
                isAnySettingChanged = IsSettingChanged();
                okButton.SetPrice((long)GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TailorShopPrice,
                    CurrencyID.HardCurrency);
            }
            else
            {
                isAnySettingChanged = !string.IsNullOrEmpty(nameInput.text);
            }

            // Exactly one of the four buttons is active for each combination: created and changed
            // shows the buy button, created and unchanged shows disableButton, first create with a
            // name shows the free button, and first create without a name shows
            // createFreeDisableButton.
            var buyButtonActive = !isFirstCreate && isAnySettingChanged;
            okButton.SetInteractable(buyButtonActive);
            okButton.gameObject.SetActive(buyButtonActive);

            disableButton.SetActive(!isFirstCreate && !isAnySettingChanged);

            var createButtonActive = isFirstCreate && isAnySettingChanged;
            createFreeButton.interactable = createButtonActive;
            createFreeButton.gameObject.SetActive(createButtonActive);
            createFreeDisableButton.SetActive(isFirstCreate && !isAnySettingChanged);
        }
        #endregion
    }
}
