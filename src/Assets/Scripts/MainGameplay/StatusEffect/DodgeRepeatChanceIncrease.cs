/*
 * Dodge version of the repeat-chance effect. It counts as negative whenever its multiplier is
 * below one, so ClearNegativeEffects removes it.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class DodgeRepeatChanceIncrease : DefenseRepeatChanceIncrease
  {
    public override bool IsNegative => GetChanceMultiplier() < FP.One;
    public override StatusEffectType StatusEffectType => StatusEffectType.DodgeIncrease;

    public DodgeRepeatChanceIncrease() : base(UserAuthentication.CardDefenseCategory.Dodge)
    {
      
    }
  }
}
