/*
 * Conditions checked against a hit derive from this class: the trigger is fixed to OnHit and the
 * perk-only check is sealed to throw, so only the hit-info overload works.
 */
using System;
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public abstract class PerkConditionOnHitBase : PerkConditionLogicBase
    {
        sealed public override TriggerType Trigger => TriggerType.OnHit;

        sealed public override  bool IsConditionValid(PlayerPerk perk)
        {
            throw new NotSupportedException("This condition logic don't support this validation type");
        }

        public abstract bool IsConditionValid(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit);
    }
}
