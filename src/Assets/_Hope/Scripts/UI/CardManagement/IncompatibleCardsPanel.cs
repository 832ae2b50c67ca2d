/*
 * Lists owned cards the current preset cannot use and marks them WeaponIncompatible; unlike the
 * base filter, this one does not exclude cards already in the preset.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.UI.CardManagement
{
	public class IncompatibleCardsPanel : CardsPanel
	{
		public override void SetCard(CardHolder holder, int cardIndex)
		{
			base.SetCard(holder, cardIndex);

			holder.SetCardState(CardHolder.CardHolderStates.WeaponIncompatible);
		}
		
		protected override bool IsCardInCollection(PlayerCard card)
		{
			return !Preset.IsCardCompatible(card);
		}
	}
}
