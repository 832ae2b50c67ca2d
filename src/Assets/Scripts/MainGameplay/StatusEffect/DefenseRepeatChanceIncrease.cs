/*
 * Support effect that raises or lowers the chance for a given defense category to repeat, lasting
 * CardEffectDuration. Subclasses choose the category.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public abstract class DefenseRepeatChanceIncrease : StatusEffect
  {
    public CardDefenseCategory DefenseCategory { get; private set; }

    protected override StatusEffectExpirationTrigger DefaultExpirationTriggers => StatusEffectExpirationTrigger.Duration;

    protected DefenseRepeatChanceIncrease(CardDefenseCategory defenseCategory)
    {
      DefenseCategory = defenseCategory;
    }
    public override void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      SetMaxAge(card.SupportParams.CardEffectDuration);
    }

    public FP GetChanceMultiplier()
    {
      // Example: an increase of 0.25 at efficiency 1 gives 1.25. A negative increase gives a value
      // below 1.
      return (FP.One + Card.SupportParams.DefenseRepeatingChanceIncrease * GetEfficiencyMultiplier());
    }
  }
}
