/*
 * Stacks perk entries top to bottom inside perkContents and sizes that container to fit them. Both
 * Init overloads clear the old entries, then walk the perks with a running TotalHeight that serves
 * as each entry's top offset. They differ only in the description source: the game data range, or
 * the owned item's own values. A null or empty list leaves the container at zero height, with no
 * padding added.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoPerkPanel : MonoBehaviour
    {
        [Serializable]
        public struct Padding
        {
            public float Top;
            public float Bottom;
        }
        /// <summary>
        /// Running offset during Init, and the final content height afterwards.
        /// </summary>
        public float TotalHeight { get; private set;}
        [SerializeField]
        private Padding panelPadding;
        [SerializeField]
        private RectTransform perkContents;
        [SerializeField]
        private float spacing = 0;
        [SerializeField]
        private EquipmentInfoPerkItem perkInfoPrefab;

        /// <summary>
        /// A top-left pivot makes a local y of -TotalHeight place an entry's top edge exactly that
        /// far below the container's top.
        /// </summary>
        private readonly Vector2 fixPivot = new Vector2(0, 1);

        /// <summary>
        /// Example: Top padding 10, spacing 5, and entries 40 and 30 high, with Bottom padding 10.
        /// The entries are placed at y -10 and -55, and the container ends up 10+40+5+30+10 = 95
        /// high. Spacing is added only between entries, never before the first.
        /// </summary>
        public void Init(List<GameDataEquipmentPerk> perkDataList)
        {
            Clean();

            if (perkDataList != null && perkDataList.Count > 0)
            {
                TotalHeight = TotalHeight + panelPadding.Top;
                for (int i = 0; i < perkDataList.Count; i++)
                {
                    TotalHeight = TotalHeight + (i > 0 ? spacing : 0);
                    EquipmentInfoPerkItem item = CreatePerkItem(perkDataList[i].LocalizationName.Get(),
                        perkDataList[i].GetPerkDescriptionInRange());
                    RectTransform rectItem = item.GetComponent<RectTransform>();
                    rectItem.pivot = fixPivot;
                    rectItem.localPosition = new Vector2(0, -TotalHeight);
                    TotalHeight = TotalHeight + item.Height;
                }

                TotalHeight = TotalHeight + panelPadding.Bottom;
                perkContents.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TotalHeight);
            }
        }

        /// <summary>
        /// Same layout, but each description comes from the owned item through its perk ID rather
        /// than from the game data range.
        /// </summary>
        public void Init(List<GameDataEquipmentPerk> perkDataList, PlayerEquipment playerEquipment)
        {
            Clean();

            if (perkDataList != null && perkDataList.Count > 0)
            {
                TotalHeight = TotalHeight + panelPadding.Top;
                for (int i = 0; i < perkDataList.Count; i++)
                {
                    TotalHeight = TotalHeight + (i > 0 ? spacing : 0);
                    EquipmentInfoPerkItem item = CreatePerkItem(perkDataList[i].LocalizationName.Get(),
                        playerEquipment.GetPerkDescription(perkDataList[i].ID));
                    RectTransform rectItem = item.GetComponent<RectTransform>();
                    rectItem.pivot = fixPivot;
                    rectItem.localPosition = new Vector2(0, -TotalHeight);
                    TotalHeight = TotalHeight + item.Height;
                }

                TotalHeight = TotalHeight + panelPadding.Bottom;
                perkContents.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TotalHeight);
            }
        }
        
        /// <summary>
        /// Walks the children from last to first while destroying them, then resets TotalHeight to
        /// zero so the next Init starts measuring from the top.
        /// </summary>
        public void Clean()
        {
            for (int i = perkContents.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(perkContents.transform.GetChild(i).gameObject);
            }

            TotalHeight = 0;
            perkContents.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TotalHeight);
        }

        /// <summary>
        /// Gives the container the same top-left pivot as its entries, so resizing it grows it
        /// downward.
        /// </summary>
        private void Awake()
        {
            perkContents.pivot = fixPivot;
        }

        /// <summary>
        /// Perk names are uppercased. SetParent with false keeps the entry's local layout rather
        /// than its world position.
        /// </summary>
        private EquipmentInfoPerkItem CreatePerkItem(string name, string description)
        {
            EquipmentInfoPerkItem item = UnityEngine.Object.Instantiate(perkInfoPrefab);
            item.Init(name.ToUpper(), description);
            item.gameObject.transform.SetParent(perkContents, false);
            return item;
        }
    }
}
