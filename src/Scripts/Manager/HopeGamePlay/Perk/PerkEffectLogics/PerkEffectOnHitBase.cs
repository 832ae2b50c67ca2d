/*
 * Effects that run per hit derive from this class. Execution defaults to OnHit, and get-hit
 * effects may override it. The perk-only OnExecute is sealed to throw, so callers must pass hit
 * info and the last-hit flag.
 */
using System;
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public abstract class PerkEffectOnHitBase : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.OnHit;
        
        public void Execute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
        {
            OnExecute(perk, hitInfo, isLastHit);
        }

        protected sealed override void OnExecute(PlayerPerk perk)
        {
            throw new NotSupportedException("Normal OnExecute is not supported by OnHit/OnGetHit typed effect");
        }
        
        protected abstract void OnExecute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit);
    }
}
