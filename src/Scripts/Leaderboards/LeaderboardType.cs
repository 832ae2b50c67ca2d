/*
 * Names a leaderboard by its tab and data type. The comparer treats two instances as equal when
 * both values match, so they can serve as dictionary keys.
 */
using System;
using System.Collections.Generic;

namespace TaltaTix.Hope.Leaderboard
{
    [System.Serializable]
    public class LeaderboardType
    {
        public LeaderboardType(LeaderboardTabType tabType, LeaderboardDataType dataType)
        {
            TabType = tabType;
            DataType = dataType;
        }

        public LeaderboardTabType TabType { get; private set; }
        public LeaderboardDataType DataType { get; private set; }
    }

    public class LeaderboardTypeComparer : EqualityComparer<LeaderboardType>
    {
        public override bool Equals(LeaderboardType x, LeaderboardType y)
        {
            return x.TabType == y.TabType && x.DataType == y.DataType;
        }

        public override int GetHashCode(LeaderboardType obj)
        {
            // Adding the two enum hashes gives equal hashes for equal pairs.
            return obj.TabType.GetHashCode() + obj.DataType.GetHashCode();
        }
    }
}
