using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI.CardManagement
{
    /// <summary>
    /// Common base card panel for various card panel screen in inventory.
    /// </summary>
    public abstract class BaseCardsPanel : MonoBehaviour
    {
        [SerializeField] protected SortLoopButton sortButton = null;
        [SerializeField] private CardHolderPoolObject cardHolderPrefab = null;
        [SerializeField] private CardHolderCurveItemController curveItemController = null;

        protected List<PlayerCard> AllPlayerCards { get { return CurrentPlayer.CardManager.Inventory.GetCards(); } }

        /// <summary>
        /// Setup a card holder for panel with a specific card
        /// </summary>
        /// <param name="holder">Card holder</param>
        /// <param name="cardIndex">Card to displayed</param>
        public abstract void SetCard(CardHolder holder, int cardIndex);

        /// <summary>
        /// Get total card count
        /// </summary>
        /// <returns></returns>
        public abstract int GetCardCount();

        /// <summary>
        /// Fills one visual row from data row dataRowIndex, reusing the row's existing holders and
        /// removing surplus ones, then returns the row's RectTransform.
        /// </summary>
        public RectTransform RenderCardsAtRowIndex(int curveItemRowIndex, int dataRowIndex, int itemPerRow)
		{
            int cardStartIndex = dataRowIndex * itemPerRow;
            // Inclusive last index, clamped to the card count. Example: data row 2, 4 per row, 10
            // cards gives start 8 and end 9, so the last two slots are removed.
            int cardEndIndex = Mathf.Min(cardStartIndex + itemPerRow, GetCardCount()) - 1;
            HorizontalLayoutGroup row = curveItemController.GetRow(curveItemRowIndex);

            List<CardHolder> rows = new List<CardHolder>();

            // Only children carrying a CardHolder count as slots; other children are ignored.
            foreach (Transform item in row.transform)
			{
                CardHolder cardHolder = item.GetComponent<CardHolder>();

                if (cardHolder != null)
                    rows.Add(cardHolder);
			}

            for (int itemIndex = 0; itemIndex < itemPerRow; itemIndex++)
            {
                int currentCardIndex = cardStartIndex + itemIndex;
                // New holders are created only when a slot needs a card and the row has no holder
                // there yet.
                bool holderAlreadyExisted = itemIndex < rows.Count;

                if (currentCardIndex <= cardEndIndex)
                {
                    //Should a row item shows a card
                    CardHolder cardHolder = holderAlreadyExisted ? rows[itemIndex] : curveItemController.CreateNewItem();
                    
                    SetCard(cardHolder, currentCardIndex);
                }
                else if (holderAlreadyExisted)
                {
                    //Should remove card in order to fit grid like
                    CardHolder cardHolder = rows[itemIndex];                                        

                    curveItemController.RemoveItem(cardHolder);
                }
            }

            return row.transform as RectTransform;
		}
	}
}
