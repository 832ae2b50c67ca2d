/*
 * A list item that shows one equipment piece and its perks, sized to its content. SetData creates
 * the equipment holder on first use, lists the perks from game data, reuses pooled perk rows and
 * creates rows when more are needed, hides surplus rows, and sums the content height into
 * totalElementHeight. SetPerksContainerSize applies that height, so it must be called after
 * SetData. Each perk's active flag compares it with every perk of the same group on the active
 * preset's equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using Authentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Inventory
{
    public class InventoryDialogPerksItem : MonoBehaviour
    {
        [SerializeField, NotNull] private PrefabPlaceholder equipmentPlaceholder = default;
        [SerializeField, NotNull] private InventoryDialogPerksItemPerk perkItemPrefab = default;
        [SerializeField, NotNull] private RectTransform perksContainer = default;
        [SerializeField, NotNull] private Text noPerksMessage = default;
        [SerializeField, NotNull] private RectTransform contentPanel = default;
        [SerializeField, NotNull] private RectTransform selfRect = default;
        [SerializeField, NotNull] private VerticalLayoutGroup perksContainerLayout = default;
        [SerializeField, NotNull] private HorizontalLayoutGroup contentLayout = default;

        /// <summary>
        /// A pool of rows that only grows; rows beyond the current perk count are hidden rather
        /// than destroyed.
        /// </summary>
        private readonly List<InventoryDialogPerksItemPerk> perkList =
            new List<InventoryDialogPerksItemPerk>();

        private int perksCount;
        /// <summary>
        /// Height captured in Awake before any resizing, used as the item's minimum height.
        /// </summary>
        private float originalHeight;
        /// <summary>
        /// Created on the first SetData only, so its slot type is fixed from the first equipment
        /// passed.
        /// </summary>
        private EquipmentHolder equipmentHolder;
        /// <summary>
        /// Reset on each SetData and read by SetPerksContainerSize.
        /// </summary>
        private float totalElementHeight;

        private void Awake()
        {
            originalHeight = selfRect.rect.height;
        }

        public void SetData(PlayerEquipment playerEquipment)
        {
            
            if (equipmentHolder == null)
                equipmentHolder = SetupEquipmentHolder(playerEquipment.GetSlotType());
            
            equipmentHolder.SetDataEquipment(playerEquipment.GetGameData());

            var allGameDataEquipmentPerks =
                Singleton<Authentication>.Instance.GameData.GetAllGameDataEquipmentPerks(playerEquipment
                    .GetGameData());

            perksCount = allGameDataEquipmentPerks.Count;

            var isPerkExist = perksCount > 0;

            // Exactly one of the no-perks message and the perks container is visible.
            noPerksMessage.gameObject.SetActive(!isPerkExist);
            perksContainer.gameObject.SetActive(isPerkExist);

            totalElementHeight = 0;
            
            // Hides pooled rows past the new perk count, because the loop below only visits rows
            // up to perksCount. Example: with 5 pooled rows and 3 perks, rows 3 and 4 are hidden.
            for (var i = 0; i < perkList.Count; i++)
            {
                var isActive = allGameDataEquipmentPerks.Count > 0 && i < perksCount;
                perkList[i].gameObject.SetActive(isActive);
            }

            // The content layout's vertical padding is counted once, whatever the perk count.
            totalElementHeight += contentLayout.padding.top;
            totalElementHeight += contentLayout.padding.bottom;

            var spacing = perksContainerLayout.spacing;
            
            // Example: 3 perks with heights 40, 50 and 60, spacing 8 and padding 10 top and bottom
            // give 10+10+40+8+50+8+60 = 186.
            for (var i = 0; i < perksCount; i++)
            {
                // Indexes are filled in order, so a newly created row is appended at index i, and
                // perkList[i] below is valid.
                if (i >= perkList.Count)
                {
                    CreatePerkItem(allGameDataEquipmentPerks[i].LocalizationName.Get(),
                        playerEquipment.GetPerkDescription(allGameDataEquipmentPerks[i].ID),
                        IsPerkActive(allGameDataEquipmentPerks[i], playerEquipment));
                }
                else
                {
                    perkList[i].Setup(allGameDataEquipmentPerks[i].LocalizationName.Get(),
                        playerEquipment.GetPerkDescription(allGameDataEquipmentPerks[i].ID),
                        IsPerkActive(allGameDataEquipmentPerks[i], playerEquipment));
                }

                // Adds spacing only between rows, giving perksCount minus one gaps.
                if (i > 0 && i < perksCount)
                    totalElementHeight += spacing;
                
                // This height is set by the row's Setup or CreatePerkItem call just above.
                totalElementHeight += perkList[i].TotalElementHeight;
            }
        }

        public void SetPerksContainerSize()
        {
            // The container height is max(totalElementHeight, prefab row height), and the panel
            // height is max(that, originalHeight). Example: a total of 186 with prefab 80 and
            // original 150 gives 186 for both. With no perks, padding 20 gives a container of 80
            // and a panel of 150.
            var perkHeight = perkItemPrefab.GetComponent<RectTransform>().rect.height;
            var tmContainerHeight = totalElementHeight > perkHeight ? totalElementHeight : perkHeight;
            var contentHeight = tmContainerHeight < originalHeight ? originalHeight : tmContainerHeight;
                
            perksContainer.sizeDelta = new Vector2(perksContainer.rect.width, tmContainerHeight);
            contentPanel.sizeDelta = new Vector2(contentPanel.rect.width, contentHeight);
            selfRect.sizeDelta = new Vector2(selfRect.rect.width, contentHeight);
        }

        private void CreatePerkItem(string name, string description, bool isActive)
        {
            // Setup runs before parenting; SetParent with false keeps the local layout values
            // rather than the world position.
            var item = Instantiate(perkItemPrefab);
            item.Setup(name, description, isActive);
            item.gameObject.transform.SetParent(perksContainer, false);

            perkList.Add(item);
        }

        private EquipmentHolder SetupEquipmentHolder(EquipmentSlotType slotType)
        {
            // Builds the holder from the placeholder, stretches it to its parent, and makes it
            // display-only by hiding the equipped, comparison and new icons and disabling
            // interaction.
            equipmentHolder = equipmentPlaceholder.Instantiate<EquipmentHolder>();
            equipmentHolder.GetComponent<RectTransform>().SetStretchToParent();
            equipmentHolder.SetSlotType(slotType);
            equipmentHolder.IsShowEquippedIcon = false;
            equipmentHolder.IsShowComparisonLabel = false;
            equipmentHolder.IsShowNewEquipmentIcon = false;
            equipmentHolder.interactable = false;

            return equipmentHolder;
        }

        /// <summary>
        /// Returns false if any same-group perk on the active preset's equipment wins GetBetterPerk
        /// against this equipment and perk. If no same-group perk is found, the perk counts as
        /// active. The active preset is read again on every call, once per listed perk.
        /// </summary>
        private bool IsPerkActive(GameDataEquipmentPerk perk, PlayerEquipment playerEquipment)
        {
            var preset = PlayerManagement.CurrentPlayer.EquipmentManager.GetActivePreset();
            var equipments = preset.GetPlayerEquipments().ToArray();

            foreach (var equipment in equipments)
            {
                var perks = Singleton<Authentication>.Instance.GameData.GetAllGameDataEquipmentPerks(
                    equipment.GetGameData());

                foreach (var pk in perks)
                {
                    if (pk.PerkGroup != perk.PerkGroup)
                        continue;

                    var betterPerk = GameDataEquipmentPerk.GetBetterPerk(playerEquipment, perk, equipment, pk);
                    // Casting to object forces reference comparison, so the perk counts as active
                    // only if the winner is this exact perk on this exact equipment instance.
                    if ((object)betterPerk.Value != perk || (object)betterPerk.Key != playerEquipment)
                        return false;
                }
            }

            return true;
        }
    }
}
