/*
 * Keeps a player's active status effects in three stores: one slot for the stamina-regeneration
 * effect, a stats collection that merges stat changes, and a collection for other effects.
 * ApplyEffect sorts each new effect into a store by its class. Immediate effects act at once and
 * are not stored. Lookups search the stamina slot and then the normal collection. Effects age in
 * UpdateEffects and are also removed at attack end, on any primary battle state change and on the
 * last hit taken, according to their expiration triggers. Removals from every store are reported
 * through EffectRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class PlayerStatusEffectController
  {
    public delegate bool EffectMatchHandler(StatusEffect effect);

    public event Action<StatusEffect> EffectApplied;
    public event Action<StatusEffect> EffectRemoved;

    // Special status effect
    private StaminaRegenIncrease staminaEffect;

    // Grouped status effect
    private StatsStatusEffectCollection statsEffects;

    // Normal effects
    private StatusEffectCollection<StatusEffect> normalEffects;

    private PlayerController playerController;

    public PlayerStatusEffectController(PlayerController playerController)
    {
      this.playerController = playerController;
      // These subscriptions drive trigger-based expiry. Attack end removes Attack-triggered
      // effects, and any primary state change removes CardEnd-triggered ones.
      playerController.PlayerBattleState.AttackState.AttackEnded += OnAttackEnded;
      playerController.PlayerBattleState.PrimaryStateChanged += OnStateChanged;
      Init();
    }

    /// <summary>
    /// Resets to an empty state. The handler is detached from the old collections first so they
    /// stop forwarding removals. The discarded effects raise no EffectRemoved and get no OnRemoved
    /// call.
    /// </summary>
    public void Init()
    {
      if (statsEffects != null)
      {
        statsEffects.EffectRemoved -= OnEffectRemoved;
      }
      if (normalEffects != null)
      {
        normalEffects.EffectRemoved -= OnEffectRemoved;
      }

      staminaEffect = null;
      statsEffects = new StatsStatusEffectCollection();
      statsEffects.EffectRemoved += OnEffectRemoved;
      normalEffects = new StatusEffectCollection<StatusEffect>();
      normalEffects.EffectRemoved += OnEffectRemoved;
    }

    /// <summary>
    /// Get the list of Stats type that are still active
    /// </summary>
    public List<StatusEffectType> GetActiveStatsEffectTypes()
    {
      return statsEffects.GetActiveEffectTypes();
    }

    /// <summary>
    /// Check if effect exists
    /// </summary>
    /// <param name="matcher">Matcher function to determine matched or not. Use default if not specified.</param>
    public bool HasEffect<TEffect>(EffectMatchHandler matcher = null) where TEffect : StatusEffect
    {
      return GetEffect<TEffect>(matcher) != null;
    }

    /// <summary>
    /// Check if effect exists determined by the effect type
    /// </summary>
    public bool HasEffect<TEffect>(StatusEffectType effectType) where TEffect : StatusEffect
    {
      return GetEffect<TEffect>(effect => IsStatusEffectTypeMatched(effect, effectType)) != null;
    }

    /// <summary>
    /// Get the first effect of the given type
    /// </summary>
    /// <param name="matcher">Matcher function to determine matched or not. Use default if not specified.</param>
    public TEffect GetEffect<TEffect>(EffectMatchHandler matcher = null) where TEffect : StatusEffect
    {
      // A matching stamina effect takes priority. Stats effects live in a store this method does
      // not search, so GetEffect and HasEffect never find them.
      TEffect result = null;
      // Check if it's stamina effect
      if (staminaEffect is TEffect && (matcher == null || matcher(staminaEffect)))
      {
        result = staminaEffect as TEffect;
      }
      else
      {
        result = normalEffects.GetEffect<TEffect>(matcher);
      }
      return result;
    }

    /// <summary>
    /// Get the list of effect of the given type
    /// </summary>
    /// <param name="matcher">Matcher function to determine matched or not. Use default if not specified.</param>
    public List<TEffect> GetEffects<TEffect>(EffectMatchHandler matcher = null) where TEffect : StatusEffect
    {
      // Uses the same search order as GetEffect. A matching stamina effect yields a one-item list
      // and the normal collection is not searched.
      List<TEffect> effects = null;
      // Check if it's stamina effect
      if (staminaEffect is TEffect && (matcher == null || matcher(staminaEffect)))
      {
        effects = new List<TEffect>();
        effects.Add(staminaEffect as TEffect);
      }
      else
      {
        effects = normalEffects.GetEffects<TEffect>(matcher);
      }
      return effects;
    }

    public void UpdateEffects(FP deltaTime)
    {
      if (staminaEffect != null)
      {
        staminaEffect.Update(deltaTime);
        if (staminaEffect.IsDurationExpired())
        {
          // Passing true keeps an expired stamina effect while it still has attacks left. For
          // example, RemainingAttackCount 2 keeps it and 0 removes it.
          RemoveStaminaEffect(true);
        }
      }

      statsEffects.Update(deltaTime);
      normalEffects.Update(deltaTime);
    }

    public void RemoveEffect(StatusEffect effect)
    {
      if (effect == staminaEffect)
      {
        RemoveStaminaEffect(false);
      }
      else if (effect is StatsStatusEffect)
      {
        statsEffects.Remove(effect as StatsStatusEffect);
      }
      else
      {
        normalEffects.Remove(effect);
      }
    }

    public void RemoveEffectsByCustomLogic(EffectMatchHandler matcher, string removalReason)
    {
      // Runs the same predicate over all three stores. Here the stamina effect is removed without
      // checking its attack count.
      if (staminaEffect != null && matcher(staminaEffect))
      {
        RemoveStaminaEffect(false);
      }

      statsEffects.RemoveByCustomLogic(matcher, removalReason);
      normalEffects.RemoveByCustomLogic(matcher, removalReason);
    }

    public StatusEffect ApplyEffect(PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      var effect = configuredEffect.CardEffectType.CreateStatusEffect();
      effect.Init(playerController, card, configuredEffect);
      return ApplyEffect(effect);
    }

    public StatusEffect ApplyEffect(StatusEffect effect)
    {
      // An effect that declines to apply is dropped: nothing is stored, no event fires and null is
      // returned.
      if (!effect.ShouldApply())
      {
        return null;
      }

      if (effect is ImmediateStatusEffect)
      {
        (effect as ImmediateStatusEffect).ApplyImmediateEffect();
      }
      else if (effect is StaminaRegenIncrease)
      {
        // A new stamina effect overwrites the slot directly, without going through
        // RemoveStaminaEffect for the previous one.
        staminaEffect = effect as StaminaRegenIncrease;
      }
      else if (effect is StatsStatusEffect)
      {
        statsEffects.Add(effect as StatsStatusEffect);
      }
      else
      {
        // Only one normal effect per concrete class is kept. Any existing effect of exactly the
        // same type is removed, raising EffectRemoved, before the new one is added. For example, a
        // second Curse replaces the first.
        normalEffects.RemoveByClass(effect.GetType());
        normalEffects.Add(effect);
      }

      // Also raised for immediate effects, after they have already acted.
      EffectApplied?.Invoke(effect);

      return effect;
    }

    public void OnGetHit(BattleHitInfo hitInfo)
    {
      // Only the last hit of an attack clears GetHit-triggered effects. Effects listed in the
      // hit's AppliedEffects are spared, so the effects that hit just applied survive it.
      if (hitInfo.IsLastHit)
      {
        RemoveEffectsByCustomLogic(effect => ShouldRemoveOnGetHit(effect, hitInfo.AppliedEffects), "OnGetHit");
      }
    }

    public FP GetStaminaMultiplier()
    {
      return staminaEffect == null ? FP.One : staminaEffect.GetStaminaMultiplier();
    }

    public PlayerStats GetStatsAddition()
    {
      return statsEffects.StatsAddition;
    }

    private bool IsStatusEffectTypeMatched(StatusEffect statusEffect, StatusEffectType conditionEffect)
    {
      return statusEffect.StatusEffectType == conditionEffect;
    }

    private void OnAttackEnded()
    {
      if (staminaEffect != null)
      {
        staminaEffect.OnAttack();
      }
      statsEffects.OnAttack();
      normalEffects.OnAttack();

      // Every store gets OnAttack before the removal check reads RemainingAttackCount.
      RemoveEffectsByCustomLogic(ShouldRemoveOnAttack, "OnAttackEnded");
    }

    private void OnStateChanged(PlayerBattleState oldState, PlayerBattleState newState)
    {
      // Both states are ignored: any primary state change clears CardEnd-triggered effects.
      RemoveEffectsByCustomLogic(ShouldRemoveOnCardEnded, "OnCardEnded");
    }

    private bool ShouldRemoveOnAttack(StatusEffect effect)
    {
      // An Attack-triggered effect is removed once its count is zero or below. For example, 1
      // keeps it and 0 removes it.
      return effect.IsTriggerMatched(StatusEffectExpirationTrigger.Attack) && !(effect.RemainingAttackCount > 0);
    }

    private bool ShouldRemoveOnGetHit(StatusEffect effect, IEnumerable<StatusEffect> excepts)
    {
      var isExcept = excepts != null && excepts.Contains(effect);
      return !isExcept && effect.IsTriggerMatched(StatusEffectExpirationTrigger.GetHit);
    }

    private bool ShouldRemoveOnCardEnded(StatusEffect effect)
    {
      return effect.IsTriggerMatched(StatusEffectExpirationTrigger.CardEnd);
    }

    private void RemoveStaminaEffect(bool checkAttackCount)
    {
      if (staminaEffect != null)
      {
        if (!checkAttackCount || staminaEffect.RemainingAttackCount <= 0)
        {
          var oldStaminaEffect = staminaEffect;
          // The slot is emptied before the event and OnRemoved run, so anything they query already
          // sees the effect gone.
          staminaEffect = null;
          OnEffectRemoved(oldStaminaEffect);
          oldStaminaEffect.OnRemoved();
        }
      }
    }

    private void OnEffectRemoved(StatusEffect effect)
    {
      EffectRemoved?.Invoke(effect);
    }
  }
}
