/*
 * Manages tutorial overlays on top of dialogs: a single tutorial panel instance and pooled
 * highlighter objects laid over UI elements. OnAwake must run first, since it creates the
 * rectangular and circular highlighter pools the rest of the class rents from. Each highlighted
 * Transform maps to one highlighter in a dictionary, which DestroyHighlightEffect and
 * DestroyTutorialPanel use to return highlighters to their pool. The panel is created once and
 * moved to whichever dialog asks for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using TaltaTix.Pooling;
using TaltaTix.Hope.UI.Tutorial;

namespace TaltaTix.Hope.Tutorial
{
    [Serializable]
    public class TutorialUIHandler
    {
        #region Constant

        private const string poolRectangularHighlighter = "tutorialRectangularHighlighter";
        private const string poolCircularHighlighter = "tutorialCircularHighlighter";

        #endregion

        #region Inspector Fields
        [SerializeField]
        private RectTransform uiPanel;
        [SerializeField]
        private GameObject blockUIInputObject;
        [SerializeField]
        private RectangularHighlighter rectangularHighlighter;
        [SerializeField]
        private CircularHighlighter circularHighlighter;
        [SerializeField]
        private PoolOptions poolOptions;
        [SerializeField]
        private HightlighterOption defaultHighlightOptions;
        #endregion

        #region Members
        /// <summary>
        /// One highlighter per highlighted Transform; Add throws if the same Transform is
        /// highlighted twice without DestroyHighlightEffect in between.
        /// </summary>
        private readonly Dictionary<Transform, TutorialHighlighter> highlighters = new Dictionary<Transform, TutorialHighlighter>();

        private TutorialPanel panelInstance;
        #endregion


        #region Properties
        public BaseDialog CurrentShowingDialog { get; private set; }
        #endregion

        #region Methods
        public void OnAwake()
        {
            Debug.Assert(uiPanel, "UI panel not assigned!");
            Debug.Assert(blockUIInputObject, "blockUIInputObject not assigned!");
            Debug.Assert(rectangularHighlighter, "rectangularHighlighter not assigned!");
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(poolRectangularHighlighter, rectangularHighlighter, poolOptions);
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(poolCircularHighlighter, circularHighlighter, poolOptions);
        }

        public void ApplyHighlightEffect(Transform obj, HightlighterOption options)
        {
            // Null options fall back to the inspector defaults; any type other than Rectangular
            // uses the circular pool.
            if (options == null) options = defaultHighlightOptions;

            var poolName = options.HighligherType == HightlighterOption.Type.Rectangular
                ? poolRectangularHighlighter
                : poolCircularHighlighter;

            var highlighterObject = MonoSingleton<PoolManager>.Instance.RentObject(poolName).GetComponent<TutorialHighlighter>();
            highlighters.Add(obj, highlighterObject);

            var highlighterRect = highlighterObject.GetComponent<RectTransform>();
            var objectRect = obj.GetComponent<RectTransform>();

            // Becoming a sibling of the target puts the highlighter in its parent's coordinate
            // space, so copying anchors, pivot and anchored position places it over the target.
            highlighterObject.transform.SetParent(obj.parent.transform, true);

            //shrink the highlighted area down or up by ratio
            highlighterRect.transform.localPosition = obj.localPosition;
            highlighterRect.localScale = Vector3.one;

            var sizeDelta = objectRect.sizeDelta;
            var anchorMax = objectRect.anchorMax;
            var anchorMin = objectRect.anchorMin;
            var pivot = objectRect.pivot;
            var anchoredPosition = objectRect.anchoredPosition;

            if (options.HighligherType == HightlighterOption.Type.Circular)
            {
                // The circle uses one diameter for both axes, the largest of the scaled width, the
                // raw height and the scaled height: a 100x40 target at scale 1.2 gives max(120,
                // 40, 48) = 120, so 120x120, where the rectangle would be 120x48.
                var circleHighlighterEvaluatedRadius = Mathf.Max(
                    sizeDelta.x * options.HighlighterScaleX,
                    sizeDelta.y,
                    sizeDelta.y * options.HighlighterScaleY);

                highlighterRect.sizeDelta = new Vector2(circleHighlighterEvaluatedRadius, circleHighlighterEvaluatedRadius);
            }
            else
            {
                highlighterRect.sizeDelta = new Vector2(
                    sizeDelta.x * options.HighlighterScaleX,
                    sizeDelta.y * options.HighlighterScaleY);
            }

            highlighterRect.anchoredPosition = anchoredPosition;
            highlighterRect.anchorMax = anchorMax;
            highlighterRect.anchorMin = anchorMin;
            highlighterRect.pivot = pivot;

            // The extra size is split evenly around the target: the offset factor is 1 at pivot 0,
            // 0 at pivot 0.5 and -1 at pivot 1. With pivot x 0 and 20 extra width the highlighter
            // moves 10 left; at pivot 0.5 the growth is already centred and nothing moves.
            var sizeDif = highlighterRect.sizeDelta - sizeDelta;

            var posXOffset = 1 - pivot.x / 0.5f;
            var posYOffset = 1 - pivot.y / 0.5f;

            highlighterRect.anchoredPosition -= new Vector2(posXOffset * sizeDif.x, posYOffset * sizeDif.y) * 0.5f;

            // Later siblings draw over earlier ones, so the highlighter renders on top of the
            // target.
            highlighterRect.SetAsLastSibling();
        }

        public void DestroyHighlightEffect(Transform obj)
        {
            TutorialHighlighter highlightOverlay;
            // Transforms without a highlighter are ignored.
            if (highlighters.TryGetValue(obj, out highlightOverlay))
            {
                highlighters.Remove(obj);

                // Detached from the target's parent before going back to the pool.
                highlightOverlay.transform.SetParent(null, true);
                MonoSingleton<PoolManager>.Instance.ReturnObject(highlightOverlay);
            }
        }

        public void HideBlockInputObject(bool hide = true)
        {
            blockUIInputObject.gameObject.SetActive(!hide);
        }

        public void DestroyTutorialPanel()
        {
            // Highlighters are only returned when a panel exists; without a panel they stay in the
            // dictionary.
            if (panelInstance != null)
            {
                UnityEngine.Object.Destroy(panelInstance.gameObject);
                panelInstance = null;

                foreach (var highlighter in highlighters)
                {
                    MonoSingleton<PoolManager>.Instance.ReturnObject(highlighter.Value);
                }
                highlighters.Clear();
            }
        }

        public TutorialPanel CreateTutorialPanel(BaseDialog dialog)
        {
            // The first call instantiates the panel under the dialog; later calls reuse the same
            // instance, reparenting it to the new dialog and resetting it.
            if (panelInstance == null)
            {
                var newPanel = UnityEngine.Object.Instantiate(uiPanel, dialog.GetComponent<RectTransform>());
                panelInstance = newPanel.GetComponent<TutorialPanel>();
            }

            panelInstance.transform.SetParent(dialog.transform, true);
            panelInstance.Reset();

            return panelInstance;
        }

        public void UpdateCurrentDialog(BaseDialog dialog)
        {
            this.CurrentShowingDialog = dialog;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Unity returns corners as bottom-left, top-left, top-right, bottom-right, so corners 0
        /// and 2 span the width and 0 and 1 the height; the centre is the average of the four world
        /// corners.
        /// </summary>
        private void GetRectSize(RectTransform rectTranform, out float width, out float height, out Vector3 center)
        {
            Vector3[] corners = new Vector3[4];
            rectTranform.GetLocalCorners(corners);
            width = Mathf.Abs(corners[0].x - corners[2].x);
            height = Mathf.Abs(corners[0].y - corners[1].y);

            rectTranform.GetWorldCorners(corners);
            center = (corners[0] + corners[1] + corners[2] + corners[3]) / 4;
        }
        #endregion
    }
}
