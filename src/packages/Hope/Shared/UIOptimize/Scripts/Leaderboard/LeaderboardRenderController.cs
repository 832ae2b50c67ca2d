/*
 * Adapts the vertical pooled renderer to the leaderboard. When a row is rendered, its payload is
 * unpacked and the panel builds the pooled item; when a row is removed, the panel returns that
 * item to the pool.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardRenderController : VerticalPooledRenderer
    {
        [SerializeField, NotNull] private LeaderboardPanel leaderboardPanel;

        protected override RectTransform CreateRowContent(RowInfo info)
        {
            LeaderboardRenderPayload payload = info.Payload as LeaderboardRenderPayload;
            Debug.Assert(payload != null, $"Leaderboard payload should not be null");
            return leaderboardPanel.CreateItem(payload.ItemData, payload.LeaderboardType, payload.Rank);
        }

        protected override void RemoveRowContent(RowInfo info)
        {
            leaderboardPanel.RemoveItem(info.RenderedObject);
        }
    }
}
