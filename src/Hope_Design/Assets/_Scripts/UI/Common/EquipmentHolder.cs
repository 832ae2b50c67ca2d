/*
 * Displays one equipment entry: either a player-owned item set with SetPlayerEquipment or a plain
 * game-data item set with SetDataEquipment. Both restyle the frame by rarity and end in RefreshUI.
 * RefreshUI derives the equipped and new markers and the optional stat comparison from the current
 * player's active preset and inventory, then sets the icon and level text. The show flags take
 * effect only on the next RefreshUI, and a click is forwarded through EquipmentClicked with the
 * held item and slot.
 */
using System;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class EquipmentHolder : HopeButton
    {
        /// <summary>
        /// PerSlotType marks the holder as new when the inventory holds any new item of its slot,
        /// or of its weapon type for weapons. PerEquipment marks it only when its own player item
        /// is new.
        /// </summary>
        public enum NewIconType
        {
            PerSlotType,
            PerEquipment
        }

        [SerializeField]
        private Image equipmentImage;

        [SerializeField]
        private bool isLargeIcon;

        [SerializeField]
        private EquipmentSlotType slotType;

        [SerializeField]
        private GameObject newEquipmentIcon;

        [SerializeField]
        private bool isShowNewEquipmentIcon;

        [SerializeField]
        private GameObject equippedIcon;

        [SerializeField]
        private bool isShowEquippedIcon;

        [SerializeField]
        private bool isShowComparison;

        [SerializeField]
        private Text levelCaption;

        [SerializeField]
        private GameObject levelIcon;

        [SerializeField]
        private GameObject selectionBorder;

        [SerializeField]
        private GameObject lockedIcon;

        [SerializeField]
        private EquipmentHolderStyle style;

        [SerializeField]
        private RectTransform arrowDummyContainerLeft;

        [SerializeField]
        private RectTransform arrowDummyContainerRight;

        [SerializeField]
        private TaltaTix.Utilities.ImageGrayscaler grayscaler;

        [SerializeField]
        private EquipmentStatHolder statHolder;

        /// <summary>
        /// Filled by lookup from the player item in SetPlayerEquipment, or assigned directly in
        /// SetDataEquipment.
        /// </summary>
        private GameDataEquipment gameDataEquipment;

        public PlayerEquipment PlayerEquipment { get; private set; }

        /// <summary>
        /// Like the other show flags, a change here is applied only by the next RefreshUI.
        /// </summary>
        public bool IsShowEquippedIcon
        {
            get
            {
                return isShowEquippedIcon;
            }
            set
            {
                isShowEquippedIcon = value;
            }
        }

        public bool IsShowComparisonLabel
        {
            get
            {
                return isShowComparison;
            }
            set
            {
                isShowComparison = value;
            }
        }

        public bool IsShowNewEquipmentIcon
        {
            get
            {
                return isShowNewEquipmentIcon;
            }
            set
            {
                isShowNewEquipmentIcon = value;
            }
        }

        public bool IsSelected { get; private set; }

        /// <summary>
        /// Recomputed whenever SetPlayerEquipment runs; 0 when the holder is empty.
        /// </summary>
        public long EquipmentPower { get; private set; }

        public GameDataEquipment GameDataEquipment
        {
            get
            {
                return gameDataEquipment;
            }
        }

        public event Action<PlayerEquipment, EquipmentSlotType> EquipmentClicked;

        public void SetSelected(bool value)
        {
            IsSelected = value;
            if (selectionBorder != null)
            {
                selectionBorder.SetActive(IsSelected);
            }
        }

        public void ShowLockIcon(bool isShow)
        {
            if (lockedIcon != null)
            {
                lockedIcon.SetActive(isShow);
            }
        }

        public void SetLevelIcon(bool value)
        {
            if (levelIcon != null)
            {
                levelIcon.SetActive(value);
            }
        }

        public void SetSlotType(EquipmentSlotType type)
        {
            slotType = type;
        }

        /// <summary>
        /// A null item empties the holder and resets the frame to Common without VFX, but keeps the
        /// last slot type. Either way, selection is cleared and power is recomputed before the
        /// refresh.
        /// </summary>
        public void SetPlayerEquipment(PlayerEquipment equipment)
        {
            if (equipment != null)
            {
                PlayerEquipment = equipment;
                gameDataEquipment = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(equipment);
                style.SetRarity(equipment.GetItemRarity(), equipment.IsEnhanced);
                SetSlotType(equipment.GetSlotType());
            }
            else
            {
                PlayerEquipment = null;
                gameDataEquipment = null;
                style.SetRarity(Rarity.Common, false);
            }

            ShowLockIcon(equipment != null && equipment.IsLocked);

            SetSelected(false);
            UpdateEquipmentPowerAndEnhanceCost();
            RefreshUI();
        }

        public void SetEquipmentVFX(bool visible)
        {
            style.SetEquipmentVFX(visible);
        }

        /// <summary>
        /// Shows a game-data item with no player data, turning off every marker, the comparison and
        /// interaction. The equipment must not be null, as its rarity and slot are read directly.
        /// </summary>
        public void SetDataEquipment(GameDataEquipment equipment)
        {
            isShowNewEquipmentIcon = false;
            isShowEquippedIcon = false;
            isShowComparison = false;
            ShowLockIcon(false);
            SetSelected(false);
            SetLevelIcon(false);
            interactable = false;

            gameDataEquipment = equipment;

            style.SetRarity(equipment.Rarity, false);
            SetSlotType(equipment.SlotID);
            RefreshUI();
        }

        public void RefreshUI()
        {
            bool isEquiped = IsEquipped();

            equippedIcon.SetActive(isEquiped);

            // Reads the equipped icon that was just set, so an equipped item never also shows the
            // new marker.
            UpdateNewIcon(equippedIcon.activeSelf);

            if (!isShowComparison || isEquiped)
            {
                SetStatHolder(false);
            }
            else
            {
                ShowComparision();
            }

            // The sprite depends on the current player's gender and the large-icon setting. With
            // no data the image is cleared, and with no player item the level shows a dash.
            equipmentImage.sprite = gameDataEquipment != null ? gameDataEquipment.GetItemSprite(PlayerManagement.CurrentPlayer.Profile.IsMale(), isLargeIcon) : null;
            levelCaption.text = PlayerEquipment != null ? PlayerEquipment.Level.ToString() : "-";
        }

        public RectTransform GetArrowDummyContainerLeft()
        {
            return arrowDummyContainerLeft;
        }

        public RectTransform GetArrowDummyContainerRight()
        {
            return arrowDummyContainerRight;
        }

        /// <summary>
        /// True sets full grayscale (1) and false removes it (0). The active toggle below also runs
        /// OnDisable and OnEnable on this object and its children.
        /// </summary>
        public void SetGrayOut(bool value)
        {
            grayscaler.Init();
            float f = value ? 1.0f : 0;
            grayscaler.SetGrayscaleAmount(f);
            // Workaround for grayscale shader not refresh correctly
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            
        }

        public void SetNewIconType(NewIconType type)
        {
            newIconType = type;
        }

        /// <summary>
        /// Listeners receive PlayerEquipment, which is null when no player item has been set,
        /// together with the slot type.
        /// </summary>
        protected override void OnClicked()
        {
            if (EquipmentClicked == null)
            {
                return;
            }

            EquipmentClicked(PlayerEquipment, slotType);
        }

        /// <summary>
        /// Activating the stat holder first lets its Awake build its config lookup if it has not
        /// run yet. The item equipped in the same slot is the base and this item is the comparison,
        /// so an equipped 120 against this 100 shows Less with a difference of 20. This needs both
        /// an equipped item in the slot and a player item here.
        /// </summary>
        private void ShowComparision()
        {
            SetStatHolder(true);

            PlayerEquipment currentEquipment = PlayerManagement.CurrentPlayer.EquipmentManager.GetActivePreset().GetEquipmentBySlot(slotType);
            statHolder.SetStatType(gameDataEquipment.GetStatName());
            statHolder.SetStatValue(currentEquipment.Stats);
            statHolder.SetComparisonStatValue(PlayerEquipment.Stats);
        }

        private void SetStatHolder(bool isActive)
        {
            statHolder.gameObject.SetActive(isActive);
        }

        private void UpdateNewIcon(bool isEquiped)
        {
            newEquipmentIcon.SetActive(!isEquiped && IsNew());
        }

        /// <summary>
        /// Defaults to per-slot marking until SetNewIconType changes it.
        /// </summary>
        private NewIconType newIconType = NewIconType.PerSlotType;

        /// <summary>
        /// Always false when the new marker is switched off. Weapons are checked by weapon type and
        /// every other slot by slot type.
        /// </summary>
        private bool IsNew()
        {
            return isShowNewEquipmentIcon && (
                      (newIconType == NewIconType.PerSlotType && slotType != EquipmentSlotType.Weapon && HasNewEquipmentInSlotType()) ||
                      (newIconType == NewIconType.PerSlotType && slotType == EquipmentSlotType.Weapon && HasNewWeaponInSlotByWeaponType()) ||
                      (newIconType == NewIconType.PerEquipment && CurrentEquipmentIsNew()));
        }

        /// <summary>
        /// Matches by reference against the active preset's item for this slot, so a holder with no
        /// player item counts as equipped when that slot is also empty.
        /// </summary>
        private bool IsEquipped()
        {
            return isShowEquippedIcon && PlayerEquipment == PlayerManagement.CurrentPlayer.EquipmentManager.GetActivePreset().GetEquipmentBySlot(slotType);
        }

        private bool HasNewEquipmentInSlotType()
        {
            return PlayerManagement.CurrentPlayer.EquipmentManager.Inventory.HasNewEquipmentBySlotType(slotType);
        }

        /// <summary>
        /// Prefers the assigned game data and falls back to the player item's data. Non-weapon data
        /// casts to null, and in that case the method returns false.
        /// </summary>
        private bool HasNewWeaponInSlotByWeaponType()
        {
            GameDataEquipmentWeapon gdEquipment = null;
            if (gameDataEquipment != null)
            {
                gdEquipment = gameDataEquipment as GameDataEquipmentWeapon;
            }
            else if (PlayerEquipment != null)
            {
                gdEquipment = PlayerEquipment.GetGameData<GameDataEquipmentWeapon>();
            }
            Debug.Assert(gdEquipment != null, "Equipment data should not be null");
            return gdEquipment != null && PlayerManagement.CurrentPlayer.EquipmentManager.Inventory.HasNewEquipmentByWeaponType(gdEquipment.WeaponType);
        }

        private bool CurrentEquipmentIsNew()
        {
            return PlayerEquipment != null && PlayerEquipment.IsNew;
        }

        private void UpdateEquipmentPowerAndEnhanceCost()
        {
            if (PlayerEquipment == null)
            {
                EquipmentPower = 0;
                return;
            }

            GameDataEquipmentLevel gdPlayerEquipmentLevel = PlayerEquipment.GetEquipmentLevel();
            // Enhanced items take the level's enhanced power value instead of the base one.
            EquipmentPower = PlayerEquipment.IsEnhanced ? gdPlayerEquipmentLevel.EnhancedPowerGiven : gdPlayerEquipmentLevel.PowerGiven;
        }
    }
}
