/*
 * Displays one piece of equipment in a dialog: its name, rarity, main stat, perks, story text, a
 * stat comparison against a preset, and an avatar wearing it. It has two modes. SetEquipmentInfo
 * binds an owned PlayerEquipment and shows the equip, enhance, sell and lock buttons.
 * SetShopPreviewEquipmentInfo and SetPreviewEquipmentInfo bind only game data, set
 * isCommonPreview, and hide those buttons. RefreshDisplay does nothing until OnCreated sets
 * isCreated, so setup done before creation is drawn at that point; it runs again on activation and
 * on preset updates. Inventory and per-item change events rebind the dialog to a fresh copy of the
 * item, or close it when the item is gone.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Utilities.Performance;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private ComparisonStatsPanel statsPanel;
        [SerializeField]
        [NotNull]
        private EquipmentInfoLockButton lockButton;
        [SerializeField]
        [NotNull]
        private Text equipmentNameText;
        [SerializeField]
        [NotNull]
        private Text equipmentRequirementText;
        [SerializeField]
        [NotNull]
        private EquipmentInfoEquipButton equipButton;
        [SerializeField]
        [NotNull]
        private GameObject equipButtonDisabled;
        [SerializeField]
        [NotNull]
        private EquipmentInfoSellButton sellButton;
        [SerializeField]
        [NotNull]
        private EquipmentInfoSellButton sellButtonDisabled;
        [SerializeField]
        [NotNull]
        private EquipmentInfoEnhanceButton enhanceButton;
        [SerializeField]
        [NotNull]
        private EquipmentInfoPerkPanel perksPanel;
        [SerializeField]
        [NotNull]
        private GameObject enhanceButtonDisabled;
        [SerializeField]
        [NotNull]
        private GameObject bottomBar;
        [SerializeField]
        [NotNull]
        private Text rarityText;
        [SerializeField]
        [NotNull]
        private Text statNameText;
        [SerializeField]
        [NotNull]
        private Text statValueText;
        [SerializeField]
        [NotNull]
        private ShopBuyButton buyButton;
        [SerializeField]
        [NotNull]
        private Text soldOutText;
        [SerializeField]
        [NotNull]
        private HopeButton storyShowButton;
        [SerializeField]
        [NotNull]
        private HopeButton storyHideButton;
        [SerializeField]
        [NotNull]
        private GameObject story;
        [SerializeField]
        [NotNull]
        private Text storyDescription;
        [SerializeField]
        [NotNull]
        private InventoryAvatarRenderer avatarRenderer;
        [SerializeField]
        [NotNull]
        private FPSCollector fpsCollector;
        [SerializeField]
        private PrefabPlaceholder equipmentPrefabPlaceholder;
        [SerializeField]
        [NotNull]
        private InventoryPresetInfoPanel presetInfoPanel;

        /// <summary>
        /// Created from equipmentPrefabPlaceholder in Awake, so every setup method that touches it
        /// must run after Awake.
        /// </summary>
        private EquipmentHolder equipmentHolder;
        private Dictionary<EquipmentStatType, EquipmentStatHolder> statTypeToEquipmentStatHolder;
        /// <summary>
        /// Null in both preview modes, so code that reads it checks isCommonPreview or null first.
        /// </summary>
        private PlayerEquipment equipment;
        /// <summary>
        /// Set in every mode, and read by RefreshDisplay, SetupAvatar, UpdateStat and the analytics
        /// call in OnClosed, so all of them need a setup call to have run.
        /// </summary>
        private UserAuthentication.GameDataEquipment gameDataEquipment;
        /// <summary>
        /// Gate for RefreshDisplay, set once in OnCreated.
        /// </summary>
        private bool isCreated;
        /// <summary>
        /// Set to true only by the two preview setups and never reset here; it suppresses equipment
        /// events, owned-item buttons and per-item comparison.
        /// </summary>
        private bool isCommonPreview;
        /// <summary>
        /// Preset whose equipment dresses the avatar and forms the comparison baseline; it is not
        /// necessarily the active preset.
        /// </summary>
        private int presetID;
        /// <summary>
        /// The current avatar instance, replaced on each SetupAvatar and destroyed by ClearAvatar.
        /// </summary>
        private Avatar.AvatarController avatar;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// The player-wide subscriptions made here are removed in OnDestroy. Clicking the equip
        /// button also closes the dialog, while the button's own OnClicked does the equipping.
        /// </summary>
        private void Awake()
        {
            equipmentHolder = equipmentPrefabPlaceholder.Instantiate<EquipmentHolder>();
            storyShowButton.ButtonClicked += ShowStory;
            storyHideButton.ButtonClicked += HideStory;

            CurrentPlayer.Data.EquipmentsChanged += OnEquipmentsChanged;
            CurrentPlayer.EquipmentManager.PresetUpdated += OnPresetUpdated;
            equipButton.ButtonClicked += Close;
        }

        /// <summary>
        /// Drops the per-item handler first. The player-wide handlers are removed only when
        /// PlayerManager.HasInstance is true, so teardown does not reach CurrentPlayer once the
        /// manager is gone.
        /// </summary>
        private void OnDestroy()
        {
            UnregisterEquipment();

            if (PlayerManager.HasInstance)
            {
                CurrentPlayer.Data.EquipmentsChanged -= OnEquipmentsChanged;
                CurrentPlayer.EquipmentManager.PresetUpdated -= OnPresetUpdated;
            }
        }

        /// <summary>
        /// Detaches from the previously bound item so that rebinding never leaves more than one
        /// Updated subscription on it.
        /// </summary>
        private void UnregisterEquipment()
        {
            if (equipment != null)
            {
                equipment.Updated -= OnEquipmentsChanged;
            }
        }

        /// <summary>
        /// Also reached from OnEquipmentsChanged with a refreshed instance of the same item. That
        /// is why the old handler is removed before the new one is attached.
        /// </summary>
        public void SetEquipmentInfo(PlayerEquipment equipment, int presetID)
        {
            UnregisterEquipment();

            this.equipment = equipment;
            equipment.Updated += OnEquipmentsChanged;
            this.presetID = presetID;

            PresetInfo presetInfo = CurrentPlayer.PresetManager.GetPresetInfo(presetID);
            presetInfoPanel.SetupEquipmentInventoryPresetInfo(presetInfo);

            buyButton.gameObject.SetActive(false);
            soldOutText.gameObject.SetActive(false);
            // Looks up the game data from the owned item, so RefreshDisplay, SetupAvatar and
            // UpdateStat read the same fields in every mode.
            gameDataEquipment = GameAuthentication.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(equipment);
            UpdateEquipButton();
            // Enhanced items show the disabled placeholder in place of the enhance button, and
            // never both.
            enhanceButtonDisabled.SetActive(equipment.IsEnhanced);
            enhanceButton.gameObject.SetActive(!equipment.IsEnhanced);
            enhanceButton.SetEquipment(equipment);

            SetEquipmentStat(equipment);

            statsPanel.Init(CurrentPlayer.Data.User.Level);
            // Hides the equipped, comparison and new markers on the item holder, since the dialog
            // itself covers that information.
            equipmentHolder.IsShowEquippedIcon = false;
            equipmentHolder.IsShowComparisonLabel = false;
            equipmentHolder.IsShowNewEquipmentIcon = false;
            equipmentHolder.SetPlayerEquipment(equipment);

            // Does nothing before OnCreated; in that case the first draw happens in OnCreated.
            RefreshDisplay();

        }

        /// <summary>
        /// isBuyButtonActive chooses between the buy button and the sold-out text, so exactly one
        /// of them is visible. The price and currency only label the button; the purchase itself is
        /// left to buyButtonCallback.
        /// </summary>
        public void SetShopPreviewEquipmentInfo(UserAuthentication.GameDataEquipment gameDataEquipment, int presetID, int playerLevel, long price, 
            UserAuthentication.CurrencyID currencyID, bool isBuyButtonActive, System.Action buyButtonCallback)
        {
            isCommonPreview = true;
            this.gameDataEquipment = gameDataEquipment;
            this.presetID = presetID;

            buyButton.ButtonClicked += buyButtonCallback;

            buyButton.SetPrice(price, currencyID);
            buyButton.gameObject.SetActive(isBuyButtonActive);
            soldOutText.gameObject.SetActive(!isBuyButtonActive);

            equipButton.gameObject.SetActive(false);
            equipButtonDisabled.SetActive(false);
            enhanceButton.gameObject.SetActive(false);
            enhanceButtonDisabled.SetActive(false);
            presetInfoPanel.gameObject.SetActive(false);

            SetEquipmentDetails(playerLevel);
        }

        /// <summary>
        /// Same as the shop preview, except that both the buy button and the sold-out text are
        /// hidden.
        /// </summary>
        public void SetPreviewEquipmentInfo(UserAuthentication.GameDataEquipment gameDataEquipment, int presetID, int playerLevel)
        {
            isCommonPreview = true;
            this.gameDataEquipment = gameDataEquipment;
            this.presetID = presetID;
            
            buyButton.gameObject.SetActive(false);
            soldOutText.gameObject.SetActive(false);

            equipButton.gameObject.SetActive(false);
            equipButtonDisabled.SetActive(false);
            enhanceButton.gameObject.SetActive(false);
            enhanceButtonDisabled.SetActive(false);
            presetInfoPanel.gameObject.SetActive(false);

            SetEquipmentDetails(playerLevel);
        }

        public EquipmentInfoEquipButton GetEquipButton()
        {
            return equipButton;
        }

        public PlayerEquipment GetPlayerEquipment()
        {
            return equipment;
        }

        public void SetShowBottomBar(bool isShow)
        {
            bottomBar.SetActive(isShow);
        }

        /// <summary>
        /// Shows a stat range instead of a single value. The range comes from the level-and-rarity
        /// table at the given player level: weapons use the attack min and max, and every other
        /// slot uses the armor min and max. For example, a weapon row with AttackValueMin 10 and
        /// AttackValueMax 15 gives those two numbers to the localized "stats-range" format.
        /// </summary>
        private void SetEquipmentDetails(int playerLevel)
        {
            var gameDataEquipmentLevel = GameAuthentication.Instance.GameData.GetEquipmentLevelByLevelAndRarity(gameDataEquipment.Rarity, playerLevel);
            var isWeapon = gameDataEquipment.SlotID == UserAuthentication.EquipmentSlotType.Weapon;
            var minValue = isWeapon ? gameDataEquipmentLevel.AttackValueMin : gameDataEquipmentLevel.ArmorValueMin;
            var maxValue = isWeapon ? gameDataEquipmentLevel.AttackValueMax : gameDataEquipmentLevel.ArmorValueMax;
            perksPanel.Init(GameAuthentication.Instance.GameData.GetAllGameDataEquipmentPerks(gameDataEquipment));

            statNameText.text = gameDataEquipment.GetStatName();
            statValueText.text = string.Format("equipment-info/stats-range".Get(), minValue, maxValue);
            rarityText.text = gameDataEquipment.Rarity.GetNameWithColor().ToUpper();

            statsPanel.Init(playerLevel);
            equipmentHolder.SetDataEquipment(gameDataEquipment);
            RefreshDisplay();
        }

        /// <summary>
        /// Called from OnInactive, handing the bound item to the equipment manager's dirty-lock
        /// save.
        /// </summary>
        private void SaveLockStateIfDirty()
        {
            CurrentPlayer.EquipmentManager.SaveLockStateIfDirty(equipment);
        }

        /// <summary>
        /// The owned variant shows the stat computed by PlayerStatsCalculator for this exact item
        /// rather than a range. Perk descriptions are resolved against the item by passing it to
        /// perksPanel.
        /// </summary>
        private void SetEquipmentStat(PlayerEquipment playerEquipment)
        {
            statNameText.text = playerEquipment.GetGameData().GetStatName();
            statValueText.text = PlayerStatsCalculator.GetEquipmentStat(playerEquipment).ToString();
            rarityText.text = playerEquipment.GetItemRarity().GetNameWithColor().ToUpper();
            perksPanel.Init(GameAuthentication.Instance.GameData.GetAllGameDataEquipmentPerks(playerEquipment.GetGameData()), playerEquipment);
        }

        /// <summary>
        /// isCreated is set before RefreshDisplay so that setup done before creation is drawn now.
        /// The FPS counter started here is stopped and logged in OnClosed.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
            isCreated = true;
            RefreshDisplay();

            fpsCollector.StartCounter(0.5f);
        }

        /// <summary>
        /// The equip button depends on whether the active preset already holds the item, so it is
        /// recomputed here. In preview there is no item to check.
        /// </summary>
        private void OnPresetUpdated(EquipmentPreset equipmentPreset)
        {
            RefreshDisplay();
            if (!isCommonPreview)
            {
                UpdateEquipButton();
            }
        }

        /// <summary>
        /// Previews have no owned item, so they ignore inventory changes. Otherwise the item is
        /// fetched again by EquipmentDbId: if found, the dialog is rebound to it, and if it is no
        /// longer in the inventory the dialog closes.
        /// </summary>
        private void OnEquipmentsChanged()
        {
            if (isCommonPreview)
            {
                return;
            }

            PlayerEquipment updatedPlayerEquipment = CurrentPlayer.EquipmentManager.Inventory.GetEquipmentById(equipment.EquipmentDbId);

            if (updatedPlayerEquipment != null)
            {
                SetEquipmentInfo(updatedPlayerEquipment, presetID);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Rebuilds every part that depends on preset or item state, including the avatar.
        /// </summary>
        private void RefreshDisplay()
        {
            if (isCreated)
            {
                equipmentNameText.text = $"<color={gameDataEquipment.Rarity.GetColorCode()}>{gameDataEquipment.EquipmentName.ToUpper()}</color>";
                storyDescription.text = gameDataEquipment.EquipmentDescription;
                // Previews show the profile level as the requirement, and owned items show their
                // own level.
                equipmentRequirementText.text = isCommonPreview ? CurrentPlayer.Profile.Level.ToString() : equipment.Level.ToString();
                UpdateStat();
                UpdateSellAndLockButton();
                avatarRenderer.Init();
                SetupAvatar();
                equipmentHolder.RefreshUI();
            }
        }

        /// <summary>
        /// Dresses the avatar in the preset's items, putting the shown item in place of the one in
        /// its slot. For example, a preset holding weapon A and armor B, while weapon C is shown,
        /// gives C and B. If the preset has nothing in that slot, the shown item is not added.
        /// </summary>
        private void SetupAvatar()
        {
            ClearAvatar();

            EquipmentPreset preset = CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID);
            PlayerEquipment[] equippedPlayerEquipments = preset.GetPlayerEquipments().ToArray();
            UserAuthentication.GameDataEquipment[] gameDataEquipments = new UserAuthentication.GameDataEquipment[equippedPlayerEquipments.Length];

            for (int i = 0; i < equippedPlayerEquipments.Length; i++)
            {
                var gameDataEquipment = equippedPlayerEquipments[i].GetGameData();
                gameDataEquipments[i] = gameDataEquipment.Slot == this.gameDataEquipment.Slot ? this.gameDataEquipment : gameDataEquipment;
            }

            avatar = Avatar.AvatarManager.Instance.Create(CurrentPlayer.Profile.Gender, gameDataEquipments, Avatar.AvatarOptions.Default);
            avatarRenderer.SetAvatar(avatar);
            avatarRenderer.AddTargetModel(avatar.gameObject);
            avatarRenderer.SetAvatarPosition();
        }

        /// <summary>
        /// Removes the model from the renderer before destroying it, so the renderer keeps no
        /// destroyed target.
        /// </summary>
        private void ClearAvatar()
        {
            if (avatar != null)
            {
                avatarRenderer.RemoveTargetModel(avatar.gameObject);
                Destroy(avatar.gameObject);
            }
        }

        /// <summary>
        /// The stats panel receives the preset as it is, then a comparison list with the shown
        /// item's slot removed. An owned item is put back into that slot for the comparison. A
        /// preview has no item to add, so its stats are built from the maximum value of the level
        /// table at the profile level: a weapon puts AttackValueMax in the second PlayerStats
        /// argument, and armor puts ArmorValueMax in the third.
        /// </summary>
        private void UpdateStat()
        {
            EquipmentPreset preset = CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID);
            List<PlayerEquipment> presetEquipments = preset.GetPlayerEquipments().ToList();
            statsPanel.SetEquipments(presetEquipments);

            var slotType = gameDataEquipment.SlotID;
            presetEquipments.RemoveAll(e => e.GetSlotType() == slotType);
            if (equipment != null)
            {
                presetEquipments.Add(equipment);
            }
            
            if (!isCommonPreview)
            {
                statsPanel.SetComparingEquipments(presetEquipments);
            }
            else
            {
                PlayerStats calculatedStats;
                int playerLevel = CurrentPlayer.Profile.Level;
                UserAuthentication.GameDataEquipmentLevel gameDataEquipmentLevel = GameAuthentication.Instance.GameData.GetEquipmentLevelByLevelAndRarity(gameDataEquipment.Rarity, playerLevel);
                if (gameDataEquipment.SlotID == UserAuthentication.EquipmentSlotType.Weapon)
                {
                    calculatedStats = new PlayerStats(0, gameDataEquipmentLevel.AttackValueMax, 0);
                }
                else
                {
                    calculatedStats = new PlayerStats(0, 0, gameDataEquipmentLevel.ArmorValueMax);
                }
                statsPanel.SetShopPreviewComparingEquipments(presetEquipments, calculatedStats, gameDataEquipment.SlotID);
            }
        }

        /// <summary>
        /// In preview both sell variants and the lock button are hidden. For owned items exactly
        /// one sell variant is visible, and both receive canSell so each click takes the matching
        /// branch.
        /// </summary>
        private void UpdateSellAndLockButton()
        {
            var canSell = !isCommonPreview && CurrentPlayer.EquipmentManager.CanDestroyed(equipment);
            sellButton.gameObject.SetActive(canSell);
            sellButtonDisabled.gameObject.SetActive(!canSell && !isCommonPreview);
            lockButton.gameObject.SetActive(!isCommonPreview);


            if (!isCommonPreview)
            {
                sellButton.SetEquipment(equipment, canSell);
                sellButtonDisabled.SetEquipment(equipment, canSell);
                lockButton.SetEquipment(equipment);
            }
        }

        /// <summary>
        /// The two conditions are exact opposites, so exactly one equip variant shows. For example,
        /// an item of level 12 with profile level 10 shows the disabled one, as does any item
        /// already in the active preset. This method reads equipment, so it is only called for
        /// owned items.
        /// </summary>
        private void UpdateEquipButton()
        {
            equipButtonDisabled.SetActive(equipment.Level > CurrentPlayer.Profile.Level 
                                          || CurrentPlayer.EquipmentManager.GetActivePreset().HasEquipment(equipment));
            equipButton.gameObject.SetActive(equipment.Level <= CurrentPlayer.Profile.Level
                && !CurrentPlayer.EquipmentManager.GetActivePreset().HasEquipment(equipment));

            if (!isCommonPreview)
            {
                equipButton.SetEquipment(equipment);
            }
        }

        private void ShowStory()
        {
            story.SetActive(true);
        } 

        private void HideStory()
        {
            story.SetActive(false);
        }

        /// <summary>
        /// The story panel is reset to hidden on every activation. RefreshDisplay rebuilds the
        /// avatar that OnInactive destroyed.
        /// </summary>
        protected override void OnActive()
        {
            base.OnActive();
            HideStory();
            avatarRenderer.SetRender(true);
            RefreshDisplay();
        }

        /// <summary>
        /// Destroys the avatar and stops rendering while the dialog is hidden, and saves any
        /// pending lock change.
        /// </summary>
        protected override void OnInactive()
        {
            base.OnInactive();
            ClearAvatar();
            SaveLockStateIfDirty();
            avatarRenderer.SetRender(false);
        }

        /// <summary>
        /// The counter is stopped before the collector is passed to the analytics log, together
        /// with the shown item and the preset.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();
            ClearAvatar();
            var preset = CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID);
            fpsCollector.StopCounter();
            MonoSingleton<Analytics.HopeAnalytics>.Instance.Shop.LogEquipmentPreview(gameDataEquipment, preset, fpsCollector);
        }
    }
}
