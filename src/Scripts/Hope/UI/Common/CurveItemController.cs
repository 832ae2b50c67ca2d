/*
 * Lays out pooled items of type T in rows of HorizontalLayoutGroup, each row also registered with
 * curveController. CreateNewItem rents an item into the current row and moves to the next row once
 * itemPerRow items fill it, reusing rows that were kept or renting a new one. currentRowIndex and
 * currentItemIndex record where the next item goes. Sort and RemoveItem reparent items so that
 * item i sits in row i / itemPerRow. Awake creates the two pools, ClearItems returns items but
 * keeps rows, and Clear returns both and forgets the rows.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.UI.Common
{
    public class CurveItemController<T> : MonoBehaviour where T : MonoBehaviour
    {
        public BaseHorizontalLayoutController CurveController => curveController;

        [SerializeField]
        private PoolObject rowPrefab;

        /// <summary>
        /// Row capacity and divisor for row indices, so it must be above zero.
        /// </summary>
        [SerializeField]
        private int itemPerRow;

        [SerializeField]
        private PoolObject itemPrefab;

        [SerializeField]
        private Transform rowParent;

        /// <summary>
        /// Pools are named poolName + "_row" and poolName + "_item". Controllers with the same
        /// poolName therefore share pools, since Awake creates them only if missing.
        /// </summary>
        [SerializeField]
        private string poolName;

        [SerializeField]
        private PoolOptions poolOption;

        [SerializeField]
        protected BaseHorizontalLayoutController curveController;

        protected HorizontalLayoutGroup currentRow;
        protected List<HorizontalLayoutGroup> groups;
        protected List<T> items = new List<T>();
        /// <summary>
        /// currentItemIndex counts items already in currentRow; currentRowIndex is currentRow's
        /// position in groups.
        /// </summary>
        protected int currentItemIndex;
        protected int currentRowIndex;
        
        private string rowPoolName => poolName + "_row";
        private string itemPoolName => poolName + "_item";

        /// <summary>
        /// With itemPerRow 3, the fourth call finds currentItemIndex at 3, moves to row 1, and
        /// leaves currentItemIndex at 1 after placing the item.
        /// </summary>
        public T CreateNewItem()
        {
            if (groups == null)
            {
                CreateNewRow();
            }

            if (currentItemIndex >= itemPerRow)
            {
                currentRowIndex++;
                if (currentRowIndex >= groups.Count)
                {
                    CreateNewRow();
                }
                else
                {
                    // Reuses rows left in place by ClearItems or RemoveItem instead of renting new
                    // ones.
                    currentRow = groups[currentRowIndex];
                }
            }

            currentItemIndex += 1;
            var result = MonoSingleton<PoolManager>.Instance.RentObject(itemPoolName, currentRow.transform).GetComponent<T>();
            items.Add(result);
            return result;
        }

        /// <summary>
        /// Returns the live list, which is null before the first item and after Clear.
        /// </summary>
        public IEnumerable<HorizontalLayoutGroup> GetGroups()
        {
            return groups;
        }

        public IEnumerable<T> GetItems()
        {
            return items;
        }

        /// <summary>
        /// Relocating from 0 reparents every item so that row contents follow the sorted order.
        /// </summary>
        public void Sort(System.Comparison<T> sortFunc)
        {
            items.Sort((a, b) => sortFunc(a, b));
            this.RelocateItems(0);
        }

        /// <summary>
        /// Only takes the item out of the list; its parent and pool ownership are left to the
        /// caller. With itemPerRow 3 and four items left, currentRowIndex becomes 1 and
        /// currentItemIndex 1. Emptied rows stay in groups for reuse.
        /// </summary>
        public virtual void RemoveItem(T item)
        {
            var idx = items.FindIndex(x => x == item);
            Debug.Assert(idx >= 0, "Cannot find item");
            items.RemoveAt(idx);

            this.RelocateItems(idx);
            var count = items.Count;
            currentRowIndex = count > 0 ? (count - 1) / itemPerRow : 0;
            currentItemIndex = count - currentRowIndex * itemPerRow;
            currentRow = groups[currentRowIndex];
        }

        /// <summary>
        /// Removes the row from the list and from curveController, but does not return it to the
        /// pool or adjust currentRowIndex.
        /// </summary>
        public virtual void RemoveGroup(HorizontalLayoutGroup group)
        {
            var idx = groups.FindIndex(x => x == group);
            Debug.Assert(idx >= 0, "Cannot find item");
            groups.RemoveAt(idx);
            curveController.RemoveHorizontalLayoutGroup(group);
        }

        /// <summary>
        /// Set itmes groups order, using input index as starting index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int SetGroupsOrder(int index)
        {
            // For example, index 2 with three rows gives sibling indices 2, 3 and 4 and returns 5,
            // so the next caller can continue from there.
            if (groups != null)
            {
                foreach (HorizontalLayoutGroup group in groups)
                {
                    group.transform.SetSiblingIndex(index++);
                }
            }

            return index;
        }

        /// <summary>
        /// Returns items before rows. Afterwards groups is null, so the next CreateNewItem rents a
        /// fresh first row.
        /// </summary>
        public void Clear()
        {
            ClearItems();
            
            if (groups != null)
            {
                curveController.ClearHorizontalLayoutGroup();
                foreach (var group in groups.Where(x => x != null))
                {
                    // Pool returns are skipped when no PoolManager instance exists, and the
                    // references are then simply dropped.
                    if (MonoSingleton<PoolManager>.HasInstance)
                    {
                        MonoSingleton<PoolManager>.Instance.ReturnObject(group.GetComponent<PoolObject>());
                    }
                }
                groups = null;
                currentRow = null;
                currentRowIndex = 0;
            }
        }

        /// <summary>
        /// Keeps the rows, so the next CreateNewItem refills from row 0.
        /// </summary>
        public void ClearItems()
        {
            foreach (T item in items.Where(x => x != null))
            {
                if (MonoSingleton<PoolManager>.HasInstance)
                {
                    MonoSingleton<PoolManager>.Instance.ReturnObject(item.GetComponent<PoolObject>());
                }
            }

            items.Clear();
            currentItemIndex = 0;
            currentRowIndex = 0;
            if (groups != null && groups.Count > 0)
            {
                currentRow = groups[0];
            }
        }

        /// <summary>
        /// Appends the new row, makes it current and resets the fill count.
        /// </summary>
        protected void CreateNewRow()
        {
            if (groups == null)
            {
                groups = new List<HorizontalLayoutGroup>();
            }

            currentItemIndex = 0;
            currentRow = MonoSingleton<PoolManager>.Instance.RentObject(rowPoolName, rowParent)
                .GetComponent<HorizontalLayoutGroup>();
            curveController.AddHorizontalLayoutGroup(currentRow);
            groups.Add(currentRow);
        }

        /// <summary>
        /// Creates the pools here, so Awake must run before the first CreateNewItem.
        /// </summary>
        private void Awake()
        {
            Debug.Assert(rowPrefab.GetComponent<HorizontalLayoutGroup>() != null, "Row prefab does not has HorizontalLayoutGroup");
            Debug.Assert(itemPrefab.GetComponent<T>() != null, "Item prefab does not has " + typeof(T).FullName);
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(rowPoolName, rowPrefab, poolOption);
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(itemPoolName, itemPrefab, poolOption);
        }

        /// <summary>
        /// Requires a row for each index i / itemPerRow. Detaching to null and then reattaching
        /// puts each item last among its row's children, so processing in list order leaves
        /// siblings in list order.
        /// </summary>
        private void RelocateItems(int start)
        {
            for (int i = start; i < items.Count; ++i)
            {
                var groupIndex = i / itemPerRow;
                Debug.LogFormat("Move from {0} to {1}", items[i].transform.parent.GetSiblingIndex(), groups[groupIndex].transform.GetSiblingIndex());
                items[i].transform.SetParent(null, poolOption.WorldPositionStays);
                items[i].transform.SetParent(groups[groupIndex].transform, poolOption.WorldPositionStays);
            }
        }

        /// <summary>
        /// Returns every pooled object when this component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Clear();
        }
    }
}
