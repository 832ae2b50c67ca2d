/*
 * Vertical pooled renderer for summary sub-content. Static rows, such as the totals row in
 * SummaryReward, are returned as their existing object. Other rows are created and released
 * through the sub-content's OnCreateItem and OnRemoveItem.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentSummaryRenderController : VerticalPooledRenderer
    {
        [SerializeField] private BaseSummarySubContent dialog;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            if (info.Type == RenderType.Static)
            {
                // Static rows already exist, so nothing is rented for them.
                return info.RenderedObject;
            }

            return dialog.OnCreateItem(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.OnRemoveItem(info.RenderedObject.GetComponent<Pooling.PoolObject>());
        }
    }
}
