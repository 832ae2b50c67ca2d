/*
 * Stat change that ends on attack. When HP is low at Init it survives a configured number of
 * attacks.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class ModifyStatsMultipleAttacksLowHP : ModifyStatsSupport
  {
    public ModifyStatsMultipleAttacksLowHP()
      : base(StatusEffectExpirationTrigger.Attack)
    {

    }

    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      // Example: MaxHP 1000 and PlayerHP 0.3 give a threshold of 300, so HP 250 sets the count.
      var triggerHP = card.SupportParams.PlayerHP * player.BattleController.MaxHP;
      var playerHPLowEnough = player.BattleController.CurrentHP <= triggerHP;
      if (playerHPLowEnough)
      {
        RemainingAttackCount = card.SupportParams.ModifyStatsLowHPAttackCount.AsInt();
      }
    }
  }
}
