/*
 * Carries the rank, item data and leaderboard type stored with each row, so the render controller
 * can rebuild the row whenever it is shown.
 */
using TaltaTix.Hope.Leaderboard;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardRenderPayload
    {
        public int Rank { get; private set; }

        public BaseLeaderboardItemData ItemData { get; private set; }

        public LeaderboardType LeaderboardType { get; private set; }

        public LeaderboardRenderPayload(int rank, BaseLeaderboardItemData itemData, LeaderboardType leaderboardType)
        {
            Rank = rank;
            ItemData = itemData;
            LeaderboardType = leaderboardType;
        }
    }
}
