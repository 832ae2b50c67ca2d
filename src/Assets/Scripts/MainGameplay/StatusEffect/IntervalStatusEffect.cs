/*
 * Runs PerformLogic repeatedly, spaced by an interval given in milliseconds and converted to the
 * unit of Age. The first run happens once Age passes one interval, not at zero.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  public abstract class IntervalStatusEffect : StatusEffect
  {
    protected FP NextExecutionTime { get; private set; }

    private FP interval = FP.Zero;

    public override void Init(TaltaTix.Hope.MainGameplay.Controller.PlayerController player, TaltaTix.Hope.MainGameplay.Model.PlayerBattleCard card, TaltaTix.Hope.UserAuthentication.ConfiguredCardEffect configuredEffect)
    {
      base.Init(player, card, configuredEffect);
      interval = GetIntervalMilliseconds() / (FP)1000;
      NextExecutionTime = interval;
    }

    protected override void UpdateLogic(FP deltaTime)
    {
      Debug.Assert(interval > FP.Zero, "Interval need to be greater than 0, zero interval won't execute logic");
      // Catches up when one update spans several intervals. For example, with interval 0.5 and Age
      // jumping to 1.6, the logic runs at 0.5, 1.0 and 1.5. A zero interval never runs.
      while (NextExecutionTime < Age && interval > FP.Zero)
      {
        PerformLogic();
        NextExecutionTime += interval;
      }
    }

    protected abstract FP GetIntervalMilliseconds();
    protected abstract void PerformLogic();
  }
}
