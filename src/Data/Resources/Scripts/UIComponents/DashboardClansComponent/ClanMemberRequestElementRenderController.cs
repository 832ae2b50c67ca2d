/*
 * Links the pooled vertical list to ClanMemberRequestDialog, which builds each request row from
 * its index.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans
{
  public class ClanMemberRequestElementRenderController : VerticalPooledRenderer
  {
    [SerializeField]
    [NotNull]
    private ClanMemberRequestDialog dialog;

    protected override RectTransform CreateRowContent(VerticalPooledRenderer.RowInfo info)
    {
      return this.dialog.CreateClanMemberRequestElement(info.Index);
    }

    protected override void RemoveRowContent(VerticalPooledRenderer.RowInfo info)
    {
      // Removal passes the row index, not the rendered object, so the dialog has to resolve the
      // element from the index.
      this.dialog.RemoveClanMemberRequestElement(info.Index);
    }
  }
}
