/*
 * Merges stat-changing effects into one PlayerStats total. For each of MaxHP, ATK and DEF it keeps
 * at most one effect as that stat's source. A newly added effect replaces, keeps or cancels that
 * source depending on the signs of the current total and the new value. StatsAddition is rebuilt
 * from the three sources after every add and removal. Effects that lose their source role stay in
 * the list and still age and expire, but no longer change the total.
 */
using System.Collections.Generic;
using TrueSync;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public class StatsStatusEffectCollection : StatusEffectCollection<StatsStatusEffect>
  {
    public PlayerStats StatsAddition { get; private set; }

    private StatsStatusEffect maxHpEffect;
    private StatsStatusEffect atkEffect;
    private StatsStatusEffect defEffect;

    public StatsStatusEffectCollection()
    {
      StatsAddition = PlayerStats.Zero;
    }

    /// <summary>
    /// Forgets the source of each stat whose total is negative and rebuilds the total. The effects
    /// themselves stay in the list and no removal events fire.
    /// </summary>
    public void ClearNegativeEffect()
    {
      if (StatsAddition.MaxHP < FP.Zero)
      {
        maxHpEffect = null;
      }
      if (StatsAddition.ATK < FP.Zero)
      {
        atkEffect = null;
      }
      if (StatsAddition.DEF < FP.Zero)
      {
        defEffect = null;
      }
      ReCalculateStatsAddition();
    }

    /// <summary>
    /// Adds at most one type per stat, chosen by the sign of its total. A zero total adds nothing.
    /// </summary>
    public List<StatusEffectType> GetActiveEffectTypes()
    {
      var result = new List<StatusEffectType>();
      if (StatsAddition.MaxHP < FP.Zero)
      {
        result.Add(StatusEffectType.DecreaseMaxHP);
      }
      else if (StatsAddition.MaxHP > FP.Zero)
      {
        result.Add(StatusEffectType.IncreaseMaxHP);
      }
      if (StatsAddition.ATK < FP.Zero)
      {
        result.Add(StatusEffectType.DecreaseAttack);
      }
      else if (StatsAddition.ATK > FP.Zero)
      {
        result.Add(StatusEffectType.IncreaseAttack);
      }
      if (StatsAddition.DEF < FP.Zero)
      {
        result.Add(StatusEffectType.DecreaseDefense);
      }
      else if (StatsAddition.DEF > FP.Zero)
      {
        result.Add(StatusEffectType.IncreaseDefense);
      }
      return result;
    }

    protected override void OnAdded(StatsStatusEffect item)
    {
      base.OnAdded(item);
      // StatsAddition still holds the old totals here, which equal each source's value, so they
      // serve as the old values for the comparison.
      maxHpEffect = ReplaceEffect(maxHpEffect, StatsAddition.MaxHP, item, item.GetStatsAddition().MaxHP);
      atkEffect = ReplaceEffect(atkEffect, StatsAddition.ATK, item, item.GetStatsAddition().ATK);
      defEffect = ReplaceEffect(defEffect, StatsAddition.DEF, item, item.GetStatsAddition().DEF);
      ReCalculateStatsAddition();
    }

    protected override void OnRemoved(StatsStatusEffect item)
    {
      // base.OnRemoved raises EffectRemoved before the total is rebuilt, so handlers still see the
      // old StatsAddition.
      base.OnRemoved(item);
      // When a source is removed its stat drops to zero. The slot is not refilled from other
      // effects still in the list.
      if (maxHpEffect == item)
      {
        maxHpEffect = null;
      }
      if (atkEffect == item)
      {
        atkEffect = null;
      }
      if (defEffect == item)
      {
        defEffect = null;
      }
      ReCalculateStatsAddition();
    }

    private void ReCalculateStatsAddition()
    {
      StatsAddition = new PlayerStats(
        maxHpEffect == null ? FP.Zero : maxHpEffect.GetStatsAddition().MaxHP,
        atkEffect == null ? FP.Zero : atkEffect.GetStatsAddition().ATK,
        defEffect == null ? FP.Zero : defEffect.GetStatsAddition().DEF
      );
    }

    private StatsStatusEffect ReplaceEffect(StatsStatusEffect oldEffect, FP oldValue, StatsStatusEffect newEffect, FP newValue)
    {
      StatsStatusEffect result = null;
      ReplacementType replaceType = GetReplacementType(oldValue, newValue);
      switch (replaceType)
      {
        case ReplacementType.Clear:
          result = null;
          break;
        case ReplacementType.DontReplace:
          result = oldEffect;
          break;
        case ReplacementType.Replace:
          result = newEffect;
          break;
      }
      return result;
    }

    /// <summary>
    /// Examples: current ATK +10 and new +3 gives Replace, so ATK becomes +3. Current +10 and new
    /// -5 gives Clear, so ATK becomes 0. A new value of 0 keeps the current source. Current 0 and
    /// new -5 gives Replace.
    /// </summary>
    private ReplacementType GetReplacementType(FP oldValue, FP newValue)
    {
      var replaceType = ReplacementType.Clear;
      bool isOppositeSign = FP.Sign(oldValue) + FP.Sign(newValue) == 0;
      if (newValue == FP.Zero)
      {
        replaceType = ReplacementType.DontReplace;
      }
      else if (isOppositeSign)
      {
        replaceType = ReplacementType.Clear;
      }
      else
      {
        replaceType = ReplacementType.Replace;
      }
      return replaceType;
    }

    private enum ReplacementType
    {
      DontReplace,
      Replace,
      Clear
    }
  }
}
