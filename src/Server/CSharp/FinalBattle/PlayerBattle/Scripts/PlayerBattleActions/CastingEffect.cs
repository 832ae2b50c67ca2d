/*
 * Applies the card's initial effects as its base does, and also registers each applied effect that
 * is a CastingStatusEffect with the support state.
 */
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class CastingEffect : InitialEffect
    {
        protected override void OnEffectApplied(StatusEffect effect)
        {
            base.OnEffectApplied(effect);

            if (effect is CastingStatusEffect)
            {
                SupportState.AddCastingEffect(effect as CastingStatusEffect);
            }
        }
    }
}
