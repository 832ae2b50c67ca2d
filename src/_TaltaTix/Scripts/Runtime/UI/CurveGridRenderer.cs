/*
 * Base for a pooled grid whose items are bent along a UICurve. Awake makes sure the named pool
 * exists and records the item prefab's rect. Derived classes rent items into ContentPanel and
 * return them by RectTransform, and rentedItems maps each transform to its pool object. Once Init
 * supplies the curve, each scroll, and each frame in which the animated container's pivot X
 * changes, repositions every visible item along the curve, shifted by the container's world width
 * times its pivot X. OnDestroy hands still-rented items back to the pool.
 */
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.UI
{
    public abstract class CurveGridRenderer : GridPooledRenderer
    {
        [SerializeField] private RectTransform animatedContainer;
        [SerializeField] private PoolObject itemPrefab;
        [SerializeField] private string poolName;
        [SerializeField] private PoolOptions poolOption;

        private UICurve curve;
        private float animatedContainerWidth;
        /// <summary>
        /// float.MinValue never equals a real pivot, so the first LateUpdate always records the
        /// pivot and lays items out.
        /// </summary>
        private float animatedContainerPivotX = float.MinValue;
        
        /// <summary>
        /// Keyed by the rented item's RectTransform, so ReturnItem and GetRentedItem can start from
        /// the transform the layout code works with.
        /// </summary>
        private Dictionary<RectTransform, PoolObject> rentedItems = new Dictionary<RectTransform, PoolObject>();
        public Rect ItemPrefabRect { get; private set; }

        protected virtual void Awake()
        {
            PoolManager.Instance.CreatePoolIfNotExists(poolName, itemPrefab, poolOption);

            ItemPrefabRect = (itemPrefab.transform as RectTransform).rect;
        }

        public void Init(UICurve curve)
        {
            this.curve = curve;

            if (animatedContainer != null)
            {
                // The world-space width is read once here, so later resizes or scale changes of
                // the container are not picked up until Init runs again.
                animatedContainerWidth = animatedContainer.TransformVector(animatedContainer.rect.size).x;
            }
        }

        protected T RentItem<T>() where T : PoolObject
        {
            PoolObject item = PoolManager.Instance.RentObject(poolName, ContentPanel);
            // Dictionary.Add throws if the same transform is already registered, so each rented
            // object must be returned before the pool hands it out again.
            rentedItems.Add(item.transform as RectTransform, item);

            return item as T;
        }

        protected T GetRentedItem<T>(RectTransform item) where T : PoolObject
        {
            // The indexer throws for a transform that was never rented or was already returned.
            return rentedItems[item] as T;
        }

        protected void ReturnItem(RectTransform item)
        {
            PoolObject poolObject = rentedItems[item];
            rentedItems.Remove(item);
            PoolManager.Instance.ReturnObject(poolObject);
        }

        protected override void OnScrolled()
        {
            // Before Init there is no curve, so scrolling leaves positions untouched.
            if (curve == null)
            {
                return;
            }

            foreach (var rowInfo in RowInfos)
            {
                // A row without a grid payload is treated as one item in column 0.
                if (!(rowInfo.Payload is GridPooledRowInfo gridRowInfo))
                {
                    ModifiedPosition(rowInfo, 0, rowInfo.RenderedObject);
                    continue;
                }

                for (int i = 0; i < gridRowInfo.Items.Count; i++)
                {
                    ModifiedPosition(rowInfo, i, gridRowInfo.Items[i]);
                }
            }
        }

        private void LateUpdate()
        {
            if (animatedContainer != null)
            {
                // Animating the pivot moves every item, so items are laid out again whenever the
                // pivot X differs from the last value seen.
                if (animatedContainerPivotX != animatedContainer.pivot.x)
                {
                    animatedContainerPivotX = animatedContainer.pivot.x;
                    OnScrolled();
                }
            }
        }

        private void OnDestroy()
        {
            // The items are returned only while the pool manager still exists.
            if (PoolManager.HasInstance)
            {
                foreach (var pair in rentedItems)
                {
                    PoolManager.Instance.ReturnObject(pair.Value);
                }
            }
        }

        private void ModifiedPosition(VerticalPooledRenderer.RowInfo rowInfo, int columnIndex, RectTransform item)
        {
            // For example, with Offset.Left 10 and HorizontalSpace 120, column 2 gives 10 + 2 *
            // 120 = 250.
            float xPosition = Offset.Left + columnIndex * HorizontalSpace;

            var modifiedPosition = curve.GetCurvedPosition(item.position, xPosition);
            if (animatedContainer != null)
            {                
                // For example, a container 800 units wide with pivot X 0.5 shifts every item 400
                // units to the left.
                float pivotPoint = animatedContainerWidth * animatedContainerPivotX;
                modifiedPosition.x -= pivotPoint;               
            }
            item.position = modifiedPosition;
        }
    }
}
