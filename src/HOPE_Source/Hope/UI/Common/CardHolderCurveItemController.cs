/*
 * Lays out pooled CardHolder items in HorizontalLayoutGroup rows on a curve, with rows indexed by
 * number. GetRow reuses a cached row or has the base class create one and caches it. Removing a
 * row removes its holders, detaches the group from the curve and returns everything to the
 * PoolManager.
 */
using System.Collections.Generic;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CardHolderCurveItemController : CurveItemController<CardHolder>
    {
        private Dictionary<int, HorizontalLayoutGroup> rowDict = new Dictionary<int, HorizontalLayoutGroup>();

        public HorizontalLayoutGroup GetRow(int rowIndex)
        {
            HorizontalLayoutGroup result = null;

            if (rowDict.ContainsKey(rowIndex))
            {
                result = rowDict[rowIndex];
                // An existing row also becomes the base's current index.
                currentItemIndex = rowIndex;
            }
            else
            {
                CreateNewRow();
                result = currentRow;
                rowDict[rowIndex] = result;
            }

            return result;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an index that was never created.
        /// </summary>
        public void RemoveRow(int rowIndex)
        {
            HorizontalLayoutGroup group = rowDict[rowIndex];
            rowDict.Remove(rowIndex);
            RemoveGroup(group);
        }

        public override void RemoveItem(CardHolder item)
        {
            int deleteIndex = items.FindIndex(x => x == item);
            Debug.Assert(deleteIndex >= 0, "Cannot find item");

            items.RemoveAt(deleteIndex);

            MonoSingleton<PoolManager>.Instance.ReturnObject(item.GetComponent<PoolObject>());
        }

        public override void RemoveGroup(HorizontalLayoutGroup group)
        {
            int deleteIndex = groups.FindIndex(x => x == group);
            Debug.Assert(deleteIndex >= 0, "Cannot find item");

            // Going from last child to first keeps the remaining indices valid if a pooled item
            // leaves the group.
            for (int i = group.transform.childCount - 1; i >= 0; i--)
            {
                RemoveItem(group.transform.GetChild(i).GetComponent<CardHolder>());
            }

            curveController.RemoveHorizontalLayoutGroup(group);

            groups.RemoveAt(deleteIndex);

            MonoSingleton<PoolManager>.Instance.ReturnObject(group.GetComponent<PoolObject>());
        }
    }
}
