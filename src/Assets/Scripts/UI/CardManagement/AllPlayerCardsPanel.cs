using System.Collections.Generic;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.UI.CardManagement
{
	/// <summary>
	/// Panel containing all player cards, will be use when player is want to select card to replace another.
	/// </summary>
	public class AllPlayerCardsPanel : NormalCardsPanel
    {        
        /// <summary>
        /// Shows every owned card without a preset filter; clicking plays the replacement sound and
        /// the new-card badge is always hidden.
        /// </summary>
        public override void SetCard(CardHolder holder, int cardIndex)
        {
            base.SetCard(holder, cardIndex);

            holder.HideNewIcon();
            holder.SetTargetSound(SoundIDs.ReplacingCard);
        }

        /// <summary>
        /// Returns the whole inventory, so preset compatibility and membership are not checked
        /// here.
        /// </summary>
        protected override IEnumerable<PlayerCard> GetCardsInCollection()
        {
            return AllPlayerCards;
        }
    }
}
