/*
 * A vertical pooled renderer whose rows are built and removed by the donation claim dialog, with
 * each row's index passed straight through.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class CardDonorElementRenderController : VerticalPooledRenderer
    {
        [SerializeField]
        private DonationClaimDialog dialog;

        /// <summary>
        /// Reports a missing dialog reference early, because every row call goes through the
        /// dialog.
        /// </summary>
        private void Awake()
        {
            Debug.Assert(dialog != null, "DonationClaim dialog cannot be null");
        }

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            return dialog.CreateCardDonorElement(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.CleanUpCardDonorElement(info.Index);
        }
    }
}
