/*
 * Binds player cards as CardsPanel does, then sets each holder to Normal and shows its weapon-type
 * icon.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.UI.CardManagement
{
	public class NormalCardsPanel : CardsPanel
	{
		public override void SetCard(CardHolder holder, int cardIndex)
		{
			base.SetCard(holder, cardIndex);

			holder.SetCardState(CardHolder.CardHolderStates.Normal);
			holder.DisplayWeaponTypeIcon(true);
        }
    }
}
