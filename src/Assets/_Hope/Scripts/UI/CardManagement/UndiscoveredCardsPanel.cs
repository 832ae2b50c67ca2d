using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;

namespace TaltaTix.UI.CardManagement
{
	public class UndiscoveredCardsPanel : GameDataCardsPanel
	{
		public override void SetCard(CardHolder holder, int cardIndex)
		{
			base.SetCard(holder, cardIndex);

			holder.DisplayWeaponTypeIcon(true);
		}

		/// <summary>
        /// Get the card that is acceptable to display in this panel
        /// </summary>
        /// <param name="card">GameData of the card</param>
        /// <returns>True if card is acceptable to display in this panel. Otherwise false.</returns>
		protected override bool IsCardInCollection(GameDataCard card)
		{
			// Same filters as LockedCardsPanel with the PVP rank check inverted, so the two panels
			// never list the same card.
			return IsUndiscovered(card)
                && IsPVPRankCompatible(card)
                && IsMatchWithCurrentPreset(card);
		}
	}
}
