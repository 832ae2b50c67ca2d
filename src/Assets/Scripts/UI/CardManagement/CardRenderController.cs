/*
 * Fills the cells of a CurveGridRenderer grid with pooled card holders taken from one or more
 * BaseCardsPanel sections, and reveals them row by row after a delay. AddCardPanel saves the panel
 * and its starting row in a payload, and CreateGridContent uses that payload to turn each global
 * row and column into a card index within the panel. Cells that are due later are deactivated and
 * queued, and Update activates them once unscaled time reaches their due time. Unscaled time keeps
 * the reveal timing independent of Time.timeScale.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.UI;
using UnityEngine;

namespace TaltaTix.UI.CardManagement
{
    public class CardRenderController : CurveGridRenderer
	{
        [SerializeField] private Vector2 cardPivot;
        [SerializeField] private float displayDelayPerRow = 0;
        private float firstDisplayTime;
        /// <summary>
        /// Maps each hidden cell to the unscaled time at which it should become active.
        /// </summary>
        private Dictionary<RectTransform, float> pendingDisplayItems = new Dictionary<RectTransform, float>();

		/// <summary>
		/// Latched to true once the queue drains after content exists; nothing in this class sets
		/// it back to false.
		/// </summary>
		public bool FinishedAddingVisibleItems { get; private set; }

		public void AddCardPanel(BaseCardsPanel panel, float rowHeight)
		{
			// CurrentIndex is read before AddItems, and CreateGridContent subtracts this value
			// from each row index.
			CardRenderPayload payload = new CardRenderPayload(panel, CurrentIndex);

			AddItems(rowHeight, panel.GetCardCount(), payload);
            // Resetting the start time makes reveal delays count from now for every row, including
            // rows added by earlier panels.
            firstDisplayTime = Time.unscaledTime;
        }

		protected override RectTransform CreateGridContent(RowInfo rowInfo, int columnIndex, object payload)
		{
			Hope.UI.Common.CardHolderPoolObject cardHolderObject = RentItem<Hope.UI.Common.CardHolderPoolObject>();
			RectTransform rectTransform = cardHolderObject.transform as RectTransform;            

			CardRenderPayload cardPayload = payload as CardRenderPayload;            
            // With Columns 4 and the panel starting at row 3, the cell at row 5, column 2 maps to
            // (5 - 3) * 4 + 2 = 10.
            int cardIndex = ((rowInfo.Index - cardPayload.PanelStartRowIndex) * Columns) + columnIndex;
            Hope.UI.Common.CardHolder cardHolder = cardHolderObject.CardHolder;
            BaseCardsPanel platerCardsPanel = cardPayload.Panel;

			platerCardsPanel.SetCard(cardHolder, cardIndex);

            //Delay displaying card from display time
            float cardDisplayTime = GetDisplayTime(rowInfo.Index);

            // With displayDelayPerRow at 0 every due time is already past, so no cell is hidden.
            if (cardDisplayTime > Time.unscaledTime)
            {
                rectTransform.gameObject.SetActive(false);
                // Dictionary.Add throws if the key is already present; RemoveGridContent removes
                // entries before items return to the pool.
                pendingDisplayItems.Add(rectTransform, cardDisplayTime);
            }

            rectTransform.pivot = cardPivot;
            
            return rectTransform;
		}

        protected override void RemoveGridContent(RectTransform item)
        {
            // Removing an item with no pending entry is a no-op, so cells that were shown right
            // away are fine here.
            pendingDisplayItems.Remove(item);

            ReturnItem(item);
        }

		protected override void Awake()
		{
			base.Awake();
            firstDisplayTime = Time.unscaledTime;
        }

        private void Update()
        {
            // Requires CurrentIndex > 0, so an empty grid before any panel is added does not count
            // as finished.
            FinishedAddingVisibleItems |= pendingDisplayItems.Count == 0 && CurrentIndex > 0;
            if (pendingDisplayItems.Count == 0)
                return;            
            
            // Walking backwards with ElementAt lets entries be removed inside the loop without
            // breaking the iteration.
            for (int index = pendingDisplayItems.Count - 1; index >= 0; index--)
            {
                var entry = pendingDisplayItems.ElementAt(index);

                if (entry.Value <= Time.unscaledTime)
                {
                    entry.Key.gameObject.SetActive(true);
                    pendingDisplayItems.Remove(entry.Key);
                }                
            }

            if (pendingDisplayItems.Count == 0)
                FinishedAddingVisibleItems = true;
        }

        private float GetDisplayTime(int rowIndex)
        {
            // Delay grows with the global row index; with 0.1 per row, row 5 appears 0.5 seconds
            // after firstDisplayTime.
            return firstDisplayTime + (rowIndex * displayDelayPerRow);
        }
    }
}
