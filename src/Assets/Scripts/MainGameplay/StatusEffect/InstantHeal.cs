/*
 * One-time heal capped by checkMaxHP. It uses the same formula as HealWhileCasting: HPRegeneration
 * times one plus the heal perk increase, times efficiency.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class InstantHeal : ImmediateStatusEffect
  {
    public override bool IsNegative => false;

    public override void ApplyImmediateEffect()
    {
      var increasePercent = FP.One + Player.PerkController.EffectValues.HealEffectivenessIncrease;
      var healPercent = Card.SupportParams.HPRegeneration * increasePercent * GetEfficiencyMultiplier();
      HealPlayer(healPercent, true);
    }
  }
}
