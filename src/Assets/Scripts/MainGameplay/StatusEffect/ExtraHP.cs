/*
 * Grants temporary HP. Init heals by ExtraHP times efficiency and stores the amount returned.
 * DeductHP uses up that amount, and on removal whatever is left is dealt back as damage.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class ExtraHP : StatusEffect
  {
    public FP RemainingExtraHP { get; private set; }

    public override bool IsNegative => false;
    public override StatusEffectType StatusEffectType => StatusEffectType.IncreaseMaxHP;
    protected override StatusEffectExpirationTrigger DefaultExpirationTriggers => StatusEffectExpirationTrigger.Duration;

    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      var supportParams = Card.SupportParams;
      SetMaxAge(supportParams.CardEffectDuration);
      RemainingExtraHP = HealPlayer(supportParams.ExtraHP * GetEfficiencyMultiplier(), false);
    }

    public void DeductHP(FP damage)
    {
      RemainingExtraHP -= damage;
    }

    public override void OnRemoved()
    {
      base.OnRemoved();
      // Nothing is taken back once the granted HP is used up. For example, 100 granted and 30
      // deducted means 70 damage on removal.
      if (RemainingExtraHP <= FP.Zero)
      {
        return;
      }
      DamagePlayer(RemainingExtraHP);
    }
  }
}
