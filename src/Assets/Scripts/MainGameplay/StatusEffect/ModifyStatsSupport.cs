/*
 * Stat buff or debuff whose expiration trigger is chosen by the constructor. Init fixes the
 * addition, and StatsStatusEffectCollection reads it through GetStatsAddition.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.PlayerManagement;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class ModifyStatsSupport : StatsStatusEffect
  {
    public sealed override StatusEffectType StatusEffectType => null;
    protected override StatusEffectExpirationTrigger DefaultExpirationTriggers => expirationTrigger;

    private StatusEffectExpirationTrigger expirationTrigger;

    private PlayerStats addition;

    public ModifyStatsSupport(StatusEffectExpirationTrigger expirationTrigger)
    {
      this.expirationTrigger = expirationTrigger;
    }

    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      var supportParams = Card.SupportParams;
      SetMaxAge(supportParams.CardEffectDuration);
      var atk = FP.Zero;
      var def = FP.Zero;
      // On enemies, ATK is the increase minus the decrease and DEF only goes down. On the player,
      // DEF is the increase minus the decrease. MaxHP is always zero.
      if (CardEffectType.Target == BattleTargetType.Enemy)
      {
        atk += supportParams.EnemyAttackIncrease - supportParams.EnemyAttackDecrease;
        def -= supportParams.EnemyDefenceDecrease;
      }
      else
      {
        atk += supportParams.PlayerAttackIncrease;
        def += supportParams.PlayerDefenceIncrease - supportParams.PlayerDefenseDecrease;
      }

      // Example: player attack 20, defence increase 10 and decrease 4 give (0, 20, 6) times
      // efficiency.
      addition = new PlayerStats(FP.Zero, atk, def) * GetEfficiencyMultiplier();
    }

    public override PlayerStats GetStatsAddition()
    {
      return addition;
    }
  }
}
