/*
 * Builds one row per equipment id and stretches the container to fit them. Each row gets the
 * layout group's spacing and reports a height that already includes one such gap, so Init sums
 * those heights, removes one gap and applies the result through UpdatedContentSize.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class EquipmentOfferContainer : BaseItemOfferContainer
    {
        [SerializeField]
        [NotNull]
        private OfferEquipmentItem equipmentItemPrefab;

        private List<OfferEquipmentItem> equipmentItems;
        private float totalElementHeight;

        public void Init(List<string> equipmentIds)
        {
            // A null list hides the whole section.
            if (equipmentIds == null)
            {
                gameObject.SetActive(false);
                return;
            }
            equipmentItems = new List<OfferEquipmentItem>();
            foreach (string id in equipmentIds)
            {
                var equipItem = Object.Instantiate(equipmentItemPrefab, containerRect.transform);
                equipItem.Init(GameAuthentication.Instance.GameData.GetGameDataEquipmentById(id),
                    layoutGroup.spacing);
                equipmentItems.Add(equipItem);
                totalElementHeight += equipItem.TotalContentHeight; 
            }
            // Example: rows of 200 and 150 that each include a spacing of 10 sum to 350; minus 10
            // gives 340, leaving one gap between the two rows.
            totalElementHeight -= layoutGroup.spacing;
            UpdatedContentSize(null);
        }

        protected override void UpdatedContentSize(RectTransform rect)
        {
            // Only the height changes; the width keeps its current sizeDelta, and the rect
            // argument is not used here.
            containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x, totalElementHeight);
        }
    }
}
