/*
 * Links the pooled vertical list to ClanMemberTab: the tab builds each row from its member index
 * and takes the row's object back when the row is removed.
 */
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans
{
  public class ClanMemberRenderController : VerticalPooledRenderer
  {
    [SerializeField]
    public ClanMemberTab clanMemberTab;

    protected override RectTransform CreateRowContent(VerticalPooledRenderer.RowInfo info)
    {
      return this.clanMemberTab.CreateClanMemberItem(info.Index);
    }

    protected override void RemoveRowContent(VerticalPooledRenderer.RowInfo info)
    {
      this.clanMemberTab.RemoveItem(info.RenderedObject);
    }
  }
}
