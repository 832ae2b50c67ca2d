/*
 * Lets the player pick material equipment to feed into the target item, then sends the enhancement
 * request. Refresh lists same-slot inventory items that are in no preset as clickable holders.
 * Each click toggles a selection and trims surplus picks, and RefreshPowerAndCost then recomputes
 * the total power, the soft-currency cost and whether the enhance button is shown. Once the summed
 * power reaches the level's requirement, further picks are refused. On a successful reply, the
 * OnSuccess event carries the enhanced equipment and the reward loot boxes to the owning dialog.
 */
#pragma warning disable 1591

namespace TaltaTix.Hope.UI.Inventory
{
    using TaltaTix.Hope.Analytics;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Hope.Sound;
    using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

    public class EnhanceEquipmentDialogSelection : MonoBehaviour
    {
        // === INSPECTOR VARIABLES ===

        [SerializeField, NotNull]
        private EquipmentHolder equipmentHolderPrefab;

        [SerializeField, NotNull]
        private Transform equipmentEnhanceItemContents;

        [SerializeField, NotNull]
        private PrefabPlaceholder equipmentHolderPlaceholder;

        [SerializeField, NotNull]
        private HopeButton enhanceButton;
        [SerializeField, NotNull]
        private GameObject enhanceButtonDisabled;

        [SerializeField, NotNull]
        private EnhanceEquipmentDialogData targetEquipmentData;
        [SerializeField, NotNull]
        private GameObject emptyListAlert;

        // === PRIVATE MEMBER VARIABLES ===

        public event Action<PlayerEquipment, PlayerLootBox[]> OnSuccess;

        /// <summary>
        /// Holds every material holder created by Refresh; selectedEquipments only ever holds
        /// entries from this list.
        /// </summary>
        private List<EquipmentHolder> allShowEquipments = new List<EquipmentHolder>();
        private List<EquipmentHolder> selectedEquipments = new List<EquipmentHolder>();

        private PlayerEquipment targetEquipment;
        /// <summary>
        /// Level data for the target's rarity and level; it supplies the required power, the cost
        /// per material and the enhanced stat ranges.
        /// </summary>
        private GameDataEquipmentLevel targetEquipmentLevel;

        private long powerRequired;
        /// <summary>
        /// Total power of the selection as of the last RefreshPowerAndCost call, not a live value;
        /// SetItemSelected compares against this cached figure.
        /// </summary>
        private long powerCurrent;

        private long enhancementCost;

        /// <summary>
        /// Holder that displays the target equipment itself, created once from the placeholder.
        /// </summary>
        private EquipmentHolder equipmentHolder;

        // === MAIN METHODS ===

        private void Awake()
        {
            equipmentHolder = equipmentHolderPlaceholder.Instantiate<EquipmentHolder>();

            // The button starts hidden until a selection meets the power requirement.
            SetEnhanceButtonEnabled(false);

            enhanceButton.ButtonClicked += OnEnhanceButtonClicked;
        }

        private void Start()
        {
            this.enhanceButton.SetTargetSound(SoundIDs.Confirm);
        }

        public void Init(PlayerEquipment playerEquipment)
        {
            Refresh(playerEquipment);
        }

        public void Refresh(PlayerEquipment playerEquipment)
        {
            // Destroys the rows from a previous target and drops the old selection before
            // rebuilding.
            Clear();

            targetEquipment = playerEquipment;
            targetEquipmentLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                .GetEquipmentLevelByLevelAndRarity(
                    targetEquipment.GetGameData().Rarity, targetEquipment.Level);

            equipmentHolder.SetPlayerEquipment(playerEquipment);

            // Candidates are inventory items with the same slot type as the target.
            var allOtherEquipments = PlayerManagement.CurrentPlayer.EquipmentManager.Inventory.GetEquipmentBySlot(playerEquipment.GetSlotType());
            foreach (var item in allOtherEquipments)
            {
                // The target cannot feed itself, and items used in any preset are left out of the
                // list.
                if (item == targetEquipment
                    || PlayerManagement.CurrentPlayer.EquipmentManager.IsInAnyPreset(item))
                {
                    continue;
                }

                CreateEnhanceEquipmentItem(item);
            }

            // Weapons show the attack enhancement range; every other slot shows the armor range.
            if(playerEquipment.GetGameData().SlotID == EquipmentSlotType.Weapon)
            {
                targetEquipmentData.SetStat(
                playerEquipment.GetGameData().GetStatName(),
                playerEquipment.Stats,
                targetEquipmentLevel.EnhancedAttackValueMin,
                targetEquipmentLevel.EnhancedAttackValueMax);
            }
            else
            {
                targetEquipmentData.SetStat(
                playerEquipment.GetGameData().GetStatName(),
                playerEquipment.Stats,
                targetEquipmentLevel.EnhancedArmorValueMin,
                targetEquipmentLevel.EnhancedArmorValueMax);
            }

            // The empty-list alert appears when no candidate survived the filter.
            emptyListAlert.SetActive(allShowEquipments.Count <= 0);

            RefreshPowerAndCost();
        }

        private void Clear()
        {
            for (int i = 0; i < allShowEquipments.Count; i++)
            {
                Destroy(allShowEquipments[i].gameObject);
            }

            allShowEquipments = new List<EquipmentHolder>();
            selectedEquipments = new List<EquipmentHolder>();
        }

        // === PRIVATE METHODS ===

        private void CreateEnhanceEquipmentItem(PlayerEquipment playerEquipment)
        {
            // Creates a new holder per candidate and parents it without keeping its world
            // position, so the content layout places it.
            EquipmentHolder _equipmentHolder = Instantiate(equipmentHolderPrefab);
            _equipmentHolder.SetPlayerEquipment(playerEquipment);
            _equipmentHolder.gameObject.transform.SetParent(equipmentEnhanceItemContents, false);
            // The lambda captures this holder, so the click handler knows which row was toggled.
            _equipmentHolder.EquipmentClicked +=
                (PlayerEquipment equipment, EquipmentSlotType slotType)
                => OnEquipmentClicked(_equipmentHolder, equipment, slotType);

            // Holders the equipment manager will not allow to be destroyed stay visible but are
            // not interactable.
            var isNotEquipped = PlayerManagement.CurrentPlayer.EquipmentManager.CanDestroyed(playerEquipment);

            _equipmentHolder.interactable = isNotEquipped;

            _equipmentHolder.SetTargetSound(SoundIDs.EnhanceSelect);

            allShowEquipments.Add(_equipmentHolder);
        }

        private void OnEquipmentClicked(EquipmentHolder equipmentHolder, PlayerEquipment playerEquipment, EquipmentSlotType slotType)
        {
            bool selected = !equipmentHolder.IsSelected;
            SetItemSelected(equipmentHolder, selected);

            // Trimming runs only after a select click, so deselecting never triggers the surplus
            // message.
            if (selected)
            {
                var unselected = UnselectSurplusItem(equipmentHolder);
                if(unselected)
                {
                    string _title = "equipment-enhance/surplus-unselected/title".Get();
                    string _message = "equipment-enhance/surplus-unselected/message".Get();

                    HopeDialogHelper.ShowMessage(_title, _message);
                }
            }

            RefreshPowerAndCost();
        }

        private void SetItemSelected(EquipmentHolder item, bool selected)
        {
            // Refuses a new selection once the cached power already meets the requirement, so
            // materials cannot keep piling on; deselection always goes through.
            if (selected && powerCurrent >= powerRequired)
            {
                return;
            }

            item.SetSelected(selected);

            // The Contains checks keep the list free of duplicates and turn removal of an unlisted
            // item into a no-op.
            if (selected && !selectedEquipments.Contains(item))
            {
                selectedEquipments.Add(item);
            }

            if (!selected && selectedEquipments.Contains(item))
            {
                selectedEquipments.Remove(item);
            }
        }

        /// <summary>
        /// Drops earlier picks that are no longer needed after lastSelectedItem pushed the total
        /// over the requirement, and reports whether any were dropped. The new pick is excluded, so
        /// it is never the one removed. Example: required 100, picks 60 and 30 (90), then 50 makes
        /// 140 with a surplus of 40. From [60, 30], the first power within 40 is 30, which leaves
        /// 110 and a surplus of 10. Since 60 exceeds 10, the loop stops with 60 and 50 selected and
        /// returns true.
        /// </summary>
        private bool UnselectSurplusItem(EquipmentHolder lastSelectedItem)
        {
            var currentTotalPower = GetCurrentTotalPower();
            if(currentTotalPower <= powerRequired)
            {
                return false;
            }

            bool unselected = false;
            var descSortedItems = selectedEquipments.OrderByDescending(e => e.EquipmentPower).ToList();
            descSortedItems.Remove(lastSelectedItem);

            var length = descSortedItems.Count;
            for(int i = 0; i < length; i ++)
            {
                if (currentTotalPower <= powerRequired)
                {
                    break;
                }

                var biggestSurplus = GetBigestSurplus(currentTotalPower - powerRequired, descSortedItems);
                if (biggestSurplus != null)
                {
                    descSortedItems.Remove(biggestSurplus);
                    currentTotalPower -= biggestSurplus.EquipmentPower;

                    // Deselecting here also removes the holder from selectedEquipments, but
                    // descSortedItems is a separate list, so the loop's own bookkeeping is
                    // unaffected.
                    SetItemSelected(biggestSurplus, false);

                    unselected = true;
                }
                else
                {
                    break;
                }
            }
            return unselected;
        }

        /// <summary>
        /// Returns the largest item whose power fits inside the surplus, because the list is sorted
        /// descending and the first match wins; removing it keeps the total at or above the
        /// requirement. Returns null when there is no surplus or no item fits.
        /// </summary>
        private EquipmentHolder GetBigestSurplus(long currentSurplus, List<EquipmentHolder> descSortedItems)
        {
            if (currentSurplus <= 0)
            {
                return null;
            }

            EquipmentHolder enoughSurplus = null;
            for (int i = 0; i < descSortedItems.Count; i++)
            {
                var item = descSortedItems[i];
                if (item.EquipmentPower <= currentSurplus)
                {
                    enoughSurplus = item;
                    break;
                }
            }

            return enoughSurplus;
        }

        private void RefreshPowerAndCost()
        {
            powerRequired = targetEquipmentLevel.PowerRequired;
            powerCurrent = GetCurrentTotalPower();
            enhancementCost = GetCurrentEnhancementCost();

            targetEquipmentData.SetPrice(enhancementCost);
            targetEquipmentData.SetPower(powerCurrent, powerRequired);

            // The enhance button appears only when the selection's total power reaches the
            // requirement; currency is checked later, on click.
            SetEnhanceButtonEnabled(powerCurrent >= powerRequired);
        }

        private long GetCurrentEnhancementCost()
        {
            // Cost is a flat rate per material regardless of power; for example, 3 items at 500
            // each cost 1500.
            return targetEquipmentLevel.SoftCurrencyRequiredPerItem * selectedEquipments.Count();
        }

        private long GetCurrentTotalPower()
        {
            long power = 0;
            for (int i = 0; i < selectedEquipments.Count; i++)
            {
                power += selectedEquipments[i].EquipmentPower;
            }
            return power;
        }

        private void SetEnhanceButtonEnabled(bool value)
        {
            enhanceButton.gameObject.SetActive(value);
            enhanceButtonDisabled.SetActive(!value);
        }

        private void OnEnhanceButtonClicked()
        {
            // With too little soft currency, a shortage dialog opens instead of the request being
            // sent.
            if (PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(enhancementCost, CurrencyID.SoftCurrency))
            {
                PerformEnhancement();
            }
            else
            {
                HopeDialogHelper.ShowCurrencyNotEnough(AnalyticsEnum.PurchaseType.EnhanceEquipment,
                    targetEquipment.GameDataID, enhancementCost, CurrencyID.SoftCurrency);
            }
        }

        private void PerformEnhancement()
        {
            // The loading overlay stays up until the callback runs, whether the request succeeds
            // or fails.
            LoadingOverlay.ShowLoading();

            MonoSingleton<HopeAnalytics>.Instance.Inventory.PrepareEquipmentEnhanceParams(targetEquipment);

            var enhanceEquipmentDbIds = new string[selectedEquipments.Count];
            // One slot larger than the material list: the target goes in the last slot, so the
            // unsaved-preset check covers it too.
            var selectedMaterials = new PlayerEquipment[selectedEquipments.Count + 1];
            for (int i = 0; i < selectedEquipments.Count; i++)
            {
                enhanceEquipmentDbIds[i] = selectedEquipments[i].PlayerEquipment.EquipmentDbId;
                selectedMaterials[i] = selectedEquipments[i].PlayerEquipment;
            }

            selectedMaterials[selectedMaterials.Length - 1] = targetEquipment;

            // The materials without the target, kept for the analytics log after success.
            var presetMaterials = new List<PlayerEquipment>();
            presetMaterials.AddRange(selectedMaterials);
            presetMaterials.Remove(targetEquipment);

            // Unsaved preset changes that touch any of these items are saved before the
            // enhancement request is sent.
            if (PlayerManagement.CurrentPlayer.PresetManager.IsUnsaved(selectedMaterials))
                PlayerManagement.CurrentPlayer.PresetManager.SaveDirtyPresets(false);

            PlayerManagement.CurrentPlayer.EquipmentManager.EnhanceEquipment(
                targetEquipment.EquipmentDbId, enhanceEquipmentDbIds,
                (bool isSuccess, PlayerEquipment equipment, PlayerLootBox[] lootBoxes) =>
            {
                if (isSuccess)
                {
                    // The owning dialog receives the enhanced equipment through this event; on
                    // failure, only the overlay is hidden.
                    OnSuccess?.Invoke(equipment, lootBoxes);
                    MonoSingleton<HopeAnalytics>.Instance.Inventory.LogEquipmentEnhance(targetEquipment, presetMaterials.ToArray());
                }

                LoadingOverlay.LoadingFinish();
            });
        }
    }
}
