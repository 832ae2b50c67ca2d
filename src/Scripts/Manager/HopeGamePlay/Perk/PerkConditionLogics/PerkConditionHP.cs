/*
 * Update-time condition that compares the condition target's HP ratio, current over max, with the
 * configured value; 30 HP of 120 gives 0.25, which the comparison parameters then test.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionHP : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;

        public override  bool IsConditionValid(PlayerPerk perk)
        {
            FP maxHP = perk.ConditionTarget.BattleController.MaxHP;
            FP currentHP = perk.ConditionTarget.BattleController.CurrentHP;
            FP condition = GetConditionValueFP(perk);

            FP hpRatio = currentHP / maxHP;

            return IsComparisonValid(condition, hpRatio, perk.Condition.Parameters);
        }
    }
}
