/*
 * Virtual-list controller for the final result dialog. It asks the dialog for the row at each
 * index and passes a removed row's PoolObject back to the dialog so it returns to the pool.
 */
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentFinalResultRenderController : VerticalPooledRenderer
    {
        [SerializeField] private TournamentFinalResultDialog dialog;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            return dialog.CreateItem(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.RemoveItem(info.RenderedObject.GetComponent<PoolObject>());
        }
    }
}
