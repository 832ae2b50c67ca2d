/*
 * Bridges the pooled vertical list to the inventory dialog: the dialog creates a row's content
 * from its index and removes it from the rendered row.
 */
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Inventory
{
    public class EmoteInventoryVerticalController : VerticalPooledRenderer
    {
        [SerializeField] EmoteInventoryDialog dialog;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            return dialog.OnCreateItem(info.Index);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.OnRemoveItem(info.RenderedObject.GetComponent<EmoteInventoryRow>());
        }
    }
}
