/*
 * Applies the card's configured status effects all at once and moves straight on to the next
 * action; it is only chosen when there is at least one effect. Subclasses provide the effect list
 * and may react to each effect that is applied.
 */
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public abstract class BaseEffectAction : PlayerBattleAction
    {
        public override bool ShouldPerformAction()
        {
            var effects = GetEffects();

            return effects != null && effects.Length > 0;
        }

        protected override void OnStart()
        {
            ApplyEffects();
            NextAction();
        }

        protected abstract ConfiguredCardEffect[] GetEffects();
        protected void ApplyEffects()
        {
            // The list is fetched again here rather than reused from ShouldPerformAction.
            var effects = GetEffects();

            foreach (var effect in effects)
            {
                StatusEffect statusEffect = effect.Apply(PlayerController, CurrentCard);
                // Apply may return no status effect; only returned ones reach OnEffectApplied.
                if (statusEffect != null)
                {
                    OnEffectApplied(statusEffect);
                }
            }
        }
        protected virtual void OnEffectApplied(StatusEffect effect)
        {
        }
    }
}
