/*
 * Base for effects that add flat ATK, DEF and MaxHP stats. It counts as negative if any of the
 * three additions is below zero, such as DEF -5 with ATK +10.
 */
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
    public abstract class StatsStatusEffect : StatusEffect
    {
        public abstract PlayerStats GetStatsAddition();

        protected StatsStatusEffect()
        {
        }

        public override bool IsNegative => GetStatsAddition() is var a && (a.ATK < 0 || a.DEF < 0 || a.MaxHP < 0);
    }
}
