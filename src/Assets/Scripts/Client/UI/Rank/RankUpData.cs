/*
 * Get-only pair of the PvP ranks before and after a battle, set only in the constructor.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Rank
{
    public class RankUpData
    {
        public PVPRank RankBeforeBattle { get; private set; }
        public PVPRank RankAfterBattle { get; private set; }

        public RankUpData(PVPRank rankBeforeBattle, PVPRank rankAfterBattle)
        {
            RankBeforeBattle = rankBeforeBattle;
            RankAfterBattle = rankAfterBattle;
        }
    }
}
