// A player's battle effects: drives the avatar's FXController from the battle, with the effects of each animation that
// starts, the hit effects when the player is hit, and the aura of a status effect applied to the player.
using System;
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.Battle
{
    public class BattleFXController
    {
        // Status effects that change how a hit looks, as FXController.PlayHitFX tells them apart.
        private static readonly StatusEffectType[] hitLookEffects = { StatusEffectType.Curse, StatusEffectType.Stun, StatusEffectType.Unstoppable };

        public event Action<StatusEffectType> ShowedAura;

        private readonly PlayerController player;
        private readonly FXController fx;
        private StatusEffectType pendingAura;

        public BattleFXController(PlayerController player, bool isMine)
        {
            this.player = player;
            fx = player.AnimationController.GetComponent<FXController>();
            fx.LoadHitStates();

            player.LayeredAnimationController.AnimationPlayStarted += OnAnimationPlayStarted;
            player.StatusEffectController.EffectApplied += OnEffectApplied;
        }

        // Several effects can land in one step: the aura of the last one is shown once the step is over.
        public void Update(FP deltaTime)
        {
            if (pendingAura == null)
            {
                return;
            }

            StatusEffectType aura = pendingAura;
            pendingAura = null;
            fx.ShowAura(aura);
            ShowedAura?.Invoke(aura);
        }

        public void ClearVFX()
        {
            pendingAura = null;
            fx.HideAllFX(true);
        }

        public void RemoveVFX()
        {
            pendingAura = null;
            fx.HideAllFX(true);
        }

        public void OnDestroy()
        {
            player.LayeredAnimationController.AnimationPlayStarted -= OnAnimationPlayStarted;
            player.StatusEffectController.EffectApplied -= OnEffectApplied;
        }

        private void OnAnimationPlayStarted(AnimationLayer layer, AnimationState animation, AnimStateParams parameters)
        {
            fx.LoadFX(animation);

            if (parameters != null && parameters.Direction != HitDirection.None && (animation == AnimationState.GetHit || parameters.IsBlocking))
            {
                fx.PlayHitFX(parameters, GetHitLookEffect());
            }
        }

        private void OnEffectApplied(StatusEffect effect)
        {
            // Stats effects of support cards have no status type and no aura.
            if (effect.StatusEffectType != null && fx.HasAura(effect.StatusEffectType))
            {
                pendingAura = effect.StatusEffectType;
            }
        }

        private StatusEffectType GetHitLookEffect()
        {
            List<StatusEffectType> active = player.StatusEffectController.GetActiveStatsEffectTypes();
            foreach (StatusEffectType effect in hitLookEffects)
            {
                if (active.Contains(effect))
                {
                    return effect;
                }
            }

            return null;
        }
    }
}
