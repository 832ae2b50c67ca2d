using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI.Optimize
{
    /// <summary>
    /// Vertical list inside a <see cref="ScrollRect"/> that only keeps the rows in view rendered: a row's content
    /// is created by <see cref="CreateRowContent"/> when it scrolls into view and handed back by
    /// <see cref="RemoveRowContent"/> when it leaves. Static rows are objects of their own that stay rendered.
    /// </summary>
    public abstract class VerticalPooledRenderer : MonoBehaviour
    {
        public enum RenderType
        {
            Pooled,
            Static
        }

        public class RowInfo
        {
            public int Index { get; internal set; }
            public RenderType Type { get; internal set; }
            public float Height { get; internal set; }
            /// <summary>Distance from the top of the content to the top of the row.</summary>
            public float Position { get; internal set; }
            public object Payload { get; internal set; }
            public RectTransform RenderedObject { get; internal set; }
            public bool IsRendered { get; internal set; }
        }

        [SerializeField]
        private ScrollRect scrollRect;

        private readonly List<RowInfo> rowInfos = new List<RowInfo>();
        private bool listeningToScroll;

        /// <summary>The scroll view's content, or the scroll view itself when it has no content object.</summary>
        protected RectTransform ContentPanel
        {
            get { return scrollRect.content != null ? scrollRect.content : (RectTransform)scrollRect.transform; }
        }

        /// <summary>The rows currently rendered.</summary>
        protected IEnumerable<RowInfo> RowInfos
        {
            get { return rowInfos.Where(row => row.IsRendered); }
        }

        /// <summary>Index the next added row gets.</summary>
        protected int CurrentIndex
        {
            get { return rowInfos.Count; }
        }

        public void AddRowInfo(float height, object payload = null)
        {
            AddRowInfo(height, 1, payload);
        }

        public void AddRowInfo(float height, int count, object payload = null)
        {
            for (int i = 0; i < count; i++)
            {
                AddRow(RenderType.Pooled, height, payload, null);
            }
        }

        public void AddStaticRow(RectTransform row)
        {
            AddRow(RenderType.Static, row.rect.height, null, row);
        }

        /// <summary>Lays the rows out, scrolls to the top and renders the rows in view.</summary>
        public void InitContentSizeAndPosition()
        {
            float position = 0f;
            foreach (RowInfo row in rowInfos)
            {
                row.Position = position;
                position += row.Height;
            }
            ContentPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, position);

            if (!listeningToScroll)
            {
                listeningToScroll = true;
                scrollRect.onValueChanged.AddListener(scrollPosition => UpdateRenderedRows());
            }
            scrollRect.verticalNormalizedPosition = 1f;
            UpdateRenderedRows();
        }

        /// <summary>Creates the content of the rendered rows again (handed back from the last to the first, as callers index
        /// a list that shrinks with each row).</summary>
        public void Refresh()
        {
            foreach (RowInfo row in Enumerable.Reverse(rowInfos))
            {
                if (row.IsRendered && row.Type == RenderType.Pooled)
                {
                    RemoveRow(row);
                }
            }
            UpdateRenderedRows();
        }

        /// <summary>Hands back the rendered content, from the last row to the first, and removes every row.</summary>
        public void Clear()
        {
            foreach (RowInfo row in Enumerable.Reverse(rowInfos))
            {
                if (row.IsRendered && row.Type == RenderType.Pooled)
                {
                    RemoveRow(row);
                }
            }
            rowInfos.Clear();
        }

        protected abstract RectTransform CreateRowContent(RowInfo info);

        protected abstract void RemoveRowContent(RowInfo info);

        /// <summary>Called after the rendered rows have been updated for the scroll position.</summary>
        protected virtual void OnScrolled()
        {
        }

        private void AddRow(RenderType type, float height, object payload, RectTransform renderedObject)
        {
            rowInfos.Add(new RowInfo
            {
                Index = rowInfos.Count,
                Type = type,
                Height = height,
                Payload = payload,
                RenderedObject = renderedObject
            });
        }

        private void UpdateRenderedRows()
        {
            float contentHeight = rowInfos.Count > 0 ? rowInfos[rowInfos.Count - 1].Position + rowInfos[rowInfos.Count - 1].Height : 0f;
            float viewHeight = ((RectTransform)scrollRect.transform).rect.height;
            float top = (1f - scrollRect.verticalNormalizedPosition) * Mathf.Max(0f, contentHeight - viewHeight);

            foreach (RowInfo row in rowInfos)
            {
                bool inView = row.Position < top + viewHeight && row.Position + row.Height > top;
                if (row.Type == RenderType.Static || inView)
                {
                    if (!row.IsRendered)
                    {
                        RenderRow(row);
                    }
                }
                else if (row.IsRendered)
                {
                    RemoveRow(row);
                }
            }
            OnScrolled();
        }

        private void RenderRow(RowInfo row)
        {
            row.RenderedObject = CreateRowContent(row);
            row.IsRendered = true;
            if (row.RenderedObject != null)
            {
                row.RenderedObject.SetParent(ContentPanel, false);
                row.RenderedObject.anchoredPosition = new Vector2(row.RenderedObject.anchoredPosition.x, -row.Position);
            }
        }

        private void RemoveRow(RowInfo row)
        {
            RemoveRowContent(row);
            row.RenderedObject = null;
            row.IsRendered = false;
        }
    }
}
