/*
 * Connects the pooled vertical renderer to the leaderboard: it passes row creation and removal to
 * the TournamentLeaderboard, which rents and returns pooled rows by row index.
 */
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentLeaderboardRenderController : VerticalPooledRenderer
    {
        [SerializeField] private TournamentLeaderboard dialog;

        protected override RectTransform CreateRowContent(RowInfo info) => dialog.CreateItem(info.Index);

        protected override void RemoveRowContent(RowInfo info) => dialog.RemoveItem(info.RenderedObject.GetComponent<PoolObject>());
    }
}
