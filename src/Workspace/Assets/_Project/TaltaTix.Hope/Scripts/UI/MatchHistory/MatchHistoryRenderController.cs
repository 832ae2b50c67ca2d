/*
 * Connects the pooled vertical list to MatchHistoryDialog: each row stores its match in a payload,
 * and the dialog rents or returns the element whenever the renderer builds or drops that row.
 */
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.MatchHistory
{
  using Debug = UnityEngine.Debug;

  public class MatchHistoryRenderController : VerticalPooledRenderer
  {
    [SerializeField]
    private MatchHistoryDialog replayDialog = null;

    protected override RectTransform CreateRowContent(RowInfo info)
    {
      MatchHistoryRenderPayload payload = info.Payload as MatchHistoryRenderPayload;
      Debug.Assert(payload != null, "Payload should not be null");
      // The dialog rents and tracks the element; only its RectTransform is returned to the
      // renderer.
      return replayDialog.CreateItem(payload.matchResult).GetComponent<RectTransform>();
    }
    protected override void RemoveRowContent(RowInfo info)
    {
      MatchHistoryElement clanInvitationElement = info.RenderedObject.GetComponent<MatchHistoryElement>();
      // Hands the element back so the dialog can unsubscribe it and return it to the pool.
      replayDialog.RemoveItem(clanInvitationElement);
    }
  }

  public class MatchHistoryRenderPayload
  {
    public MatchResult matchResult;
    public MatchHistoryRenderPayload(MatchResult matchResult)
    {
      this.matchResult = matchResult;
    }
  }
}
