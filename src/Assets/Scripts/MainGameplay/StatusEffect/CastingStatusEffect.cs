/*
 * Base for interval effects tied to casting. Its expiration triggers are fixed to None, and
 * subclasses supply the casting length in milliseconds.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public abstract class CastingStatusEffect : IntervalStatusEffect
  {
    public sealed override StatusEffectExpirationTrigger ExpirationTriggers => StatusEffectExpirationTrigger.None;
    public abstract FP GetCastingDurationMilliseconds();
  }
}
