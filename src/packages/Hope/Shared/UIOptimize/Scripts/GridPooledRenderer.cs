using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.UI.Optimize
{
    /// <summary>
    /// <see cref="VerticalPooledRenderer"/> whose rows hold up to <see cref="Columns"/> items each; the items of a row
    /// are created by <see cref="CreateGridContent"/> when the row scrolls into view.
    /// </summary>
    public abstract class GridPooledRenderer : VerticalPooledRenderer
    {
        [SerializeField]
        private int columns = 1;

        [SerializeField]
        private float horizontalSpace;

        [SerializeField]
        private Offset offset = new Offset();

        public int Columns
        {
            get { return columns; }
        }

        public float HorizontalSpace
        {
            get { return horizontalSpace; }
        }

        public Offset Offset
        {
            get { return offset; }
        }

        /// <summary>Adds the rows holding <paramref name="itemCount"/> items; each item is created with <paramref name="payload"/>.</summary>
        public void AddItems(float rowHeight, int itemCount, object payload = null)
        {
            for (int first = 0; first < itemCount; first += columns)
            {
                AddRowInfo(rowHeight, new GridPooledRowInfo(payload, Math.Min(columns, itemCount - first)));
            }
        }

        protected sealed override RectTransform CreateRowContent(RowInfo info)
        {
            var gridRow = info.Payload as GridPooledRowInfo;
            if (gridRow == null)
            {
                return info.RenderedObject;
            }

            for (int column = 0; column < gridRow.Count; column++)
            {
                RectTransform item = CreateGridContent(info, column, gridRow.Payload);
                item.SetParent(ContentPanel, false);
                item.anchoredPosition = new Vector2(offset.Left + column * horizontalSpace, -info.Position);
                gridRow.Items.Add(item);
            }
            return null;
        }

        protected sealed override void RemoveRowContent(RowInfo info)
        {
            var gridRow = info.Payload as GridPooledRowInfo;
            if (gridRow == null)
            {
                return;
            }

            foreach (RectTransform item in gridRow.Items)
            {
                RemoveGridContent(item);
            }
            gridRow.Items.Clear();
        }

        protected abstract RectTransform CreateGridContent(RowInfo rowInfo, int columnIndex, object payload);

        protected abstract void RemoveGridContent(RectTransform item);
    }

    /// <summary>
    /// Payload of a grid row: the items' payload, how many items the row holds and the ones rendered.
    /// </summary>
    public class GridPooledRowInfo
    {
        public object Payload { get; private set; }
        public int Count { get; private set; }
        public List<RectTransform> Items { get; private set; }

        public GridPooledRowInfo(object payload, int count)
        {
            Payload = payload;
            Count = count;
            Items = new List<RectTransform>(count);
        }
    }

    /// <summary>
    /// Space between the grid's left edge and its first column.
    /// </summary>
    [Serializable]
    public class Offset
    {
        public float Left;
    }
}
