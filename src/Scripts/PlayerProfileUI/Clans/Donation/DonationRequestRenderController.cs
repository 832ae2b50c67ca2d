/*
 * Supplies the rows of a pooled vertical list. It hands each row's index to the card donation tab,
 * which creates that row's content and cleans it up when the row is removed.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class DonationRequestRenderController : VerticalPooledRenderer
    {
        [SerializeField] [NotNull] private CardDonationTab cardDonationTab;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            return cardDonationTab.CreateClanMemberDonationRequestElement(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            cardDonationTab.CleanUpClanMemberDonationRequestElement(info.Index);
        }
    }
}
