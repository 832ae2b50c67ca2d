/*
 * Lays out an offer's lootboxes and currency amounts as a grid of cells, itemPerRow cells to a
 * row. Lootbox ids are first merged into counts so each kind gets one cell, then soft and hard
 * currency cells follow when present. Each row and its cells are recorded in the inherited rowDict
 * before UpdatedContentSize is called with the cell prefab's rect.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class LootboxAndCurrencyOfferContainer : BaseItemOfferContainer
    {
        [SerializeField]
        private int itemPerRow;

        [SerializeField]
        [NotNull]
        private RectTransform contentRowPrefab;

        [SerializeField]
        [NotNull]
        private OfferItemHolder offerItemPrefab;

        /// <summary>
        /// Lootbox id to the number of times it appears in the list; rebuilt on each Init.
        /// </summary>
        private Dictionary<string, int> lootboxDict;

        public void Init(List<string> lootboxIds, int? softCurrency, int? hardCurrency)
        {
            ConvertLootboxListToDict(lootboxIds);

            // A first row is always created, so the grid has one row even when there are no
            // lootboxes and no currency.
            var rowGameObject = Object.Instantiate(contentRowPrefab.gameObject, containerRect.transform);
            var row = rowGameObject.GetComponent<RectTransform>();
            rowDict[row] = new List<RectTransform>();
            var currentIndex = 0;

            foreach (var lootboxID in lootboxDict.Keys)
            {
                // A new row starts only when the current one is full. Example with itemPerRow 3,
                // two lootbox kinds and both currencies: row one gets both kinds and soft
                // currency, row two gets hard currency.
                if (currentIndex == itemPerRow)
                {
                    rowGameObject = Object.Instantiate(contentRowPrefab.gameObject, containerRect.transform);
                    row = rowGameObject.GetComponent<RectTransform>();
                    rowDict[row] = new List<RectTransform>();
                    currentIndex = 0;
                }
                var offerItem = Object.Instantiate(offerItemPrefab, rowGameObject.transform);
                offerItem.Init(lootboxID, lootboxDict[lootboxID]);
                currentIndex++;

                rowDict[row].Add(offerItem.GetComponent<RectTransform>());
            }

            // A null amount adds no cell; zero still adds one, since only null is checked.
            if (softCurrency != null)
            {
                if (currentIndex == itemPerRow)
                {
                    rowGameObject = Object.Instantiate(contentRowPrefab.gameObject, containerRect.transform);
                    row = rowGameObject.GetComponent<RectTransform>();
                    rowDict[row] = new List<RectTransform>();
                    currentIndex = 0;
                }
                var offerItem = Object.Instantiate(offerItemPrefab, rowGameObject.transform);
                offerItem.Init(CurrencyID.SoftCurrency, softCurrency.Value);
                currentIndex++;

                rowDict[row].Add(offerItem.GetComponent<RectTransform>());
            }

            if (hardCurrency != null)
            {
                if (currentIndex == itemPerRow)
                {
                    rowGameObject = Object.Instantiate(contentRowPrefab.gameObject, containerRect.transform);
                    row = rowGameObject.GetComponent<RectTransform>();
                    rowDict[row] = new List<RectTransform>();
                    currentIndex = 0;
                }
                var offerItem = Object.Instantiate(offerItemPrefab, rowGameObject.transform);
                offerItem.Init(CurrencyID.HardCurrency, hardCurrency.Value);
                currentIndex++;

                rowDict[row].Add(offerItem.GetComponent<RectTransform>());
            }

            // The prefab's rect is passed, not one of the instantiated cells.
            UpdatedContentSize(offerItemPrefab.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Counts duplicates, e.g. ["a", "b", "a"] gives a → 2 and b → 1; a null list leaves the
        /// dictionary empty.
        /// </summary>
        private void ConvertLootboxListToDict(List<string> lootboxIds)
        {
            lootboxDict = new Dictionary<string, int>();

            if (lootboxIds != null)
            {
                foreach (string lootboxID in lootboxIds)
                {
                    if (!lootboxDict.ContainsKey(lootboxID))
                        lootboxDict.Add(lootboxID, 1);
                    else
                    {
                        lootboxDict[lootboxID]++;
                    }
                }
            }
        }
    }
}
