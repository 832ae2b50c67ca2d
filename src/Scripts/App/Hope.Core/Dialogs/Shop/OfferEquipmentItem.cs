/*
 * Renders one offered equipment piece: its model through a placeholder, its name in rarity color,
 * a stat range for the player's current level, and a list of perk rows. Perk heights are summed
 * with the layout spacing, then SetPerksContainerSize derives the item's total height and resizes
 * the perk container, content panel and root, so the parent container can stack items by
 * TotalContentHeight.
 */
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class OfferEquipmentItem : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private OfferEquipmentItemPerk perkPrefab;

        [SerializeField]
        [NotNull]
        private RectTransform perksContainer;

        [SerializeField]
        [NotNull]
        private RectTransform contentPanel;

        [SerializeField]
        [NotNull]
        private RectTransform selfRect;

        [SerializeField]
        [NotNull]
        private RectTransform infoPanel;

        [SerializeField]
        [NotNull]
        private PrefabPlaceholder equipmentPrefabPlaceholder;

        [SerializeField]
        [NotNull]
        private Text equipmentNameText;

        [SerializeField]
        [NotNull]
        private Text equipmentStatTypeText;

        [SerializeField]
        [NotNull]
        private Text equipmentStatValueText;

        [SerializeField]
        [NotNull]
        private VerticalLayoutGroup layoutGroup;

        /// <summary>
        /// Sum of perk row heights plus the gaps between them, built up during Init.
        /// </summary>
        private float totalPerkElementHeight;
        private EquipmentHolder equipmentHolder;
        private List<OfferEquipmentItemPerk> perkItems;
        /// <summary>
        /// Read by the parent container to total its height; includes the spacing passed to Init.
        /// </summary>
        public float TotalContentHeight { get; private set;}

        public void Init(GameDataEquipment equipmentData, float spacing)
        {
            equipmentHolder = equipmentPrefabPlaceholder.Instantiate<EquipmentHolder>();
            equipmentHolder.SetDataEquipment(equipmentData);

            equipmentNameText.text = equipmentData.EquipmentName;
            equipmentNameText.color = equipmentData.Rarity.GetColor(false);

            // Stat ranges come from the level table entry for this rarity at the player's current
            // level, so the same offer can show different numbers to different players.
            var playerLevel = PlayerManager.Instance.CurrentPlayer.Profile.Level;

            var gameDataLevel = GameAuthentication.Instance.GameData.GetEquipmentLevelByLevelAndRarity(equipmentData.Rarity, playerLevel);

            equipmentStatTypeText.text = equipmentData.GetStatName();

            // Weapons show an attack range and every other slot an armor range, formatted as
            // "min-max", e.g. "12-18".
            if (equipmentData.SlotID != EquipmentSlotType.Weapon)
            {
                equipmentStatValueText.text = $"{gameDataLevel.ArmorValueMin}-{gameDataLevel.ArmorValueMax}";
            }
            else
            {
                equipmentStatValueText.text = $"{gameDataLevel.AttackValueMin}-{gameDataLevel.AttackValueMax}";
            }

            perkItems = new List<OfferEquipmentItemPerk>();
            foreach (var perk in GameAuthentication.Instance.GameData.GetAllGameDataEquipmentPerks(equipmentData))
            {
                var perkItem = Instantiate(perkPrefab, perksContainer.transform);
                perkItem.SetPerkData(perk);
                perkItems.Add(perkItem);
                totalPerkElementHeight += perkItem.TotalElementHeight + layoutGroup.spacing;
            }

            // The loop leaves one trailing gap, removed here. Example: perks of 40 and 30 with
            // spacing 10 sum to 90, minus 10 gives 80. With no perks the sum stays 0 and nothing
            // is removed.
            if (totalPerkElementHeight > 0)
            {
                totalPerkElementHeight -= layoutGroup.spacing;
            }

            SetPerksContainerSize(spacing);
        }

        private void SetPerksContainerSize(float spacing)
        {
            // Perks + name text height + stat type text height + the parent's spacing, e.g. 80 +
            // 30 + 20 + 10 = 140; the stat value text is not counted.
            TotalContentHeight = totalPerkElementHeight + equipmentNameText.GetComponent<RectTransform>().rect.height + equipmentStatTypeText.GetComponent<RectTransform>().rect.height + spacing;
            // Each width keeps the current rect width; only heights are set.
            perksContainer.sizeDelta = new Vector2(perksContainer.rect.width, totalPerkElementHeight);
            contentPanel.sizeDelta = new Vector2(contentPanel.rect.width, TotalContentHeight);
            selfRect.sizeDelta = new Vector2(selfRect.rect.width, TotalContentHeight);
        }
    }
}
