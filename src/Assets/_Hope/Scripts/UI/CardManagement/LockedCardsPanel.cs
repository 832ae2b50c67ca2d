using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.UI.CardManagement
{
	/// <summary>
	/// Panel containing all locked card.
	/// When player clicked on a card, it would display lock reason to player.
	/// </summary>
	public class LockedCardsPanel : GameDataCardsPanel
	{
        #region Events
        public override void SetCard(CardHolder holder, int cardIndex)
        {
            base.SetCard(holder, cardIndex);

            holder.SetCardState(CardHolder.CardHolderStates.PVPRatingLocked);
            holder.DisplayWeaponTypeIcon(true);
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Get the card that is acceptable to display in this panel
        /// </summary>
        /// <param name="card">GameData of the card</param>
        /// <returns>True if card is acceptable to display in this panel. Otherwise false.</returns>
        protected override bool IsCardInCollection(GameDataCard card)
        {
            // Unowned cards of the active weapon type whose PVP rank check fails.
            // UndiscoveredCardsPanel takes the ones that pass, so each card lands in only one
            // panel.
            return IsUndiscovered(card) && !IsPVPRankCompatible(card) && IsMatchWithCurrentPreset(card);
        }
        #endregion
    }
}
