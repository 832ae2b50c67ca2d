/*
 * Immediate effect that, when applied, removes every effect whose IsNegative is true from all of
 * the player's stores. It is never stored itself.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class ClearNegativeEffects : ImmediateStatusEffect
  {
    public override bool IsNegative => false;

    public override void ApplyImmediateEffect()
    {
      Player.StatusEffectController.RemoveEffectsByCustomLogic(effect => effect.IsNegative, "Negative Effect");
    }
  }
}
