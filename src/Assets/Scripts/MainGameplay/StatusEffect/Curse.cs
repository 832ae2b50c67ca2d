/*
 * Damage-over-time effect. Each interval it deals a fixed amount, MaxHP times DamagePercent,
 * computed once at Init, until its duration runs out. Later MaxHP changes do not alter the amount.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class Curse : IntervalStatusEffect
  {
    public FP Interval { get; private set; }
    public FP Duration { get; private set; }
    public FP DamagePercent { get; private set; }
    public bool ReflectedCurse { get; private set; }

    private FP damage;

    public override bool IsNegative => true;
    public override StatusEffectType StatusEffectType => StatusEffectType.Curse;

    protected override StatusEffectExpirationTrigger DefaultExpirationTriggers => StatusEffectExpirationTrigger.Duration;
    protected override FP GetIntervalMilliseconds() => Interval;

    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      // Interval must be set before base.Init, because the interval base class reads it through
      // GetIntervalMilliseconds during Init.
      Interval = card.AttackParams.BleedingInterval;
      base.Init(player, card, configuredEffect);
      Duration = Card.AttackParams.BleedingDuration;
      DamagePercent = Card.AttackParams.BleedingDamage;
      // Scaled by the perk value of player.Other. For example, 0.05 with a 0.2 increase gives
      // 0.06.
      DamagePercent *= (FP.One + player.Other.PerkController.EffectValues.CurseDamageIncrease);
      SetMaxAge(Duration);
      CalculateDamage(DamagePercent);
    }

    /// <summary>
    /// Card-less variant with caller-given values and no perk scaling.
    /// </summary>
    public void Init(PlayerController player, ConfiguredCardEffect configuredEffect, FP interval, FP duration, FP damagePercent)
    {
      Interval = interval;
      base.Init(player, card: null, configuredEffect);
      Duration = duration;
      DamagePercent = damagePercent;
      SetMaxAge(duration);
      CalculateDamage(damagePercent);
    }

    public void SetAsReflectedCurse()
    {
      ReflectedCurse = true;
    }

    public void ModifyDuration(FP change)
    {
      // MaxAge is turned back into milliseconds before the change is applied. For example, 3 with
      // +500 gives 3500.
      SetMaxAge(MaxAge * (FP)1000 + change);
    }

    protected override void PerformLogic()
    {
      DamagePlayer(damage);
    }

    private void CalculateDamage(FP damagePercent)
    {
      damage = Player.BattleController.MaxHP * damagePercent;
    }
  }
}
