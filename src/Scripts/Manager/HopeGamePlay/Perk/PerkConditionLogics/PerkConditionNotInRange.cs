using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    /// <summary>
    /// Condition will be true when enemy is not in specific range
    /// This is used mostly for range related condition
    /// </summary>
    public class PerkConditionNotInRange : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;


        public override  bool IsConditionValid(PlayerPerk perk)
        {
            // The condition value scales BlockRange, e.g. 2 checks twice BlockRange.
            FP mulitplier = GetConditionValueFP(perk);
            return !IsInRange(mulitplier * BattleRange.BlockRange);
        }

        /// <summary>
        /// Reads the shared BattleRange rather than the perk's target, so the result is the same
        /// for both players.
        /// </summary>
        private bool IsInRange(FP distance)
        {
            BattleRange battleRange = MonoSingleton<MainGameplayManager>.Instance.BattleRange;
            return battleRange.IsInAttackRange(distance, BattleRange.DefaultRange);
        }
    }
}
