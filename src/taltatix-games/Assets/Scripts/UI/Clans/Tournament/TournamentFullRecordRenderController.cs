/*
 * Virtual-list controller for the clan full record dialog. CreateRowContent asks the dialog for
 * the row at the given index, and RemoveRowContent hands the row's PoolObject back to the dialog.
 */
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentFullRecordRenderController : VerticalPooledRenderer
    {
        [SerializeField] private TournamentClanFullRecordDialog dialog;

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
