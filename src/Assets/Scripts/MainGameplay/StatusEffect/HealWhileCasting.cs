/*
 * Heals the player at each RegenerationInterval while casting, for the RegenerationDuration. The
 * healing is capped by checkMaxHP.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class HealWhileCasting : CastingStatusEffect
  {
    private FP healPercent;

    public override bool IsNegative => false;
    public override StatusEffectType StatusEffectType => StatusEffectType.Heal;

    public override FP GetCastingDurationMilliseconds() => Card.SupportParams.RegenerationDuration;
    protected override FP GetIntervalMilliseconds() => Card.SupportParams.RegenerationInterval;

    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      var increasePercent = (FP.One + Player.PerkController.EffectValues.HealEffectivenessIncrease) * GetEfficiencyMultiplier();
      // Fixed at Init. For example, 0.05 regeneration with a 0.2 perk increase and efficiency 1
      // gives 0.06 per tick.
      healPercent = Card.SupportParams.HPRegeneration * increasePercent;
    }

    protected override void PerformLogic()
    {
      HealPlayer(healPercent, checkMaxHP: true);
    }
  }
}
