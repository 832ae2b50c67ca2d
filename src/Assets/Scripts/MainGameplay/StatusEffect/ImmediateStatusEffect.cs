/*
 * Base for effects that act once in ApplyImmediateEffect when applied and are never stored. They
 * have no expiration triggers and no StatusEffectType.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public abstract class ImmediateStatusEffect : StatusEffect
  {
    public sealed override StatusEffectExpirationTrigger ExpirationTriggers => StatusEffectExpirationTrigger.None;
    public sealed override StatusEffectType StatusEffectType => null;
    public abstract void ApplyImmediateEffect();
  }
}
