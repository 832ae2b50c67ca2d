/*
 * Adds arrow-button paging to a horizontal toggle list: the content is shifted left by whole
 * toggle steps and the arrows are shown only when the toggles are wider than the content rect.
 * Subclasses supply the scroll rect and the two buttons; Start measures the first child's width
 * and the layout spacing after one yield and derives how far the list can page, and each press
 * clamps the index, moves the content and refreshes the arrows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using TaltaTix.UI;

namespace TaltaTix.Hope.UI.Common
{
    /// <summary>
    /// The abstract class for managing toggle list which is on horizontal based.
    /// Inherit to your own logics to create suit toggle list variations.
    /// </summary>
    public abstract class HorizontalToggleList<T> : BaseTAToggleWithEventHolder<T>
    {
        #region Declaration
        #region Protected Property
        protected abstract ScrollRect scroll { get; }
        protected abstract HopeButton leftButton { get; }
        protected abstract HopeButton rightButton { get; }
        #endregion

        #region Variables
        protected int currentScrollIndex;
        protected int maxScrollIndex;

        protected RectTransform contentRectTransform;
        /// <summary>
        /// Filled through AddElement, so its count is the number of toggles used in every width
        /// sum.
        /// </summary>
        protected List<BaseTAToggleWithEvent<T>> items = new List<BaseTAToggleWithEvent<T>>();
        protected float toggleWidth;
        protected float toggleSpace;
        #endregion
        #endregion

        #region Unity
        protected virtual void Start()
        {
            contentRectTransform = scroll.content.GetComponent<RectTransform>();

            leftButton.ButtonClicked += () => MoveItem(-1);
            rightButton.ButtonClicked += () => MoveItem(1);

            StartCoroutine(CalculateWidth());
        }
        #endregion

        #region Add Element
        protected override BaseTAToggleWithEvent<T> AddElement(T data)
        {
            var item = base.AddElement(data);
            items.Add(item);
            return item;
        }
        #endregion

        #region Navigate
        private IEnumerator CalculateWidth()
        {
            // Yields before measuring so the layout can size the children; the content needs at
            // least one child by then.
            yield return new WaitForSeconds(0);
            toggleWidth = scroll.content.GetChild(0).GetComponent<RectTransform>().rect.width;
            toggleSpace = scroll.content.GetComponent<HorizontalLayoutGroup>().spacing;

            float totalWidth = items.Count * toggleWidth + (items.Count - 1) * toggleSpace;
            // Five toggles 100 wide with spacing 10 are 540 wide; in a 250-wide content rect that
            // is (540 − 250) / 110 ≈ 2.6, rounded up to 3 steps.
            maxScrollIndex = Mathf.CeilToInt((totalWidth - contentRectTransform.rect.width) / (toggleWidth + toggleSpace));
            UpdateButton();
        }

        private void MoveItem(int moveBy)
        {
            currentScrollIndex = Mathf.Clamp(currentScrollIndex + moveBy, 0, maxScrollIndex);
            // The offset is negated so larger indexes slide the content further left.
            contentRectTransform.anchoredPosition = new Vector2(
                -CalculateWidth(currentScrollIndex, maxScrollIndex),
                contentRectTransform.anchoredPosition.y);
            UpdateButton();                   
        }

        private void UpdateButton()
        {
            // Passing the count as both index and maxIndex yields the full width of all toggles.
            if (CalculateWidth(items.Count, items.Count) > scroll.content.GetComponent<RectTransform>().rect.width)
            {
                leftButton.gameObject.SetActive(true);
                rightButton.gameObject.SetActive(true);

                leftButton.interactable = (currentScrollIndex != 0);
                rightButton.interactable = (currentScrollIndex != maxScrollIndex);
            }
            else
            {
                leftButton.gameObject.SetActive(false);
                rightButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Get the target content width by index.
        /// </summary>
        /// <param name="index">Index.</param>
        protected virtual float CalculateWidth(int index, int maxIndex)
        {
            // Both remaining branches give index toggles plus index − 1 gaps: index 2 with width
            // 100 and spacing 10 gives 210.
            if (index <= 0) return 0;
            if (index >= maxIndex)
            {
                return (index * toggleWidth) + ((index - 1) * toggleSpace);
            }
            else return (index * (toggleWidth + toggleSpace)) - toggleSpace;
        }
        #endregion           
    }
}
