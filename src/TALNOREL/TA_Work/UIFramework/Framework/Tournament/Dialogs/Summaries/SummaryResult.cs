/*
 * Lists the player clan's per-round tournament results in the summary, renting TournamentResultRow
 * instances from a pool created by name in Awake. The overrides supply the pool name, the row
 * height, row creation and row filling. Setup passes no static row, so every row is a pooled round
 * row.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryResult : BaseSummarySubContent
    {
        [SerializeField, NotNull] private TournamentResultRow resultRowPrefab;

        protected override string GetPoolName()
        {
            return "summary_result_row";
        }

        protected override float GetRowHeight()
        {
            // Every row uses the prefab's height.
            return resultRowPrefab.GetComponent<RectTransform>().rect.height;
        }

        private void Awake()
        {
            PoolManager.Instance.CreatePoolIfNotExists(GetPoolName(), resultRowPrefab, poolOptions);
        }
        
        public override void SetupTournamentInfo(ClanTournamentInfo info)
        {
            base.SetupTournamentInfo(info);
            // Null means no static row, unlike SummaryReward, which passes its totals row here.
            SetupRenderController(null);
        }

        protected override void SetupRowWithData(BaseRoundRow item, int index)
        {
            TournamentRoundResult data = tournamentInfo.PlayerClanTournamentRoundResults[index];
            TournamentResultRow row = item as TournamentResultRow;
            // Rounds are shown 1-based: index 0 becomes round 1.
            row.Setup(index + 1, data.RoundResult, data.WinMatches, data.LoseMatches, data.DrawMatches, data.TournamentScore);
        }

        protected override BaseRoundRow CreateRoundRow()
        {
            return PoolManager.Instance.RentObject(GetPoolName(), null) as TournamentResultRow;
        }
    }
}
