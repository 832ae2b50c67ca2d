/*
 * Vertical pooled renderer that delegates rows to the contribution dialog. A row's index goes to
 * CreateItem, and on removal the rendered object's PoolObject is handed back for return to the
 * pool.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentContributionRenderController : VerticalPooledRenderer
    {
        [SerializeField] private TournamentContributionDialog dialog;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            return dialog.CreateItem(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.RemoveItem(info.RenderedObject.GetComponent<Pooling.PoolObject>());
        }
    }
}
