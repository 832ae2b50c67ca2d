/*
 * Lays out a grid of card holders for an offer and resizes the rows and the container to fit. Init
 * splits the card ids into rows of itemPerRow and records each row's holders in rowDict.
 * UpdatedContentSize then sizes everything from the card holder prefab's rect.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Shop
{
    public abstract class BaseItemOfferContainer : MonoBehaviour
    {
        [SerializeField] [NotNull] protected RectTransform containerRect;

        [SerializeField] [NotNull] protected VerticalLayoutGroup layoutGroup;
        protected Dictionary<RectTransform, List<RectTransform>> rowDict = new Dictionary<RectTransform, List<RectTransform>>();
        /// <summary>
        /// Each row is as wide as the prefab width times its item count, and as tall as the prefab
        /// height plus spacing. The container height is the sum of the rows plus top and bottom
        /// padding. Example: a 100 by 150 prefab, spacing 10 and padding 20 and 20 give two rows 2
        /// × 160 + 40 = 360. Every row in rowDict counts, including rows from earlier Init calls.
        /// </summary>
        protected virtual void UpdatedContentSize(RectTransform itemPrefabRect)
        {
            float row_Range_Sum = 0;
            foreach (var r in rowDict.Keys)
            {
                r.sizeDelta = new Vector2(itemPrefabRect.rect.width * rowDict[r].Count,
                    itemPrefabRect.rect.height + layoutGroup.spacing);
                row_Range_Sum += r.sizeDelta.y;
            }

            containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x,
                row_Range_Sum + layoutGroup.padding.top +
                layoutGroup.padding.bottom);
        }
    }
    public class CardOfferContainer : BaseItemOfferContainer
    {
        [SerializeField] int itemPerRow;
        [SerializeField] [NotNull] RectTransform contentRowPrefab;
        [SerializeField] [NotNull] CardHolder cardHolderPrefab;

        //Visual
        [SerializeField] [NotNull] Image bottomLine;

        public void Init(Dictionary<string, int> cards)
        {
            // A null dictionary hides the whole container instead of building rows.
            if (cards == null)
            {
                gameObject.SetActive(false);
                return;
            }

            //Create Row
            var item_Row_Obj = Instantiate(contentRowPrefab.gameObject,
                containerRect.transform);
            var itemRowRect = item_Row_Obj.GetComponent<RectTransform>();
            rowDict[itemRowRect] = new List<RectTransform>();
            int count = 0;
            foreach (var id in cards.Keys)
            {
                // Starts a new row once the current one holds itemPerRow holders; with itemPerRow
                // 3 and 7 cards, the rows hold 3, 3 and 1.
                if (count == itemPerRow)
                {
                    item_Row_Obj = Instantiate(contentRowPrefab.gameObject,
                        containerRect.transform);
                    itemRowRect = item_Row_Obj.GetComponent<RectTransform>();
                    rowDict[itemRowRect] = new List<RectTransform>();
                    count = 0;
                }

                var cardData = GameAuthentication.Instance.GameData.GetGameDataCardById(id);
                var cardHolder =
                    Instantiate(cardHolderPrefab, item_Row_Obj.transform);
                cardHolder.SetCard(cardData);
                cardHolder.HideCardDetail();
                cardHolder.DisplayWeaponTypeIcon(true);
                count += 1;
                rowDict[itemRowRect].Add(cardHolder.GetComponent<RectTransform>());
            }
            UpdatedContentSize(cardHolderPrefab.GetComponent<RectTransform>());
        }
    }
}
