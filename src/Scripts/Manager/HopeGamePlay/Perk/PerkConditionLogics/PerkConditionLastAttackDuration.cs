/*
 * Passes while the last attack was uninterrupted and the time since it, controller time minus its
 * recorded time, compares true with the configured value; at time 5 after an attack at 3, elapsed
 * is 2.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionLastAttackDuration : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;

        public override  bool IsConditionValid(PlayerPerk perk)
        {
            FP expectedDuration = GetConditionValueFP(perk);
            FP actualDuration = perk.Controller.Time - perk.Controller.EffectValues.LastUninterruptedAttackTime;

            return perk.Controller.EffectValues.IsLastAttackUninterrupted &&
                   IsComparisonValid(expectedDuration, actualDuration, perk.Condition.Parameters);
        }
    }
}
